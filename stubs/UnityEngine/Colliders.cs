// Part of the stand-in for the Unity engine: colliders and the CharacterController. Only box colliders can be
// hit by a ray; the character controller moves its transform without meeting anything but the ground plane y = 0,
// and tells a trigger box it walks into (OnTriggerEnter).
using System;

namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
		CollidedSides = 1,
		CollidedAbove = 2,
		CollidedBelow = 4
	}

	public class Collider : Component
	{
		public Collider()
		{
		}

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// Hit with this collider alone.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (gameObject == null)
				return false;
			return RaycastShape(ray, ref hitInfo, distance);
		}

		internal virtual bool RaycastShape(Ray ray, ref RaycastHit hitInfo, float distance)
		{
			return false;
		}

		// Product of the local scales up the hierarchy.
		internal Vector3 WorldScale()
		{
			Vector3 vScale = Vector3.one;
			for (Transform t = transform; t != null; t = t.parent)
				vScale = Vector3.Scale(vScale, t.localScale);
			return vScale;
		}
	}

	public class BoxCollider : Collider
	{
		public BoxCollider()
		{
		}

		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public Vector3 extents
		{
			get { return size * 0.5f; }
			set { size = value * 2f; }
		}

		// The point taken into the box's own space lies inside it.
		internal bool Contains(Vector3 vPoint)
		{
			Vector3 vScale = WorldScale();
			Vector3 v = Quaternion.Inverse(transform.rotation) * (vPoint - transform.position);
			v = new Vector3(v.x / vScale.x, v.y / vScale.y, v.z / vScale.z) - center;
			return Math.Abs(v.x) <= Math.Abs(extents.x) && Math.Abs(v.y) <= Math.Abs(extents.y) && Math.Abs(v.z) <= Math.Abs(extents.z);
		}

		// The ray is taken into the box's own space (slab test), so a rotated or scaled box is hit where it is.
		internal override bool RaycastShape(Ray ray, ref RaycastHit hitInfo, float distance)
		{
			Quaternion qInverse = Quaternion.Inverse(transform.rotation);
			Vector3 vScale = WorldScale();
			if (vScale.x == 0f || vScale.y == 0f || vScale.z == 0f)
				return false;
			Vector3 vOrigin = qInverse * (ray.origin - transform.position);
			Vector3 vDir = qInverse * ray.direction;
			vOrigin = new Vector3(vOrigin.x / vScale.x, vOrigin.y / vScale.y, vOrigin.z / vScale.z) - center;
			vDir = new Vector3(vDir.x / vScale.x, vDir.y / vScale.y, vDir.z / vScale.z);
			Vector3 vHalf = extents;

			float fNear = 0f;
			float fFar = distance;
			bool bEnters = false;
			for (int i = 0; i < 3; i++)
			{
				float fHalf = Math.Abs(vHalf[i]);
				if (Math.Abs(vDir[i]) < 1E-12f)
				{
					if (Math.Abs(vOrigin[i]) > fHalf)
						return false;
					continue;
				}
				float t1 = (-fHalf - vOrigin[i]) / vDir[i];
				float t2 = (fHalf - vOrigin[i]) / vDir[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				if (t1 > fNear)
				{
					fNear = t1;
					bEnters = true;
				}
				fFar = Math.Min(fFar, t2);
				if (fNear > fFar)
					return false;
			}

			// A ray that starts inside the box does not hit it, as in Unity.
			if (!bEnters)
				return false;

			// The ray direction is a unit vector in world space, so t is the world distance.
			hitInfo.m_Collider = this;
			hitInfo.distance = fNear;
			hitInfo.point = ray.GetPoint(fNear);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public SphereCollider()
		{
		}

		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public CapsuleCollider()
		{
		}

		public float radius { get; set; } = 0.5f;
	}

	// Move shifts the transform by the whole motion: nothing here blocks it.
	public class CharacterController : Collider
	{
		public CharacterController()
		{
		}

		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;

		// The only ground is the plane y = 0: a move that would go below it stops on it and collides below.
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 vFrom = transform.position;
			Vector3 vPosition = vFrom + motion;
			CollisionFlags flags = CollisionFlags.None;
			if (vPosition.y < 0f)
			{
				vPosition.y = 0f;
				flags = CollisionFlags.CollidedBelow;
			}
			transform.position = vPosition;
			foreach (BoxCollider box in FindObjectsOfType(typeof(BoxCollider)))
			{
				if (box.isTrigger && box.enabled && box.Contains(vPosition) && !box.Contains(vFrom))
					box.gameObject.SendMessage("OnTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
			}
			return flags;
		}
	}
}
