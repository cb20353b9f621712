/*
 * Draws a text label with its own colour and alignment, through CUICommon.DrawLabel with either
 * the skin's label style or a custom GUIStyle.
 */
using UnityEngine;

public class KUILabel : KUIBase
{
    public string m_strCaption;
    public Color m_Color = Color.white;
    public TextAnchor m_Alignment;
    public GUIStyle m_CustomStyle;
    public bool m_bIsSkinStyle = true;

    void Start() {

    }

    void Update() {

    }

    protected override void UIUpdate()
    {
        if (!m_bVisible) return;
        // GUI.skin.label and GUI.color are shared by all later GUI code, so both are saved here
        // and restored after drawing.
        TextAnchor ClassAlignment = GUI.skin.label.alignment;
        Color oldColor = GUI.color;

        {
            GUI.skin.label.alignment = m_Alignment;
            GUI.color = m_Color;
            if (m_bIsSkinStyle)
                CUICommon.DrawLabel(CalTargetRect(), m_strCaption);
            else 
                CUICommon.DrawLabel(CalTargetRect(), m_strCaption, m_CustomStyle);
        }

        GUI.color = oldColor;
        GUI.skin.label.alignment = ClassAlignment;
    }

    public override GUI.WindowFunction GetWindowUpdateFun()
    {
        // Returns the base window callback, so a label under a KUIWindow is drawn inside that
        // window's function.
        return UIWindowUpdate;
    }


    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
