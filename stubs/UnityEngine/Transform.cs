// Part of the stand-in for the Unity engine: Transform, the position, rotation and scale of a GameObject and
// its place in the parent/child hierarchy. Enumerating a Transform gives its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Transform also has up, lossyScale, SetParent, Translate, IsChildOf and the
	/// local-to-world matrices; this stub has none of them.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		Transform m_parent;
		List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		// ---- local and world values ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		/// <summary>
		/// This value can only be read here; Unity's Transform also lets right be set.
		/// </summary>
		public Vector3 right { get { return rotation * Vector3.right; } }

		// The scale from local to world space (exact without rotated, non-uniformly scaled parents).
		Vector3 WorldScale()
		{
			return m_parent == null ? m_localScale : Vector3.Scale(m_parent.WorldScale(), m_localScale);
		}

		public Vector3 TransformPoint(Vector3 localPoint)
		{
			return position + rotation * Vector3.Scale(WorldScale(), localPoint);
		}

		public Vector3 InverseTransformPoint(Vector3 worldPoint)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (worldPoint - position);
			Vector3 s = WorldScale();
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
				rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		// ---- hierarchy ----

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = WorldScale();
				SetParentInternal(value);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = m_parent == null ? Vector3.one : m_parent.WorldScale();
				m_localScale = new Vector3(parentScale.x != 0f ? worldScale.x / parentScale.x : 0f,
					parentScale.y != 0f ? worldScale.y / parentScale.y : 0f,
					parentScale.z != 0f ? worldScale.z / parentScale.z : 0f);
			}
		}

		internal void SetParentInternal(Transform newParent)
		{
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = newParent;
			if (newParent != null)
				newParent.m_children.Add(this);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
					t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public int GetChildCount()
		{
			return m_children.Count;
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		// A snapshot of the children, safe to use while the hierarchy changes.
		internal Transform[] ChildList()
		{
			return m_children.ToArray();
		}

		public IEnumerator GetEnumerator()
		{
			// Unity's enumerator reads the live child list by index, so children added or removed
			// during a loop show up there; this one walks a copy taken when the loop starts.
			return ChildList().GetEnumerator();
		}

		// A child by name, or a descendant by a path such as "Panel/Button"; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		internal override void DestroyNow()
		{
			Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
		}
	}
}
