/*
 * Builds a radio-style toolbar. Each CUIToggle holds a rect, label, style name and on/off state,
 * and draws itself at an offset. KUIToolBar's OnGUI draws the toggles relative to its own rect,
 * keeps exactly one of them enabled, stores its index in Select, and raises IsChange when the
 * selection moves. Lock makes the toggles display-only, and the first toggle added starts enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIToggle
{
	private Rect m_Rect;
	private bool m_bEnable;
	private string m_sStyle = string.Empty;
    private string m_sLabel = string.Empty;

	public Rect rect {
		get { return m_Rect;}
		set { m_Rect = value;}
	}
	public string Style {
		get { return m_sStyle;}
		set { m_sStyle = value;}
	}
	public string Label{
		get { return m_sLabel;}
		set { m_sLabel = value;}
	}	
	
	public bool Enable {
		get { return m_bEnable;}
		set { m_bEnable = value;}
	}
	
	public bool DrawToggle()
	{
		return DrawToggle(0,0,false);
	}
	
	/// <summary>
	/// The offset is added to the stored rect: a toggle at x 10 under a bar at x 200 is drawn at
	/// 210. When locked, GUI.Toggle's result is dropped, so clicks leave the state unchanged.
	/// </summary>
	public bool DrawToggle(float fx, float fy, bool bLock)
	{
		Rect _tempRect = m_Rect;
		_tempRect.x += fx;
		_tempRect.y += fy;
		if(bLock == true)
		{
			GUI.Toggle(_tempRect, m_bEnable,m_sLabel ,m_sStyle);
		}
		else
		{
			m_bEnable = GUI.Toggle(_tempRect, m_bEnable, m_sLabel, m_sStyle);
		}
		
		return m_bEnable;
	}
}


public class KUIToolBar : KUIBase
{
	private int m_iSelect = 0;
	public int Select {
		get { return m_iSelect;}
		set { m_iSelect = value;}
	}
	
	private GUISkin m_Skin;
	public GUISkin Skin {
		get { return m_Skin;}
		set { m_Skin = value;}
	}
	
	public List<CUIToggle> m_listToggle = new List<CUIToggle>();
	private bool m_bChange = false;
	public bool IsChange {
		get { return m_bChange;}
	}
	
	private bool m_bLock = false;	
	public bool Lock {
		set { m_bLock = value;}
	}
	
	
	void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	void Awake() {
	
	}
	
	void Start() {
	
	}	
	
	void Update() {
	
	}
	
	void OnGUI() {
		
		if(m_Skin != null) {
			GUI.skin = m_Skin; 
		}
		
		GUI.matrix = CUICommon.GUIMatrix;

		bool bSelect = false;
		// OnGUI can run several times per frame, once per GUI event, so IsChange is true only for
		// the call in which the selection moved.
		m_bChange = false;
		for(int i = 0; i < m_listToggle.Count; i++)
		{
			//传入的坐标是ui脚本组件上设置的相对坐标.(GUI.matrix里再根据各种分辨率的缩放系数处理了)
            m_listToggle[i].DrawToggle(m_Rect.x,m_Rect.y,m_bLock);
			
			// Trace with toggle 0 selected and toggle 2 clicked. At i = 0, toggle 0 stays on and
			// turns off the others. At i = 2, the click turns toggle 2 on, so Select becomes 2 and
			// toggle 0 is turned off.
			if(m_listToggle[i].Enable == true)
			{
				bSelect = true;
				if( m_iSelect != i ) {
					m_bChange = true;
				}
				
				m_iSelect = i;
				for(int j = 0; j < m_listToggle.Count; j++)
				{
					if(j != i)
					{
						m_listToggle[j].Enable = false;
					}
				}
			}			

		}		
		
		// Clicking the selected toggle turns it off and leaves none enabled. The previous
		// selection is then switched back on and redrawn, so the group cannot be emptied. An empty
		// list skips this step.
		if(bSelect==false && m_iSelect < m_listToggle.Count) {
			m_listToggle[m_iSelect].Enable = true;
            m_listToggle[m_iSelect].DrawToggle(m_Rect.x, m_Rect.y, m_bLock);
		}
		
	}
	
	public void Clear()
	{
		m_listToggle.Clear();
	} 	
	
	public void Add(Rect rect, string sLabel, string sStyle)
	{
		CUIToggle _CUIToggle = new CUIToggle();
		_CUIToggle.rect = rect;
		_CUIToggle.Style = sStyle;
		_CUIToggle.Label = sLabel;
		// Only the first toggle added starts enabled, so a new group begins with index 0 selected.
		_CUIToggle.Enable = (m_listToggle.Count == 0) ? true : false;
		m_listToggle.Add(_CUIToggle);	
	}
	
	public void Remove(int iIndex)
	{
		if(iIndex >= 0 && iIndex < m_listToggle.Count) {
			// Select is not moved here. If it now points past the end, OnGUI skips the restore
			// step.
			m_listToggle.Remove(m_listToggle[iIndex]);
		}
	}
	
	public CUIToggle GetContent(int iIndex)
	{
		// An index at or past the end returns null.
		if(iIndex < m_listToggle.Count) {
			return m_listToggle[iIndex];
		}
		return null;
	}
}
