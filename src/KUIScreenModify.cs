/*
 * Centres the element on the screen on each UI update, using its own size and the current screen
 * size.
 */
using UnityEngine;

public class KUIScreenModify : KUIBase
{
    void Start()
    {

    }

    void Update()
    {

    }

    protected override void UIUpdate()
    {
        if (!m_bVisible) return;
		// For example, a width of 1024 on a 1280-wide screen gives x = 128. An element larger than
		// the screen gets a negative offset and overhangs evenly on both sides.
		m_Rect.x = (m_Rect.width - Screen.width)/-2;
		m_Rect.y = (m_Rect.height - Screen.height)/-2;
    }

    public override GUI.WindowFunction GetWindowUpdateFun()
    {
        return UIWindowUpdate;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
