// Part of the stand-in for the Unity engine: Object, the base of scene objects (GameObject, Component) and
// assets. A destroyed object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}

	public class Object
	{
		static int s_iNextID;

		int m_iInstanceID = ++s_iNextID;
		string m_sName = "";
		internal bool m_bDestroyed;

		public virtual string name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_iInstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_bDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bANull = IsNull(a);
			bool bBNull = IsNull(b);
			if (bANull || bBNull)
				return bANull && bBNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Destroy waits for the end of the frame (or t seconds of game time), as in Unity.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				EngineHost.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				obj.DestroyNow();
		}

		// Marks this object destroyed; GameObject and Component add their own clean-up.
		internal virtual void DestroyNow()
		{
			m_bDestroyed = true;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
				throw new ArgumentException("The thing you want to instantiate is null.");

			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go == null && component != null)
				go = component.gameObject;
			if (go != null)
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				GameObject.Clone(go, map);
				return map[original];
			}

			// An asset: a shallow copy with its own identity.
			Object copy = (Object)original.MemberwiseClone();
			copy.m_iInstanceID = ++s_iNextID;
			copy.m_sName = original.m_sName + "(Clone)";
			return copy;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component component = target as Component;
			if (go == null && component != null)
				go = component.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_bDontDestroyOnLoad = true;
		}

		// Objects of the type on active GameObjects of the scene.
		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindSceneObjects(type, true, false);
		}

		// Every loaded object of the type: scene objects active or not, and the assets loaded by Resources.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return EngineHost.FindSceneObjects(type, false, true);
		}
	}
}
