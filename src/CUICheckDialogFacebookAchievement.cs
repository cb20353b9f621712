/*
 * A single on-screen Unity IMGUI dialog that shows an achievement picture, a title, body text and
 * up to two buttons, then reports the choice to a callback. The static entry points reach the
 * component through Instance, which creates a host GameObject on first use, and keep texts,
 * callback and timing in static fields. Update runs a real-time state machine (Hide, Delay,
 * FadeIn, Display, FadeOut, back to Hide). It loads assets when Delay ends and releases them when
 * FadeOut ends. OnGUI draws with an alpha taken from the fade timer and starts FadeOut on a button
 * press. Because all state is static, a second Popup call replaces the first one's texts and
 * callback.
 */
using UnityEngine;
using System;

public class CUICheckDialogFacebookAchievement : MonoBehaviour
{

    /// <summary>
    /// GUI.depth draws lower values on top, so this near-minimum depth keeps the dialog above
    /// almost every other OnGUI layer.
    /// </summary>
    static int		m_iGUIDepth = -int.MaxValue + 3;
    enum State
    {
        Hide,		// hide
        Delay,		// 呼叫下Popup至FadeIn間的延遲
        FadeIn,		// 剛推出，準備顯出中
        Display,	// 顯出中
        FadeOut,	// 淡出關閉中
    };
    static State				m_state = State.Hide;
    static bool					m_bUseDynamicFont = false;
    static GUIStyle				m_pDefaultTitleStyle = new GUIStyle();
    static GUIStyle				m_pDefaultTextStyle = new GUIStyle();
    /// <summary>
    /// Popup replaces these with caller styles, or the defaults when null, and Uninitalize restores
    /// the defaults.
    /// </summary>
    static GUIStyle				m_pTitleStyle = m_pDefaultTitleStyle;
    static GUIStyle				m_pTextStyle = m_pDefaultTextStyle;
    /// <summary>
    /// Built lazily in OnGUI the first time a text field is drawn, and cleared again by
    /// Uninitalize.
    /// </summary>
    static GUIStyle				m_pTextFieldStyle = null;
    static GUIStyle				m_pButtonStyle = new GUIStyle();

    static GUISkin m_Skin;
    static Texture m_tBackground = null;
    static Texture m_tMask = null;
    static Texture m_tIconMark = null;
    static Texture m_tTextField = null;
    static Texture m_tAchievement = null;

    static Rect m_vBackgroundPos;
    static Vector2 m_vOKBtnPos;
    static Vector2 m_vCancelBtnPos;
    static Rect	m_vAchievmentPos;
    static Rect m_vIconMark;

    static Rect	m_vTitlePos;
    static Rect	m_vContentPos;
    static Rect m_vTextFieldPos;
    static Rect m_vOKTextPos;
    static Rect m_vCancelTextPos;

    static string m_sTitle = string.Empty;
    static string m_sContent = string.Empty;
    static string m_sOK = string.Empty;
    static string m_sCancel = string.Empty;
    static string m_sTextField = string.Empty;
    static bool m_bTextField = false;

    /// <summary>
    /// All rectangles use a 1024×768 reference space and are drawn through CUICommon.GUIMatrix.
    /// </summary>
    static Rect m_rMaskRect = new Rect(0, 0, 1024, 768);
    static Rect m_rLayoutRect = new Rect(0, 0, 1024, 768);
    static Vector2	m_vLayoutAreaPadding = new Vector2(123, 160);
    static Vector2 m_vLayoutAreaOffset = new Vector2(0, 0);

    static string m_sBackground = "Common/K2_14_02_p1";
    static string m_sIconMark = "Common/K2_14_02_p2";

    static float	m_fDefaultDelayTerm = 0.0f;
    static float	m_fDelayTerm = m_fDefaultDelayTerm;	// 呼叫Popup至輸入放大(Fade In)動作前的時間

