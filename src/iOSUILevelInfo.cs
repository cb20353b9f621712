/*
 * Drives the level information panel. The panel slides in or out through a TweenPosition on the
 * same object, and its main label shows a localized caption. OnLocalization caches that caption
 * and sets the label scale for the language; Show writes the cached caption, and Hide clears the
 * label while the tween plays backward.
 */
using UnityEngine;

public class iOSUILevelInfo : NGUIVisibleControlBase
{
    // Label to display level statistic info
    public UILabel MainInfoLabel;    
    // Label to display level statistic info (with smaller font)
    public UILabel SubInfoLabel;

    protected TweenPosition m_TweenPosition;
    /// <summary>
    /// Fetched lazily, so calls made before OnControlStart still find the tween. If the object has
    /// no tween it stays null, and Show and Hide then only change the text.
    /// </summary>
    protected TweenPosition CachedTweenPosition
    {
        get
        {
            if(m_TweenPosition == null)
            {
                m_TweenPosition = this.GetComponent<TweenPosition>();
            }
            return m_TweenPosition;
        }
        set
        {
            m_TweenPosition = value;
        }
    }

    protected string mMainInfo;
    protected string mSubInfo;
    protected override void OnControlStart()
    {
        CachedTweenPosition = GetComponent<TweenPosition>();

        // Both labels start empty. mMainInfo is not touched, so a later Show still writes the
        // cached caption.
        MainInfo = string.Empty;
        SubInfo = string.Empty;
    }

    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        MainInfoLabel = null;
        SubInfoLabel = null;
    }

    public override void Show()
    {
        if(CachedTweenPosition != null)
        {
            CachedTweenPosition.Play(true);
        }

        MainInfo = mMainInfo;
    }

    public override void Hide()
    {
        if(CachedTweenPosition != null)
        {
            CachedTweenPosition.Play(false);
        }

        MainInfo = string.Empty;
    }

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        // Runs only on a language change. For a non-K2 localization it records the language but
        // returns before caching a caption, so mMainInfo keeps its old value.
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;
            K2UIControlLocalization K2localization = localization as K2UIControlLocalization;
            if (K2localization == null) // This controls needs to support multiple languages
                return;

            if (MainInfoLabel)
            {
                // The label gets scale 36 for TW and 30 for every other language.
                if (localization.CurrentLanguage == "TW")
                {
                    MainInfoLabel.cachedTransform.localScale = new Vector2(36, 36);
                }
                else
                {
                    MainInfoLabel.cachedTransform.localScale = new Vector2(30, 30);
                }

            }

            mMainInfo = K2localization.GetUICaption(20201);
        }
    }

    /// <summary>
    /// Property to the Label showing statistic info.
    /// </summary>
    public string MainInfo
    {
        // Write-only. A missing label turns the assignment into a no-op.
        set
        {
            if (MainInfoLabel)
            {
                MainInfoLabel.text = value;
            }
        }
    }

    public string SubInfo
    {
        set
        {
            if (SubInfoLabel)
            {
                SubInfoLabel.text = value;
            }
        }
    }
}
