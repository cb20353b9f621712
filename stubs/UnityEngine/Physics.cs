// Part of the stand-in for the Unity engine: Physics (ray casts against the enabled box colliders of active
// objects), RaycastHit and LayerMask. There is no simulation.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point;
		public float distance;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public struct LayerMask
	{
		private int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}
	}

	public static class Physics
	{
		private const int kDefaultRaycastLayers = -5;	// every layer but "Ignore Raycast" (2)

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, kDefaultRaycastLayers);
		}

		// The nearest hit among the colliders whose object layer is in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool bHit = false;
			foreach (Object obj in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider col = (Collider)obj;
				if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0)
					continue;
				RaycastHit hit;
				if (col.Raycast(ray, out hit, distance) && (!bHit || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					bHit = true;
				}
			}
			return bHit;
		}
	}
}
