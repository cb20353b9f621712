// Part of the stand-in for the Unity engine: the Bounds value type (an axis-aligned box).
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		// Grows the box to hold the point.
		public void Encapsulate(Vector3 point)
		{
			Vector3 vMin = Vector3.Min(min, point);
			Vector3 vMax = Vector3.Max(max, point);
			m_Extents = (vMax - vMin) * 0.5f;
			m_Center = vMin + m_Extents;
		}

		public override string ToString()
		{
			return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
		}
	}
}
