/*
 * A titled container for a dynamic menu whose Show and Hide play the TweenPosition on the same
 * object forward and backward. TitleUICaption writes text to the Title label when one is assigned,
 * and disposal drops that reference.
 */
using UnityEngine;

public class NGUITitleDMenuControl : NGUIVisibleControlBase
{
    public UILabel Title;

    public NGUIDynamicMenuControl DynamicMenu;

    protected TweenPosition m_TweenPosition;
    protected TweenPosition CachedTweenPosition
    {
        get
        {
            if (this.m_TweenPosition == null)
            {
                m_TweenPosition = GetComponent<TweenPosition>();
            }
            return m_TweenPosition;
        }
        set
        {
            m_TweenPosition = value;
        }
    }

    protected override void OnControlStart()
    {
        CachedTweenPosition = GetComponent<TweenPosition>();
    }

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();
    }

    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        this.Title = null;
    }

    public override void Show()
    {
        if (CachedTweenPosition)
        {
            // Play(true) runs the tween toward its to position and Play(false) back toward from.
            // Without a TweenPosition, both calls do nothing.
            CachedTweenPosition.Play(true);
        }
    }

    public override void Hide()
    {
        if (CachedTweenPosition)
        {
            CachedTweenPosition.Play(false);
        }
    }

    public string TitleUICaption
    {
        set
        {
            if (this.Title)
            {
                Title.text = value;
            }
        }
    }
}
