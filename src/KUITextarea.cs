/*
 * Shows a multi-line text area whose caption can be changed by the user only when m_bCanEdit is
 * set.
 */
using UnityEngine;

public class KUITextArea : KUIBase
{
    public bool m_bCanEdit;
    public string m_strCaption;

    void Start()
    {

    }

    void Update()
    {

    }

    protected override void UIUpdate()
    {
        if (!m_bVisible) return;

        // In read-only mode the returned text is discarded, so any typing is lost on the next
        // frame.
        if (!m_bCanEdit)
            GUI.TextArea(CalTargetRect(), m_strCaption);
        else
            m_strCaption = GUI.TextArea(CalTargetRect(), m_strCaption);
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