    /// <summary>
    /// m_fActiveTime ends Delay. Buttons ignore clicks until m_fExpiredActiveTime, one
    /// m_fExpiredActiveTerm later. With zero delay the first accepted click is 1.0 s after Popup,
    /// not 0.5 s when the fade finishes.
    /// </summary>
    static float	m_fActiveTime = 0;		// 可進入Display的時間
    static float	m_fExpiredActiveTerm = 1.0f;// 顯出狀態立即有效的時間久
    static float	m_fExpiredActiveTime = 0;
    static float	m_fFadeTerm = 0.5f;			// 顯示和關閉時fade的間隔秒數
    /// <summary>
    /// Counts up from 0 to m_fFadeTerm and is clamped there; a value equal to the term means no
    /// fade is running.
    /// </summary>
    static float	m_fFadeTimer = m_fFadeTerm;	// 時間超過m_fFadeTime即停止運作 m_fFadeTimer-m_fFadeTerm為實際fade時間
    static float	m_fLastRealTime = 0f;		// 記錄上一次動畫時間
    static Color	m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    static System.Action<bool> m_fnOnInactivated = null;
    static bool m_bResult = false;

    static CUICheckDialogFacebookAchievement m_Instance = null;
    static public CUICheckDialogFacebookAchievement Instance
    {
        get
        {
            // AddComponent runs Awake at once, and Awake also assigns m_Instance and
            // m_ObjAttached, so a component already placed in a scene is reused as well.
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("CheckDialogObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUICheckDialogFacebookAchievement>();
            }
            return m_Instance;
        }
    }
    static GameObject m_ObjAttached;

    // ------------------------------------------------------------------------
    void Awake()
    {
        // Sets up the fallback styles: gold, centred title text and white, word-wrapped 30-point
        // body text.
        m_Instance = this;
        m_ObjAttached = gameObject;
        m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
        m_pDefaultTitleStyle.normal.textColor = new Color(255 / 255.0f, 205 / 255.0f, 0 / 255.0f, 255 / 255.0f);
        m_pDefaultTitleStyle.stretchWidth = false;
        m_pDefaultTitleStyle.stretchHeight = true;

        m_pDefaultTextStyle.alignment = TextAnchor.UpperLeft;
        m_pDefaultTextStyle.normal.textColor = Color.white;
        m_pDefaultTextStyle.stretchWidth = false;
        m_pDefaultTextStyle.stretchHeight = true;
        m_pDefaultTextStyle.wordWrap = true;
        m_pDefaultTextStyle.fontSize = 30;
    }

