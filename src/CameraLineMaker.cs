/*
 * Queues coloured line segments and draws them once after this camera renders, then empties the
 * queue, so a line shows only for the frame after it was added. Adding and drawing both lock the
 * list. Every instance shares one alpha-blended, unlit material with depth writes and culling off;
 * Start builds it once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraLineMaker : MonoBehaviour {

	public struct LineInfo 
	{
		public Vector3 m_Start;
		public Vector3 m_End;
		public Color m_Coolr;
	}
	
	private List<LineInfo> m_LineList = new List<LineInfo>(); 
	
	private static Material s_comMaterial = null;
	
	private static void _CreateMaterial()
	{
		if(s_comMaterial == null)
		{
			s_comMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
				"SubShader { Pass { " +
				" Blend SrcAlpha OneMinusSrcAlpha " +
				" ZWrite Off Cull Off Fog { Mode Off } " +
				" BindChannels { Bind \"vertex\", vertex Bind \"color\", color }} } }");
			s_comMaterial.hideFlags = HideFlags.HideAndDontSave;
			s_comMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
	
	// Use this for initialization
	void Start () {
		_CreateMaterial();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AddLine(Vector3 st,Vector3 ed,Color color)
	{
		LineInfo li;
		li = new LineInfo();
		
		li.m_Start = st;
		li.m_End = ed;
		li.m_Coolr = color;
		
		lock (m_LineList)
		{
			m_LineList.Add(li);
		}
	}
	
	private void _ProcessGL()
	{
		// SetPass must come before GL.Begin so the vertices use this material, and it needs Start
		// to have built the material.
		s_comMaterial.SetPass(0);
		GL.PushMatrix();
		GL.Begin(GL.LINES);
		
		lock (m_LineList)
		{
			foreach(LineInfo li in m_LineList)
			{
				GL.Color(li.m_Coolr);

				// Each entry adds exactly two vertices, so GL.LINES pairs them into one separate
				// segment per entry.
				GL.Vertex3(li.m_Start.x,li.m_Start.y,li.m_Start.z);
				GL.Vertex3(li.m_End.x,li.m_End.y,li.m_End.z);
			}
			
			m_LineList.Clear();
		}
		GL.End();
		GL.PopMatrix();
	}
	
	void OnPostRender()
	{
		_ProcessGL();
	}

}
