// Part of the stand-in for the Unity engine: GameObject, a named holder of components in the scene
// hierarchy. Activation follows Unity 3.5: `active` is the object's own flag (SetActiveRecursively sets the
// children too), and only the object's own flag decides whether its behaviours run.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Each GameObject keeps a list of components with its Transform first, and joins EngineHost's
	/// registry when built, unless it is an asset holder. Switching `active` runs Activate or
	/// Deactivate on its behaviours. Messages reach behaviours through MonoBehaviour.CallMessage.
	/// Find and the tag lookups scan the registry. Instantiate clones the hierarchy first, then
	/// copies the fields through the original-to-copy map, and then activates the copies.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bDontDestroyOnLoad;
		internal bool m_bAsset;     // a holder made by Resources.Load: outside the scene, gets no messages
		Transform m_transform;
		string m_sTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool bAsset)
		{
			this.name = name;
			m_bAsset = bAsset;
			m_transform = new Transform();
			Attach(m_transform);
			if (!bAsset)
				EngineHost.Register(this);
		}

		public Transform transform { get { return m_transform; } }

		public string tag
		{
			get { return m_sTag; }
			// Any string is taken as a tag in this stub; Unity refuses a tag that is not defined
			// in the project's tag list and reports an error.
			set { m_sTag = value; }
		}

		/// <summary>
		/// Any int is kept as the layer here; Unity accepts only layers 0 to 31 and logs an error
		/// for others.
		/// </summary>
		public int layer { get; set; }

		public bool active
		{
			get { return m_bActive; }
			set { SetActiveSelf(value); }
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveSelf(state);
			foreach (Transform child in m_transform.ChildList())
				child.gameObject.SetActiveRecursively(state);
		}

		void SetActiveSelf(bool value)
		{
			if (m_bActive == value || m_bDestroyed)
				return;
			m_bActive = value;
			if (m_bAsset)
				return;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bDestroyed)
					continue;
				if (value)
				{
					mb.Activate();
				}
				else
				{
					mb.Deactivate();
					mb.StopAllCoroutines();
				}
			}
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		// ---- components ----

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract)
					AddComponent(req.m_Type0);
			}

			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_bAsset)
			{
				EngineHost.Register(mb);
				if (EngineHost.s_sceneBehaviours != null)
					EngineHost.s_sceneBehaviours.Add(mb);    // Awake once the whole scene is there
				else if (m_bActive)
					mb.Activate();
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (c.GetType().Name == type)
					return c;
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
					found.Add(c);
			}
			return ToArray(found, type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		// Depth first, only active objects, as in Unity.
		Component GetComponentInChildren(Type type)
		{
			if (m_bActive)
			{
				Component c = GetComponent(type);
				if (c != null)
					return c;
			}
			foreach (Transform child in m_transform.ChildList())
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return (T[])GetComponentsInChildren(typeof(T), includeInactive);
		}

		Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return ToArray(found, type);
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (m_bActive || includeInactive)
			{
				foreach (Component c in m_components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			foreach (Transform child in m_transform.ChildList())
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		// An array whose element type is the asked type, so callers may cast it to T[].
		static Component[] ToArray(List<Component> list, Type type)
		{
			Type elementType = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Component[] array = (Component[])Array.CreateInstance(elementType, list.Count);
			list.CopyTo(array);
			return array;
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool bReceived = Deliver(methodName, value);
			CheckReceiver(bReceived, methodName, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			bool bReceived = false;
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				if (t.gameObject.Deliver(methodName, null))
					bReceived = true;
			}
			CheckReceiver(bReceived, methodName, options);
		}

		public void BroadcastMessage(string methodName, object value)
		{
			bool bReceived = Broadcast(methodName, value);
			CheckReceiver(bReceived, methodName, SendMessageOptions.RequireReceiver);
		}

		bool Broadcast(string methodName, object value)
		{
			bool bReceived = Deliver(methodName, value);
			foreach (Transform child in m_transform.ChildList())
			{
				if (child.gameObject.Broadcast(methodName, value))
					bReceived = true;
			}
			return bReceived;
		}

		// Calls the method on every behaviour of this object; inactive objects get no messages.
		bool Deliver(string methodName, object value)
		{
			if (!m_bActive || m_bDestroyed || m_bAsset)
				return false;
			bool bReceived = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_bDestroyed && mb.CallMessage(methodName, value))
					bReceived = true;
			}
			return bReceived;
		}

		static void CheckReceiver(bool bReceived, string methodName, SendMessageOptions options)
		{
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----

		// By name, or by a path such as "Root/Child" ("/Root/Child" starts at a root object); active objects only.
		public static GameObject Find(string name)
		{
			int iSlash = name.IndexOf('/');
			if (iSlash < 0)
			{
				foreach (GameObject go in EngineHost.s_gameObjects)
				{
					if (go.m_bActive && !go.m_bDestroyed && go.name == name)
						return go;
				}
				return null;
			}

			bool bFromRoot = iSlash == 0;
			string path = bFromRoot ? name.Substring(1) : name;
			iSlash = path.IndexOf('/');
			string first = iSlash < 0 ? path : path.Substring(0, iSlash);
			string rest = iSlash < 0 ? "" : path.Substring(iSlash + 1);
			foreach (GameObject go in EngineHost.s_gameObjects)
			{
				if (go.m_bDestroyed || go.name != first || (bFromRoot && go.transform.parent != null))
					continue;
				Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
				if (t != null && t.gameObject.m_bActive)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.s_gameObjects)
			{
				if (go.m_bActive && !go.m_bDestroyed && go.m_sTag == tag)
					found.Add(go);
			}
			return found.ToArray();
		}

		// ---- destroying ----

		internal override void DestroyNow()
		{
			if (m_bDestroyed)
				return;
			foreach (Transform child in m_transform.ChildList())
				child.gameObject.DestroyNow();
			for (int i = m_components.Count - 1; i >= 0; i--)
			{
				MonoBehaviour mb = m_components[i] as MonoBehaviour;
				if (mb != null)
					mb.Shutdown();
			}
			m_transform.SetParentInternal(null);
			foreach (Component c in m_components)
				c.m_bDestroyed = true;
			base.DestroyNow();
			EngineHost.Unregister(this);
		}

		internal void RemoveComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				mb.Shutdown();
			m_components.Remove(c);
			c.m_bDestroyed = true;
		}

		// ---- cloning (Object.Instantiate) ----

		// Copies the object, its components and its children; fills map with original -> copy, then remaps the
		// copies' references to the original's own objects and components onto the copies.
		internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = CloneHierarchy(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			copy.ActivateClones();
			return copy;
		}

		static GameObject CloneHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.m_sTag = original.m_sTag;
			copy.layer = original.layer;
			copy.m_bActive = original.m_bActive;
			copy.hideFlags = original.hideFlags;
			map[original] = copy;
			map[original.m_transform] = copy.m_transform;

			Transform t = copy.m_transform;
			t.SetParentInternal(parent);
			t.localPosition = original.m_transform.localPosition;
			t.localRotation = original.m_transform.localRotation;
			t.localScale = original.m_transform.localScale;

			foreach (Component c in original.m_components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.m_transform.ChildList())
				CloneHierarchy(child.gameObject, t, map);
			return copy;
		}

		// Awake/OnEnable of the copies once the whole copy is built, as Unity does.
		void ActivateClones()
		{
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					EngineHost.Register(mb);
					if (m_bActive && !mb.m_bDestroyed)
						mb.Activate();
				}
			}
			foreach (Transform child in m_transform.ChildList())
				child.gameObject.ActivateClones();
		}

		// The fields Unity would serialize: for the game's scripts the public (not [NonSerialized]) and
		// [SerializeField] fields; for the engine's own components all their state. Behaviour.enabled too.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Behaviour bFrom = from as Behaviour;
			if (bFrom != null)
				((Behaviour)to).m_bEnabled = bFrom.m_bEnabled;

			for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				bool bEngineType = type.Assembly == typeof(GameObject).Assembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool bSerialized = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), false);
					if (!bEngineType && (!bSerialized || f.IsInitOnly))
						continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		// A reference to one of the original's own objects becomes the copy's; arrays and lists are copied.
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null))
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : value;
			}

			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}

			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (System.Collections.IList)value)
					list.Add(Remap(item, map));
				return list;
			}
			// Any other reference, such as an instance of a [Serializable] class, ends up shared
			// by the original and the copy in this stub. Unity serializes the fields, so its copy
			// gets its own instance.
			return value;
		}
	}
}
