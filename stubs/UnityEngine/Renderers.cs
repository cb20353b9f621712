// Part of the stand-in for the Unity engine: renderers and mesh filters. Nothing is drawn; a renderer keeps
// its materials and enabled flag.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_aMaterials = new Material[0];

		public Renderer()
		{
		}

		public bool enabled { get; set; } = true;

		// Unity would hand out a per-renderer copy; here the renderer's own material is returned.
		public Material material
		{
			get { return m_aMaterials.Length > 0 ? m_aMaterials[0] : null; }
			set
			{
				if (m_aMaterials.Length == 0)
					m_aMaterials = new Material[1];
				m_aMaterials[0] = value;
			}
		}

		public Material[] materials
		{
			get { return (Material[])m_aMaterials.Clone(); }
			set { m_aMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// The shared materials, as set; in this stand-in the same as material and materials.
		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public Material[] sharedMaterials
		{
			get { return materials; }
			set { materials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
		public MeshRenderer()
		{
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public SkinnedMeshRenderer()
		{
		}

		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] m_aPositions = new Vector3[0];

		public LineRenderer()
		{
		}

		public void SetVertexCount(int count)
		{
			Array.Resize(ref m_aPositions, Math.Max(count, 0));
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_aPositions[index] = position;
		}

		public void SetWidth(float start, float end)
		{
		}
	}

	public class TrailRenderer : Renderer
	{
		public TrailRenderer()
		{
		}
	}

	public class MeshFilter : Component
	{
		public MeshFilter()
		{
		}

		public Mesh mesh { get; set; }
	}
}
