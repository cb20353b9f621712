/*
 * Shows and hides an object by tweening it between HidePosition and ShowPosition over DurationTime
 * seconds, using the TweenPosition on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(TweenPosition))]
public class NGUITweenPositionControl : NGUIVisibleControlBase
{
    public Vector3 HidePosition;
    public Vector3 ShowPosition;
    public float DurationTime = 1f;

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

    public override void Show()
    {
        this.TweenToPosition(ShowPosition);
    }

    public override void Hide()
    {
        this.TweenToPosition(HidePosition);
    }

    protected void TweenToPosition(Vector3 _Position)
    {
        if (CachedTweenPosition)
        {
            // Starting from the current position lets a Show or Hide called mid-tween carry on
            // from where the object is rather than jump to a fixed start. Reset rewinds the tween
            // so that Play runs the full duration.
            CachedTweenPosition.from = CachedTweenPosition.position;
            CachedTweenPosition.to = _Position;
            CachedTweenPosition.duration = DurationTime;
            CachedTweenPosition.Reset();
            CachedTweenPosition.Play(true);
        }
    }
}
