/*
 * Draws a background, then a mask texture clipped to a shrinking top band, then an icon on top,
 * giving a partial overlay that follows Percent.
 */
using UnityEngine;

public class KUIMaskCircle : KUIBase
{
    public Texture m_BackGround;
    public Texture m_Mask;

    private Texture m_Icon;
    public Texture Icon
    {
        set { m_Icon = value; }
    }


    private float fPercent;
    public float Percent
    {
        set { fPercent = value; }
    }
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        GUI.DrawTexture(m_Rect, m_BackGround);

        Rect _userRect = m_Rect;    //确定要显示的矩形区域
        // The band height is the rect height times (1 − Percent). Percent 0 masks the whole rect,
        // 0.3 masks the top 70%, and 1 masks nothing.
        _userRect.height = m_Rect.height * (1 - fPercent);
        GUI.BeginGroup(_userRect);
        // The mask is drawn at full size inside the smaller group, so it is cut off rather than
        // squashed.
        GUI.DrawTexture(new Rect(0, 0, m_Rect.width, m_Rect.height), m_Mask);
        GUI.EndGroup();

        GUI.DrawTexture(m_Rect, m_Icon);
    }
}
