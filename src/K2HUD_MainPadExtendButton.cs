/*
 * A slide-in item button beside a pad button that shows an item icon and a two-digit count. Show
 * starts the tween from the hide position, blocks clicks until it finishes, and schedules an
 * automatic Hide after ShowGap plus the tween time. Hide parks the object away once its tween
 * ends.
 */
using UnityEngine;

public class K2HUD_MainPadExtendButton : NGUITweenPositionControl
{
    public UISprite IconSprite;
    public UILabel ItemCountLabel;
    public float ShowGap = 3.0f;
    private float m_fHideTime = 0.0f;
    private bool m_bIsShow = false;
    private int m_ItemCount = 0;

    #region UNITY
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion

    #region EVENTS
    public override void Show()
    {
        transform.localPosition = HidePosition;
        base.Show();
        // Deadline example: ShowGap 3, a 0.5 s tween and Show at time 10 give an automatic Hide at
        // 13.5.
        m_fHideTime = ShowGap + Time.time;
        m_bIsShow = true;
        if (CachedTweenPosition)
        {
            if (collider)
                collider.enabled = false;
            m_fHideTime += CachedTweenPosition.duration;
            // Show and Hide each replace onFinished, so only the latest request's callback runs.
            CachedTweenPosition.onFinished = OnShowFinished;
        }
    }
    public override void Hide()
    {
        base.Hide();
        m_bIsShow = false;
        if (CachedTweenPosition)
            CachedTweenPosition.onFinished = OnHideFinished;
    }
    protected override void OnControlStart()
    {
        base.OnControlStart();
        // Starts unclickable; OnShowFinished turns the collider back on.
        if (collider)
            collider.enabled = false;
    }
    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();
        if (m_bIsShow && m_fHideTime < Time.time)
            Hide();
    }
    protected void OnShowFinished(UITweener _UITweener)
    {
        if (collider)
            collider.enabled = true;
    }
    protected void OnHideFinished(UITweener _UITweener)
    {
        // Parks the object at (3000, 3000) once the hide tween ends.
        transform.localPosition = new Vector2(3000, 3000);
    }
    #endregion
    #region SETTERS
    public string IconID
    {
        set
        {
            if (IconSprite)
            {
                if (string.IsNullOrEmpty(value))
                {
                    IconSprite.enabled = false;
                    IconSprite.spriteName = string.Empty;
                }
                else
                {
                    IconSprite.enabled = true;
                    IconSprite.spriteName = value;
                }
            }
        }
    }
    public int ItemCount
    {
        set
        {
            m_ItemCount = value;
            if (m_ItemCount < 0)
                m_ItemCount = 0;
            if (ItemCountLabel)
                ItemCountLabel.text = m_ItemCount.ToString("00");
        }
    }
    #endregion
}
