/*
 * A base class for controls that can show and hide. Show and Hide do nothing here, and each Debug
 * flag set in the inspector triggers its call once on the next update.
 */
using UnityEngine;

public class NGUIVisibleControlBase : NGUIControlBase
{
    public bool DebugToShow, DebugToHide, DebugToParent;

    protected override void OnControlUpdate()
    {
        if (DebugToShow)
        {
            DebugToShow = false;
            this.Show();
        }
        if (DebugToHide)
        {
            DebugToHide = false;
            this.Hide();
        }
        if (DebugToParent)
        {
            DebugToParent = false;
            this.ToParent();
        }
    }

    public virtual void Show() { }

    public virtual void Hide() { }

    /// <summary>
    /// Hides this control and shows the parent when the parent is also a visible control. With no
    /// parent, nothing happens.
    /// </summary>
    public virtual void ToParent()
    {
        if (ParentControl != null)
        {
            this.Hide();
            NGUIVisibleControlBase pButton = ParentControl as NGUIVisibleControlBase;
            if (pButton)
            {
                pButton.Show();
            }
        }
    }
}
