using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Weapon swing trail on an effect object. While m_turnOn is set, every frame records an
/// XTrailSection from the world positions of m_refStartPoint and m_refEndPoint (points in this
/// object's space, e.g. blade root and tip). Sections live m_fLifeTime seconds; the band between
/// them is smoothed with Catmull-Rom, built into an XTrailMesh and shown through this object's
/// MeshFilter, fading out with age. Turning off lets the band fade away.
/// </summary>
public class XMotionTrail : MonoBehaviour
{
	public Vector3	m_refStartPoint	= Vector3.zero;
	public Vector3	m_refEndPoint	= Vector3.up;
	public bool		m_turnOn		= false;

	private static float	m_fLifeTime		= 0.25f;
	private static int		m_iSubdivide	= 4;

	private List<XTrailSection>	m_listSection	= new List<XTrailSection>();
	private Mesh				m_Mesh			= null;

	void Awake()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if(mf == null)
		{
			mf = gameObject.AddComponent<MeshFilter>();
		}
		m_Mesh = new Mesh();
		mf.mesh = m_Mesh;
	}

	void OnDestroy()
	{
		m_listSection.Clear();
		MRelease.ClearAllObjectPoint(this);
	}

	void LateUpdate()
	{
		float fNow = Time.time;
		while(m_listSection.Count > 0 && fNow - m_listSection[0].time > m_fLifeTime)
		{
			m_listSection.RemoveAt(0);
		}

		if(m_turnOn)
		{
			XTrailSection section = new XTrailSection();
			section.pointS = transform.TransformPoint(m_refStartPoint);
			section.pointE = transform.TransformPoint(m_refEndPoint);
			section.time = fNow;
			m_listSection.Add(section);
		}

		_UpdateMesh(fNow);
	}

	private void _UpdateMesh(float fNow)
	{
		if(m_Mesh == null)
		{
			return;
		}

		m_Mesh.Clear();
		if(m_listSection.Count < 2)
		{
			return;
		}

		// Each pair of recorded sections gets m_iSubdivide sections between them; the ends repeat
		// the first and last section as the outer Catmull-Rom points.
		List<XTrailSection> listSmooth = new List<XTrailSection>();
		int iLast = m_listSection.Count - 1;
		for(int i = 0; i < iLast; ++i)
		{
			XTrailSection p0 = m_listSection[Mathf.Max(i - 1, 0)];
			XTrailSection p1 = m_listSection[i];
			XTrailSection p2 = m_listSection[i + 1];
			XTrailSection p3 = m_listSection[Mathf.Min(i + 2, iLast)];
			for(int s = 0; s < m_iSubdivide; ++s)
			{
				listSmooth.Add(XTrailSection.Catmull_Rom(p0, p1, p2, p3, (float)s / m_iSubdivide));
			}
		}
		listSmooth.Add(m_listSection[iLast]);

		int iCount = listSmooth.Count;
		XTrailMesh trailMesh = new XTrailMesh();
		trailMesh.vertices = new Vector3[iCount * 2];
		trailMesh.colors = new Color[iCount * 2];
		trailMesh.uv = new Vector2[iCount * 2];
		trailMesh.triangles = new int[(iCount - 1) * 6];

		for(int k = 0; k < iCount; ++k)
		{
			XTrailSection section = listSmooth[k];
			float fAlpha = Mathf.Clamp01(1f - (fNow - section.time) / m_fLifeTime);
			float u = (float)k / (iCount - 1);

			trailMesh.vertices[k * 2] = transform.InverseTransformPoint(section.pointS);
			trailMesh.vertices[k * 2 + 1] = transform.InverseTransformPoint(section.pointE);
			trailMesh.colors[k * 2] = new Color(1f, 1f, 1f, fAlpha);
			trailMesh.colors[k * 2 + 1] = new Color(1f, 1f, 1f, fAlpha);
			trailMesh.uv[k * 2] = new Vector2(u, 0f);
			trailMesh.uv[k * 2 + 1] = new Vector2(u, 1f);

			if(k < iCount - 1)
			{
				int t = k * 6;
				int v = k * 2;
				trailMesh.triangles[t] = v;
				trailMesh.triangles[t + 1] = v + 1;
				trailMesh.triangles[t + 2] = v + 2;
				trailMesh.triangles[t + 3] = v + 1;
				trailMesh.triangles[t + 4] = v + 3;
				trailMesh.triangles[t + 5] = v + 2;
			}
		}

		m_Mesh.vertices = trailMesh.vertices;
		m_Mesh.colors = trailMesh.colors;
		m_Mesh.uv = trailMesh.uv;
		m_Mesh.triangles = trailMesh.triangles;
		m_Mesh.RecalculateBounds();
	}
}
