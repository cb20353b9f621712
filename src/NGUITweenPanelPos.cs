/*
 * A TweenPosition for a clipped UIPanel that moves the clip window against the panel's movement,
 * so the visible region stays put while the content scrolls.
 */
using UnityEngine;

/// <summary>
/// Tween the object's position.
/// </summary>
/// <summary>
/// For UIPanel Drag.
/// </summary>

[RequireComponent(typeof(UIPanel))]
public class NGUITweenPanelPos : TweenPosition
{
    private UIPanel panel;
    private UIPanel CachedPanel
    {
        get
        {
            if (panel == null)
            {
                panel = GetComponent<UIPanel>();
            }
            return panel;
        }
    }

    private SpringPanel spanel;
    private SpringPanel CachedSpringPanel
    {
        get
        {
            if (spanel == null && CachedPanel)
            {
                spanel = CachedPanel.gameObject.GetComponent<SpringPanel>();
            }
            return spanel;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        base.OnUpdate(factor, isFinished);
        if (CachedSpringPanel)
        {
            // The SpringPanel is switched off on every step so that its own movement does not
            // compete with the tween.
            CachedSpringPanel.enabled = false;
        }

        if (CachedPanel)
        {
            Vector4 v = CachedPanel.clipRange;
            // The clip center is the negated position. Moving the panel to (0,-200) puts the clip
            // center at (0,200).
            v.x = -this.position.x;
            v.y = -this.position.y;
            CachedPanel.clipRange = v;
        }
    }
}
