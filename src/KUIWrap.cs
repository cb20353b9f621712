/*
 * Wraps arbitrary immediate-mode GUI code in a KUIBase element. When the element is visible,
 * m_delDraw is run directly in UIUpdate or as a window callback under a KUIWindow.
 */
using UnityEngine;

//把GUI的原生接口放这里进行重新包装
public class KUIWrap : KUIBase
{
    public delegate void UIWrapFunction();
    public UIWrapFunction m_delDraw;

    protected override void UIUpdate()
    {
        if (!m_bVisible)
            return;

        if (m_delDraw != null) {
            // GUI.skin is saved and restored around the delegate, so a skin change inside it does
            // not spread to later elements.
            GUISkin old = GUI.skin;
            m_delDraw();
            GUI.skin = old;
        }
    }

    /// <summary>
    /// The window ID is ignored; the window callback simply runs the same draw path as UIUpdate.
    /// </summary>
    public void UIWindowUpdate(int windowID)
    {
        UIUpdate();
    }

    public override GUI.WindowFunction GetWindowUpdateFun()
    {        
        return UIWindowUpdate;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	void Start ()
    {		
	}
	
	void Update ()
    {
	}
}
