// Part of the stand-in for the Unity engine: Component (a part of a GameObject, with Unity's shortcuts to the
// object's other components) and Behaviour (a component that can be enabled and disabled).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set
			{
				if (m_gameObject != null)
					m_gameObject.name = value;
				else
					base.name = value;
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, options); }
		public void BroadcastMessage(string methodName, object value) { m_gameObject.BroadcastMessage(methodName, value); }

		internal override void DestroyNow()
		{
			if (m_bDestroyed)
				return;
			if (m_gameObject != null)
				m_gameObject.RemoveComponent(this);
			base.DestroyNow();
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}
}
