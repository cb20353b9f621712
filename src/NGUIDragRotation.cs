/*
 * Lets the user spin an object about its Y axis by dragging, flings it further on release, and
 * eases it back to identity rotation once it has been left alone for m_CleanCheckGap seconds.
 * OnDrag turns the horizontal drag delta into yaw, marks the object dirty and pushes the reset
 * deadline forward. OnClick and OnPress(false) call SpringRotation for the fling, and
 * OnControlUpdate performs the return to identity.
 */
using UnityEngine;

public class NGUIDragRotation : NGUIClickableControlBase
{
    public float m_DragPercentage = 1.0f;
    public float m_DragOffset = 5.0f;
    public float m_CleanCheckGap = 5f;
    protected float m_CleanCheckTime = 0f;
    protected bool m_bIsDirty = false;
    protected float m_deltaValue;

    protected TweenRotation m_TweenRotation;
    protected TweenRotation CachedTweenRotation
    {
        get
        {
            if (this.m_TweenRotation == null)
            {
                m_TweenRotation = GetComponent<TweenRotation>();
            }
            return m_TweenRotation;
        }
        set
        {
            m_TweenRotation = value;
        }
    }

    protected override void OnControlStart()
    {
        CachedTweenRotation = GetComponent<TweenRotation>();
    }

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        // m_bIsDirty stays set after a fling, so the reset runs once no drag has happened for
        // m_CleanCheckGap seconds.
        if (m_bIsDirty &&
            m_CleanCheckTime < Time.time)
        {
            m_bIsDirty = false;
            Quaternion rotation = Quaternion.identity;

            if (CachedTweenRotation)
            {
                CachedTweenRotation.from = transform.localRotation.eulerAngles;
                CachedTweenRotation.to = rotation.eulerAngles;
                CachedTweenRotation.method = UITweener.Method.EaseInOut;
                CachedTweenRotation.duration = 1.5f;
                // Reset rewinds the tween so that Play runs the full duration from the new from
                // value.
                CachedTweenRotation.Reset();
                CachedTweenRotation.Play(true);
            }
            else
            {
                TweenRotation.Begin(this.gameObject, 1.5f, rotation);
            }
        }
    }

    protected override void OnClick()
    {
        if (m_bIsDirty)
        {
            SpringRotation();
        }
    }

    protected override void OnPress(bool IsPress)
    {
        if (!IsPress && m_bIsDirty)
        {
            SpringRotation();
        }
    }

    protected override void OnDrag(Vector2 delta)
    {
        Vector3 targetRotation = gameObject.transform.localEulerAngles;
        // With a positive m_DragPercentage, dragging right lowers the yaw. The last delta is kept
        // for SpringRotation.
        m_deltaValue = delta.x * m_DragPercentage * -1f;
        targetRotation.y += m_deltaValue;
        gameObject.transform.localEulerAngles = targetRotation;
        m_bIsDirty = true;
        m_CleanCheckTime = m_CleanCheckGap + Time.time;
    }

    protected void SpringRotation()
    {
        // Only a last drag step larger than m_DragOffset * m_DragPercentage flings. Example with
        // defaults: a delta.x of -8 gives m_deltaValue 8, which is above 5, and a 40 degree fling.
        // A delta.x of 40 gives -200, which is clamped to -150.
        if (m_bIsDirty && Mathf.Abs(m_deltaValue) > m_DragOffset * m_DragPercentage)
        {
            Vector3 targetRotation = transform.localRotation.eulerAngles;
            float offset = m_deltaValue * 5;

            if (Mathf.Abs(offset) > 150)
            {
                offset = offset > 0 ? 150 : -150;
            }
            targetRotation.y += offset;

            if (CachedTweenRotation)
            {
                CachedTweenRotation.from = transform.localRotation.eulerAngles;
                CachedTweenRotation.to = targetRotation;
                CachedTweenRotation.method = UITweener.Method.EaseOut;
                CachedTweenRotation.duration = 1.0f;
                CachedTweenRotation.Reset();
                CachedTweenRotation.Play(true);
            }
            else
            {
                TweenRotation.Begin(this.gameObject, 1.0f, Quaternion.Euler(targetRotation));
            }
        }
    }
}
