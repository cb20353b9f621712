/*
 * Draws a vertical scroll indicator with IMGUI: a background bar, a point whose height along the
 * bar follows the focused item, and optional up and down buttons above and below the bar. Start
 * loads the two textures and sizes the rectangles. OnGUI then recomputes every rectangle each
 * frame from the background position. Callers use Reset or SetFocusItem to map an item index onto
 * one of m_iMaxPoint positions, and clicks run the m_fnUp and m_fnDown callbacks. While UIEnable
 * is set to false, drawing and index updates are skipped.
 */
using UnityEngine;
using System;

public class ScrollPoints : MonoBehaviour 
{
	private Texture m_tBackground = null;
	private Texture m_tScrollPoint = null;
	public Vector2 m_Position = new Vector2(0, 0);
	public Rect m_rBackground = new Rect(0, 0, 0, 0);
	public Rect m_rPointRect = new Rect(0, 0, 0, 0);

	public float m_fPointX = 0;
	public float m_fUpX = 0;
	public float m_fUpY = 0;
	
	public float m_fDownX = 0;
	public float m_fDownY = 0;
	
	public int guiDepth = 0;
	
	/// <summary>
	/// Bar height in GUI units; Start copies it into the background rectangle.
	/// </summary>
	public int m_iLength = 347;
	
	public int m_iMaxPoint = 10;
	public int m_iMaxItemCount = 10;
	
	// 所在Item的索引
	public int m_iPointIndex = 0;		// 所在滚动点索引
	public int m_iItemIndex = 0;		// 当前Itemr索引
	
	public bool m_bShowButton = false;
	public Rect m_rUpRect = new Rect(0, 0, 79, 79);
	public GUIStyle m_Up = new GUIStyle();		
	public Rect m_rDownRect = new Rect(0, 0, 79, 79);
	public GUIStyle m_Down = new GUIStyle();	
	public Action m_fnUp = null;
	public Action m_fnDown = null;
	
	private Vector2 m_TempPos = new Vector2(0, 0);
	
	private bool m_bEnable = true;

	//is The Form Using ?
	public bool UIEnable
	{
		set { m_bEnable = value; }
	}

	private void OnDestroy() 
	{
		m_tBackground = null;
		m_tScrollPoint = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	private void Start() 
	{
		m_tBackground = (Texture)Resources.Load("ScenePageData/FightingHUD/k2_06_p51", typeof(Texture));
		m_tScrollPoint = (Texture)Resources.Load("ScenePageData/FightingHUD/k2_06_p53", typeof(Texture));
		
		m_rBackground.x = m_Position.x;
		m_rBackground.y = m_Position.y;
		
		// A width set beforehand is kept; only a zero width takes the texture's width.
		if (0 != m_rBackground.width)
		{
			
		}
		else
		{
			m_rBackground.width = m_tBackground.width;
		}
		m_rBackground.height = m_iLength;
		
		if (0 == m_rPointRect.width)
		{
			m_rPointRect.width = m_tScrollPoint.width;
		}
		if (0 == m_rPointRect.height)
		{
			m_rPointRect.height = m_tScrollPoint.height;
		}
	}
	
	
	// Update is called once per frame
	private void Update() 
	{
	}
	
	private void OnGUI()
	{
		if (!m_bEnable)
		{
			return;
		}		
		
		GUI.depth = guiDepth;
        GUI.matrix = CUICommon.GUIMatrix;
		// Nothing is drawn until both textures have loaded.
		if (m_tBackground == null || m_tScrollPoint == null)
		{
			return;
		}
		
		GUI.DrawTexture(m_rBackground, m_tBackground);
		
		// With a single point the divisor below would be zero, so no point is drawn.
		if (0 != (m_iMaxPoint - 1))
		{
			m_rPointRect.x = m_rBackground.x + m_tBackground.width * 0.5f - (m_rPointRect.width) * 0.5f + m_fPointX;
			// Spreads the point over the bar's free height: a height of 347, a point height of 20,
			// 10 points and index 3 give y = 327 * 3 / 9 = 109 below the bar's top.
			m_rPointRect.y = m_rBackground.y + (m_rBackground.height - m_rPointRect.height) * m_iPointIndex / (m_iMaxPoint - 1);
			GUI.DrawTexture(m_rPointRect, m_tScrollPoint);
		}
		
		
		// UP 
		if (m_bShowButton)
		{
			m_rUpRect.x = m_rBackground.x + m_tBackground.width * 0.5f - (m_rUpRect.width) * 0.5f + m_fUpX;
			m_rUpRect.y = m_rBackground.y - m_rUpRect.height + m_fUpY;
			// The button is only drawn and clickable when its style has normal, hover and active
			// states.
			if (null != m_Up.normal && null != m_Up.hover && null != m_Up.active && GUI.Button(m_rUpRect, string.Empty, m_Up))
			{
				if (null != m_fnUp)
				{
					m_fnUp();
				}
			}
		
			m_rDownRect.x = m_rBackground.x + m_tBackground.width * 0.5f - (m_rDownRect.width) * 0.5f + m_fDownX;
			// The down button starts right at the bar's bottom edge, shifted by m_fDownY.
			m_rDownRect.y = m_rBackground.y + m_rBackground.height + m_fDownY;
			if (null != m_Down.normal && null != m_Down.hover && null != m_Down.active && GUI.Button(m_rDownRect, string.Empty, m_Down))
			{
				if (null != m_fnDown)
				{
					m_fnDown();
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// Changes the counts before refocusing, so the new item index maps with the new ratio.
	/// </summary>
	public void Reset(int max_point, int max_item_count, int item_index)
	{
		if (!m_bEnable)
		{
			return;
		}
	
		m_iMaxPoint = max_point;
		m_iMaxItemCount = max_item_count;
		
		SetFocusItem(item_index);
	}
	
	// 设置当前活动的Item
	public void SetFocusItem(int item_index)
	{
		if (!m_bEnable)
		{
			return;
		}
		
		m_iItemIndex = item_index;
		
		if (m_iMaxItemCount > m_iMaxPoint)
		{
			// Integer division buckets items into points: 50 items, 10 points and item 23 give 230
			// / 50 = 4.
			m_iPointIndex = m_iItemIndex * m_iMaxPoint / m_iMaxItemCount;
			
			// An index at or past the item count would reach m_iMaxPoint, so it is held at the
			// last point.
			if (m_iPointIndex >= m_iMaxPoint)
			{
				m_iPointIndex = m_iMaxPoint - 1;	
			}
		}
		else
		{
			// When items do not outnumber points, each item gets its own point.
			m_iPointIndex = m_iItemIndex;
		}
	}
}