    // ------------------------------------------------------------------------
    void Initalize()
    {
        // Runs when Delay ends. Assets still held are kept, so the layout block below is
        // recomputed only when the background is loaded anew.
        if (m_Skin == null)
        {
            m_Skin = (GUISkin)Resources.Load("Common/DialogSkin", typeof(GUISkin));
        }

        if (m_tBackground == null)
        {
            m_tBackground = Resources.Load(m_sBackground) as Texture;
            if (m_tBackground)
            {
                // Centres the background with integer division. For example, an 800×600 texture
                // gives position (112,84) and layout rect (235,244) with size 554×280 under the
                // 123/160 padding.
                m_vBackgroundPos.x = (1024 - m_tBackground.width) / 2;
                m_vBackgroundPos.y = (768 - m_tBackground.height) / 2;
                m_vBackgroundPos.width = m_tBackground.width;
                m_vBackgroundPos.height = m_tBackground.height;

                m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                m_rLayoutRect.width = m_tBackground.width - 2 * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = m_tBackground.height - 2 * m_vLayoutAreaPadding.y;

                m_vAchievmentPos.x = m_vBackgroundPos.x + 439;
                m_vAchievmentPos.y = m_rLayoutRect.y + 108;
                m_vAchievmentPos.width = 145;
                m_vAchievmentPos.height = 145;

                // The title box is 1024 wide from the background's left edge, and the default
                // MiddleCenter alignment centres text in it.
                m_vTitlePos.x = m_vBackgroundPos.x;
                m_vTitlePos.y = m_rLayoutRect.y + 30;
                m_vTitlePos.width = 1024;
                m_vTitlePos.height = 30;

                m_vContentPos.x = m_rLayoutRect.x + 160;
                m_vContentPos.y = m_rLayoutRect.y + 290;
                m_vContentPos.width = 450;
                m_vContentPos.height = 300;
            }
        }

        if (m_tMask == null)
        {
            m_tMask = (Texture)Resources.Load("Common/alpha_50", typeof(Texture));
        }

        // Button positions are recomputed on every call. If the background failed to load, they
        // use the initial layout rect at (0,0).
        m_vOKBtnPos.x = m_rLayoutRect.x + 170;
        m_vOKBtnPos.y = m_rLayoutRect.y + 350;

        m_vOKTextPos.x = m_vOKBtnPos.x;
        m_vOKTextPos.y = m_vOKBtnPos.y;
        m_vOKTextPos.width = 165;
        m_vOKTextPos.height = 37;

        m_vCancelBtnPos.x = m_rLayoutRect.x + 440;
        m_vCancelBtnPos.y = m_rLayoutRect.y + 350;

        m_vCancelTextPos.x = m_vCancelBtnPos.x;
        m_vCancelTextPos.y = m_vCancelBtnPos.y;
        m_vCancelTextPos.width = 165;
        m_vCancelTextPos.height = 37;

        // Reloaded on every call. If it fails, m_vIconMark keeps its previous rectangle.
        m_tIconMark = Resources.Load(m_sIconMark) as Texture;
        if (m_tIconMark)
        {
            m_vIconMark.x = m_vBackgroundPos.x + 411;
            m_vIconMark.y = m_rLayoutRect.y + 80;
            m_vIconMark.width = m_tIconMark.width;
            m_vIconMark.height = m_tIconMark.height;
        }
        if (m_pTitleStyle != null)
        {
            m_pTitleStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle, MutiLanguage.GetCurLanguage());
        }
        if (m_pTextStyle != null)
        {
            m_pTextStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTextStyle, MutiLanguage.GetCurLanguage());
        }

        m_pButtonStyle = new GUIStyle(m_Skin.GetStyle("CommonBtn"));
        if (m_pButtonStyle != null)
        {
            m_pButtonStyle.font = CUICommon.GetFont("1_TW");
            CUICommon.ReplaceGUIStyleFont(ref m_pButtonStyle, MutiLanguage.GetCurLanguage());
        }

        // Uninitalize clears m_tTextField, so this position is set again for every popup.
        if (m_tTextField == null)
        {
            m_tTextField = (Texture)Resources.Load("Common/K2_14_01_p2", typeof(Texture));
            m_vTextFieldPos.x = m_rLayoutRect.x + 250;
            m_vTextFieldPos.y = m_rLayoutRect.y + 105;
            m_vTextFieldPos.width = 300;
            m_vTextFieldPos.height = 35;
        }

        // Restarts the frame clock, so the first fade step does not include the time spent loading
        // assets.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    // ------------------------------------------------------------------------
    void Uninitalize()
    {
        // Clears the font on whichever title and text styles are current, including
        // caller-supplied ones, before switching back to the defaults. UnloadUnusedAssets then
        // frees the released textures.
        m_tAchievement = null;
        m_tBackground = null;
        m_pTitleStyle.font = null;
        m_pTextStyle.font = null;
        m_pTextFieldStyle = null;
        m_pButtonStyle.font = null;
        m_Skin = null;
        m_tMask = null;
        m_tTextField = null;
        m_pTitleStyle = m_pDefaultTitleStyle;
        m_pTextStyle = m_pDefaultTextStyle;

        Resources.UnloadUnusedAssets();
    }
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    void Start()
    {
        m_fLastRealTime = Time.realtimeSinceStartup;
    }
    // ------------------------------------------------------------------------
    void Update()
    {
        // State checks run before the timer advances, so Display or Hide is entered one frame
        // after the fade timer reaches its term.
        switch (m_state)
        {
            case State.Hide:
                break;
            case State.Delay:
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_state = State.FadeIn;
                    m_fFadeTimer = 0.0f;
                    Initalize();
                }
                break;
            case State.FadeIn:
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_state = State.Display;
                }
                break;
            case State.Display:
                break;
            case State.FadeOut:
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_state = State.Hide;
                    // Assets are released and the state is Hide before the callback runs, so a
                    // callback that calls Popup again starts from a reset dialog.
                    Uninitalize();
                    if (m_fnOnInactivated != null)
                    {
                        m_fnOnInactivated(m_bResult);
                    }
                }
                break;
        }

        // Uses realtimeSinceStartup, so fades still run when Time.timeScale is 0. For example,
        // with a 0.5 s term and a 0.2 s frame the timer becomes 0.2, giving alpha 0.4 in FadeIn
        // and 0.6 in FadeOut.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm) m_fFadeTimer = m_fFadeTerm;
            m_FadeColor.a = _FadeFactor();
        }

        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    void OnGUI()
    {
        // Nothing is drawn while hidden or waiting out the delay, so Initalize has always run
        // before any drawing.
        if (m_state == State.Hide || m_state == State.Delay)
            return;

        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

        GUI.depth = m_iGUIDepth;
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.color = m_FadeColor;
        // Dims the whole reference area behind the dialog when the shared CUICommon flag is set.
        if (CUICommon.m_bMark)
            GUI.DrawTexture(m_rMaskRect, m_tMask);
        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);
        GUI.DrawTexture(m_vAchievmentPos, m_tAchievement);
        GUI.DrawTexture(m_vIconMark, m_tIconMark);
        CUICommon.DrawLabel(m_vTitlePos, m_sTitle, m_pTitleStyle);
        if (m_bUseDynamicFont)
        {
            CUICommon.DrawLabelWithDynamicFont(m_vContentPos, m_sContent, m_pTextStyle);
        }
        else
        {
            CUICommon.DrawLabel(m_vContentPos, m_sContent, m_pTextStyle);
        }

        if (m_bTextField)
        {
            if (m_pTextFieldStyle == null)
            {
                m_pTextFieldStyle = GUI.skin.label;
                m_pTextFieldStyle.font = CUICommon.GetFont("0_TW_1");
                m_pTextFieldStyle.normal.background = (Texture2D)m_tTextField;
                m_pTextFieldStyle.contentOffset = new Vector2(5, 0);
            }

            // TextField takes the input, limited to 16 characters, and the label then draws the
            // same text over it with the field background texture.
            m_sTextField = GUI.TextField(m_vTextFieldPos, m_sTextField, 16);
            GUI.Label(m_vTextFieldPos, m_sTextField, m_pTextFieldStyle);
        }

        if (m_sOK != null && m_sOK != "")
        {
            // A press counts only in Display and after the activation time. OK reports true and
            // Cancel reports false. An empty or null caption hides the button.
            if (GUI.Button(m_vOKTextPos, m_sOK, m_pButtonStyle) && Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
            {
                m_state = State.FadeOut;
                m_fFadeTimer = 0.0f;
                m_bResult = true;
                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }

        if (m_sCancel != null && m_sCancel != "")
        {
            if (GUI.Button(m_vCancelTextPos, m_sCancel, m_pButtonStyle) && Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
            {
                m_state = State.FadeOut;
                m_fFadeTimer = 0.0f;
                m_bResult = false;
                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }

        // An invisible button over the whole reference area catches clicks that miss the dialog's
        // own buttons.
        GUI.Button(m_rMaskRect, "", GUIStyle.none);
    }

    // ------------------------------------------------------------------------
    float _FadeFactor()
    {
        // Returns full opacity outside fades, and also when the term is zero, which avoids
        // dividing by zero.
        if ((m_state != State.FadeIn && m_state != State.FadeOut) || m_fFadeTerm == 0.0f)
            return 1.0f;
        float fDurate = m_fFadeTimer / m_fFadeTerm;
        // The ratio of elapsed to total fade time rises from 0 to 1 in FadeIn and falls from 1 to
        // 0 in FadeOut.
        return m_state == State.FadeIn ? fDurate : (1.0f - fDurate);
    }
    // ------------------------------------------------------------------------
    void _Close()//關閉對話盒
    {
        // Closing this way reports true to the callback, the same as pressing OK; a hidden dialog
        // stays hidden.
        if (State.Hide == m_state)
        {
            return;
        }
        m_state = State.FadeOut;
        m_fFadeTimer = 0.0f;
        m_bResult = true;
    }
    // ------------------------------------------------------------------------
    void _UseDynamicFont(bool use)
    {
        m_bUseDynamicFont = use;
    }

    // ------------------------------------------------------------------------
    bool _Popup(string achievement_pic, string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, bool text_field, System.Action<bool> fnCallback)
    {
        // The achievement texture is loaded here, not in Initalize, and Uninitalize drops it at
        // the end of each showing.
        Debug.Log("Achi Pic Name:" + achievement_pic);
        m_tAchievement = Resources.Load(achievement_pic) as Texture;
        m_sTitle = title;
        m_sContent = text;
        m_sOK = ok_btn_text;
        m_sCancel = cancel_btn_text;
        m_sTextField = "";
        m_fnOnInactivated = fnCallback;
        m_pTitleStyle = titleStyle == null ? m_pDefaultTitleStyle : titleStyle;
        m_pTextStyle = textStyle == null ? m_pDefaultTextStyle : textStyle;
        m_bTextField = text_field;

        // For example, with zero delay at time 10.0, FadeIn starts after 10.0 and buttons accept
        // clicks after 11.0.
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;

        m_state = State.Delay;	// 進入待顯出狀態
        m_bResult = false;
        // This reset means UseDynamicFont takes effect only when called after Popup.
        m_bUseDynamicFont = false;
        return true;
    }

    /// <summary>
    /// True only while something is drawn: FadeIn, Display or FadeOut.
    /// </summary>
    bool _IsVisible()
    {
        if (m_state == State.Hide || m_state == State.Delay) return false;
        return true;
    }
    /// <summary>
    /// Unlike _IsVisible, this also counts the Delay wait as open.
    /// </summary>
    bool _IsPoping()
    {
        if (m_state == State.Hide) return false;
        return true;
    }

    string _GetTextFieldString()
    {
        return m_sTextField;
    }

    string _GetTitleText()
    {
        return m_sTitle;
    }

    /// <summary>
    /// Uses the default title and text styles and never shows the text field.
    /// </summary>
    public static bool Popup(string achievement_pic, string title, string text, string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback)
    {
        return Instance._Popup(achievement_pic, title, text, null, null, ok_btn_text, cancel_btn_text, false, fnCallback);
    }
    /// <summary>
    /// Like every static wrapper below, this goes through Instance, so even a query creates the
    /// host object if it does not exist yet.
    /// </summary>
    public static void Close()
    {
        Instance._Close();
    }
    public static void UseDynamicFont(bool use)
    {
        Instance._UseDynamicFont(use);
    }
    public static bool IsVisible()
    {
        return Instance._IsVisible();
    }
    public static bool IsPoping()
    {
        return Instance._IsPoping();
    }
    public static string GetTextFeildString()
    {
        return Instance._GetTextFieldString();
    }
    public static string GetTitleText()
    {
        return Instance._GetTitleText();
    }
}
