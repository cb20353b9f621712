// Part of the stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts. Its messages
// (Awake, Start, Update, OnGUI, ... and SendMessage targets) are found by name by reflection, on the
// most-derived type first and then its base types, public or private, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;
		bool m_bEnableSent;     // OnEnable was sent and OnDisable not yet

		static Dictionary<(Type, string), MethodInfo[]> s_messageCache = new Dictionary<(Type, string), MethodInfo[]>();

		public bool useGUILayout { get; set; } = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CoroutineScheduler.Start(this, routine);
		}

		public void StopAllCoroutines()
		{
			CoroutineScheduler.StopAll(this);
		}

		// ---- life cycle, driven by GameObject and EngineHost ----

		// The object became active (or the behaviour was added to an active object): Awake once, then OnEnable.
		internal void Activate()
		{
			if (!m_bAwoken)
			{
				m_bAwoken = true;
				CallMessage("Awake", null);
			}
			if (m_bEnabled && !m_bEnableSent && !m_bDestroyed && m_gameObject.m_bActive)
			{
				m_bEnableSent = true;
				CallMessage("OnEnable", null);
			}
		}

		internal void Deactivate()
		{
			if (m_bEnableSent)
			{
				m_bEnableSent = false;
				CallMessage("OnDisable", null);
			}
		}

		internal override void OnEnabledChanged()
		{
			if (!m_bAwoken || m_bDestroyed || !m_gameObject.m_bActive)
				return;
			if (m_bEnabled)
				Activate();
			else
				Deactivate();
		}

		// Before the behaviour is removed: OnDisable, OnDestroy (if it was ever awake), coroutines stop.
		internal void Shutdown()
		{
			if (m_bDestroyed)
				return;
			Deactivate();
			if (m_bAwoken)
				CallMessage("OnDestroy", null);
			StopAllCoroutines();
			m_bDestroyed = true;
			EngineHost.Unregister(this);
		}

		// Whether the frame's update messages reach this behaviour.
		internal bool IsRunning
		{
			get { return !m_bDestroyed && m_bEnabled && m_bAwoken && m_gameObject.m_bActive; }
		}

		// ---- messages ----

		// Calls the named method (0 or 1 parameter) if this behaviour has one; an IEnumerator result runs as a
		// coroutine. Exceptions are logged, as Unity does. Returns whether the method exists.
		internal bool CallMessage(string methodName, object value)
		{
			MethodInfo[] candidates = FindMethods(GetType(), methodName);
			if (candidates == null)
				return false;
			MethodInfo method = Pick(candidates, value);
			if (method == null)
				return false;

			object[] args = null;
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 1)
			{
				Type paramType = parameters[0].ParameterType;
				if (value == null && paramType.IsValueType)
					value = Activator.CreateInstance(paramType);
				args = new object[] { value };
			}

			try
			{
				IEnumerator routine = method.Invoke(this, args) as IEnumerator;
				if (routine != null)
					StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException)
			{
				Debug.LogError("Failed to call function " + methodName + " of class " + GetType().Name + ": wrong argument " + value);
			}
			return true;
		}

		static MethodInfo Pick(MethodInfo[] candidates, object value)
		{
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
					return m;
			}
			foreach (MethodInfo m in candidates)
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			foreach (MethodInfo m in candidates)
			{
				if (m.GetParameters().Length == 1)
					return m;
			}
			return null;
		}

		// The methods of that name declared on the most-derived type that has any, or null.
		static MethodInfo[] FindMethods(Type type, string methodName)
		{
			var key = (type, methodName);
			MethodInfo[] found;
			if (s_messageCache.TryGetValue(key, out found))
				return found;

			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				List<MethodInfo> list = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(m);
				}
				if (list.Count > 0)
				{
					found = list.ToArray();
					break;
				}
			}
			s_messageCache[key] = found;
			return found;
		}
	}
}
