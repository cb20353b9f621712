/*
 * Shows one pad button's icon, energy fill and shine. The pad pushes Energy on each update. It
 * fills EnergySprite from a quarter up to full, grays the icon while below 1 and starts a pulsing
 * shine at exactly 1. Icons come from two atlases loaded by name, one normal and one for the
 * grayscale state, and SetIconAtlas must have loaded both (IsReady) before an icon can show.
 */
using UnityEngine;

public class K2HUD_MainPadButton : NGUIControlBase
{
    public UISprite IconSprite;
    private string m_IconID = null;
    private string m_IconAtlasName = null;
    private string m_IconGSAtlasName = null;
    private UIAtlas m_IconAtlas = null;
    private UIAtlas m_IconGSAtlas = null;
    private bool m_bIsGrayScale = false;

    public UIFilledSprite EnergySprite;

    private float m_fEnergy = 0.0f;

    public UISprite ShineSprite;
    /// <summary>
    /// Time at which the current shine half-cycle ends; m_bShining tells whether alpha is rising or
    /// falling in it.
    /// </summary>
    private float m_ShineSwapTime;
    public float ShiningTimeGap = 1.0f;
    private bool m_bShining = true;
    public bool m_bEnableShine = false;

    /// <summary>
    /// Loads both atlases first only to check that they exist. If either is missing, the call
    /// returns and the previous names and cached atlases stay in place.
    /// </summary>
    public void SetIconAtlas(string AtlasName, string GSAtlasName)
    {
        if (string.IsNullOrEmpty(AtlasName) || string.IsNullOrEmpty(GSAtlasName))
            return;
        //先預讀確認是否存在
        UIAtlas atlas = (UIAtlas)Resources.Load(AtlasName, typeof(UIAtlas));
        UIAtlas galas = (UIAtlas)Resources.Load(GSAtlasName, typeof(UIAtlas));
        if (null == atlas || null == galas)
        {
            atlas = null;
            galas = null;
            return;
        }

        // Each name setter drops its cached atlas and reloads it at once, which is what IsReady
        // reads.
        IconAtlasName = AtlasName;
        IconGSAtlasName = GSAtlasName;
    }

    // 防止套件沒讀出 防呆
    public bool IsReady
    {
        get
        {
            if (m_IconAtlas == null || m_IconGSAtlas == null)
                return false;
            return true;
        }
    }

    /// <summary>
    /// The name is kept in m_IconID so IconGrayScale can reapply it after swapping atlases; an
    /// empty or null name hides the sprite.
    /// </summary>
    public string IconID { set {
        m_IconID = value;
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
    } }
    public bool IconGrayScale
    {
        get { return m_bIsGrayScale; }
        set
        {
            m_bIsGrayScale = value;
            if (IconSprite)
            {
                if (m_bIsGrayScale)
                    IconSprite.atlas = IconGSAtlas;
                else
                    IconSprite.atlas = IconAtlas;
                // The sprite name is set again after the atlas swap so the same icon is looked up
                // in the new atlas.
                IconSprite.spriteName = m_IconID;
            }
        }
    }
    string IconAtlasName
    {
        set
        {
            m_IconAtlasName = value;
            m_IconAtlas = null;

            if (IconAtlas == null)
                return;
        }
    }
    private UIAtlas IconAtlas
    {
        get
        {
            if (m_IconAtlas == null)
            {
                m_IconAtlas = (UIAtlas)Resources.Load(m_IconAtlasName, typeof(UIAtlas));
            }
            return m_IconAtlas;
        }
    }
    string IconGSAtlasName
    {
        set
        {
            m_IconGSAtlasName = value;
            m_IconGSAtlas = null;

            if (IconGSAtlas == null)
                return;
        }
    }
    private UIAtlas IconGSAtlas
    {
        get
        {
            if (m_IconGSAtlas == null)
            {
                m_IconGSAtlas = (UIAtlas)Resources.Load(m_IconGSAtlasName, typeof(UIAtlas));
            }
            return m_IconGSAtlas;
        }
    }
    public float Energy
    {
        set
        {
            m_fEnergy = value;
            if (m_fEnergy < 0.0f)
                m_fEnergy = 0.0f;
            if (m_fEnergy > 1.0f)
                m_fEnergy = 1.0f;
            if (EnergySprite)
                EnergySprite.fillAmount = m_fEnergy * 0.75f + 0.25f;
            // 當能量滿了就亮
            if (m_fEnergy != 1.0f)
            {
                IconGrayScale = true;
                EnableShine = false;
            }
            else
            {
                IconGrayScale = false;
                // Shine starts only on the change to full, because the EnableShine setter restarts
                // its timer and this setter runs on every pad update.
                if (!m_bEnableShine)
                    EnableShine = true;
            }
        }
    }
    // 閃爍
    public bool EnableShine
    {
        get { return m_bEnableShine; }
        set
        {
            m_bEnableShine = value;
            if (m_bEnableShine)
            {
                m_ShineSwapTime = ShiningTimeGap + Time.time;
            }
            else
            {
                // Turning shine off makes the sprite fully transparent and resets to the rising
                // phase, so the next start fades in from 0.
                m_bShining = true;
                if (ShineSprite)
                {
                    Color color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    ShineSprite.color = color;
                }
            }
        }
    }

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        if (m_bEnableShine)
        {
            // With ShiningTimeGap 1, a quarter second into a rising phase gives delta 0.75 and
            // alpha (1 − 0.75) × 0.6 = 0.15. The falling phase runs from 0.6 back to 0, then the
            // phase flips and a new gap starts.
            float fDeltaTime = m_ShineSwapTime - Time.time;
            float fShineValue;
            if (m_bShining)
                fShineValue = 1.0f - (fDeltaTime / ShiningTimeGap);
            else
                fShineValue = (fDeltaTime / ShiningTimeGap);
            fShineValue *= 0.6f;
            Color color = new Color(1.0f, 1.0f, 1.0f, fShineValue);
            if (ShineSprite)
                ShineSprite.color = color;
            if (fDeltaTime < 0.0f)
            {
                m_ShineSwapTime = ShiningTimeGap + Time.time;
                m_bShining = !m_bShining;
            }
        }
    }

    #region UNITY_METHODS
    void OnDestroy()
    {
        m_IconAtlas = null;
        m_IconGSAtlas = null;
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
