/*
 * Draws a styled button in the element's target rect and, when it is clicked, passes the button
 * itself to OnClick.
 */
using UnityEngine;

public class KUITextureButton : KUIBase
{
    public string m_strCaption;
    public GUIStyle m_BtnStyle;

    public delegate void ClickEvent(KUITextureButton ui);
    public ClickEvent OnClick;

    void Start()
    {

    }

    void Update()
    {

    }

    protected override void UIUpdate()
    {
        if (!m_bVisible)
            return;

        // GUI.Button returns true once, when the click is released; if no handler is attached, the
        // click does nothing.
        if (GUI.Button(CalTargetRect(), m_strCaption, m_BtnStyle))
        {
            if (OnClick != null)
                OnClick(this);
        }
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
