/*
 * Shows a single modal confirmation dialog drawn with Unity's immediate-mode GUI and reports the
 * chosen button to a callback. All state is static and is reached through a lazily created
 * component, so only one dialog exists at a time, and a new Popup overwrites the one showing.
 * Popup fills the text, styles and callback and enters Delay. Update then moves it through FadeIn,
 * Display and FadeOut to Hide, loading textures and fonts in Initalize on entry and releasing them
 * in Uninitalize on exit. OnGUI draws every state but Hide and Delay, and turns OK or Cancel
 * clicks into FadeOut.
 */
using UnityEngine;
using System.Collections.Generic;//KeyValuePair

public class CUICheckDialogSmall : MonoBehaviour
{
    enum State
    {
        Hide, Delay, FadeIn, Display, FadeOut
    }
    /// <summary>
    /// Unity draws lower GUI.depth values on top, so a value this close to int.MinValue puts the
    /// dialog in front of almost every other OnGUI component.
    /// </summary>
    private static int               m_iGUIDepth = int.MinValue + 4;

    private static State             m_state = State.Hide;
    private static bool              m_bUseDynamicFont = false;

    private static Rect              m_vBackgroundPos;
    private static Vector2           m_vOKBtnPos;
    private static Vector2           m_vCancelBtnPos;
    private static Rect              m_vTitlePos;
    private static Rect              m_vContentPos;
    private static Rect              m_vTextFieldPos;
    private static Rect              m_vOKTextPos;
    private static Rect              m_vCancelTextPos;

    private static GUIStyle          m_pDefaultTitleStyle = new GUIStyle();
    private static GUIStyle          m_pDefaultTextStyle = new GUIStyle();
    /// <summary>
    /// These point at the defaults until _Popup installs caller styles, and Uninitalize points them
    /// back.
    /// </summary>
    private static GUIStyle          m_pTitleStyle = m_pDefaultTitleStyle;
    private static GUIStyle          m_pTextStyle = m_pDefaultTextStyle;
    private static GUIStyle          m_pTextFieldStyle = null;

    private static GUIStyle          m_pButtonStyle = new GUIStyle();
    private static Texture           m_tBackground = null;
    private static Texture           m_tMask = null;
    private static Texture           m_tButton = null;
    private static Texture           m_tTextField = null;
    private static string            m_sTitle = string.Empty;
    private static string            m_sContent = string.Empty;
    private static string            m_sOK = string.Empty;
    private static string            m_sCancel = string.Empty;
    private static string            m_sTextField = string.Empty;
    private static bool              m_bTextField = false;

    /// <summary>
    /// Both rects are in the 1024x768 virtual space that CUICommon.GUIMatrix scales to the screen.
    /// The layout rect is recomputed from the background texture in Initalize.
    /// </summary>
    private static Rect              m_rMaskRect = new Rect(0, 0, 1024, 768);
    private static Rect              m_rLayoutRect = new Rect(0, 0, 1024, 768);
    /// <summary>
    /// Inset of the content area from each edge of the background. It is applied to both sides, so
    /// the layout is 246 px narrower and 320 px shorter than the texture.
    /// </summary>
    private static Vector2           m_vLayoutAreaPadding = new Vector2(123, 160);
    private static Vector2           m_vLayoutAreaOffset = new Vector2(0, 0);
    private static CUICheckDialogSmall m_Instance = null;
    /// <summary>
    /// Creates a host GameObject and the component on first use. AddComponent runs Awake at once,
    /// and Awake assigns m_Instance and m_ObjAttached as well.
    /// </summary>
    public static CUICheckDialogSmall Instance
    {
        get
        {
            if (null == m_Instance)
            {
                if (null == m_ObjAttached)
                {
                    m_ObjAttached = new GameObject("CheckDialogSmallObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUICheckDialogSmall>();
            }
            return m_Instance;
        }
    }
    private static GameObject m_ObjAttached = null;
    /// <summary>
    /// Also runs for a component placed in a scene by hand, which then becomes the shared instance.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        m_ObjAttached = gameObject;

        m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
        m_pDefaultTitleStyle.normal.textColor = new Color(1f, 0.8039216f, 0f, 1f);
        m_pDefaultTitleStyle.stretchWidth = false;
        m_pDefaultTitleStyle.stretchHeight = true;

        m_pDefaultTextStyle.alignment = TextAnchor.UpperCenter;
        m_pDefaultTextStyle.normal.textColor = Color.white;
        m_pDefaultTextStyle.stretchWidth = false;
        m_pDefaultTextStyle.stretchHeight = true;
        m_pDefaultTextStyle.wordWrap = true;
        m_pDefaultTextStyle.fontSize = 30;

        m_pButtonStyle.alignment = TextAnchor.MiddleCenter;
        m_pButtonStyle.normal.background = CUICommon.transparentTexture;
        m_pButtonStyle.normal.textColor = Color.white;
        m_pButtonStyle.hover.background = CUICommon.transparentTexture;
        m_pButtonStyle.hover.textColor = Color.red;
        m_pButtonStyle.stretchWidth = false;
        m_pButtonStyle.stretchHeight = true;
    }

    private static string    m_sBackground = "Common/k14_p2_1";
    private static string    m_sButton = "Common/k14_p5";
    private static float     m_fDefaultDelayTerm = 0.0f;
    /// <summary>
    /// With a zero delay, Delay lasts only until the next Update.
    /// </summary>
    private static float     m_fDelayTerm = m_fDefaultDelayTerm;
    private static float     m_fActiveTime = 0;
    /// <summary>
    /// Clicks are ignored for this long after the delay ends: 0.3 s of fade-in plus 0.2 s of
    /// Display.
    /// </summary>
    private static float     m_fExpiredActiveTerm = 0.5f;
    private static float     m_fExpiredActiveTime = 0;
    private static float     m_fFadeTerm = 0.3f;
    /// <summary>
    /// Starting at the full term keeps the fade block in Update idle until a state change resets
    /// the timer to 0.
    /// </summary>
    private static float     m_fFadeTimer = m_fFadeTerm;
    private static float     m_fLastRealTime = 0;
    private static Color     m_FadeColor = new Color(1f, 1f, 1f, 1f);
    private static System.Action<bool> m_fnOnInactivated = null;

    private static bool      m_bResult = false;

    /// <summary>
    /// Called from Update when Delay ends. The background and its derived rects are computed only
    /// the first time it loads; after Uninitalize clears it, they are computed again.
    /// </summary>
    private void Initalize()
    {
        if (null == m_tBackground)
        {
            m_tBackground = Resources.Load(m_sBackground) as Texture;
            if (m_tBackground)
            {
                // Centres the texture with integer division. A background 800x500 gives x = 112
                // and y = 134. The layout is then x = 235, y = 294, width 554 and height 180.
                m_vBackgroundPos.x = (1024 - m_tBackground.width) / 2;
                m_vBackgroundPos.y = (768 - m_tBackground.height) / 2;
                m_vBackgroundPos.width = m_tBackground.width;
                m_vBackgroundPos.height = m_tBackground.height;

                m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                m_rLayoutRect.width = m_tBackground.width - 2 * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = m_tBackground.height - 2 * m_vLayoutAreaPadding.y;

                m_vTitlePos.x = m_vBackgroundPos.x;
                m_vTitlePos.y = m_rLayoutRect.y + 50;
                m_vTitlePos.width = 1024;
                m_vTitlePos.height = 30;

                m_vContentPos.x = m_rLayoutRect.x + 120;
                m_vContentPos.y = m_rLayoutRect.y + 120;
                m_vContentPos.width = 512;
                m_vContentPos.height = 300;
            }
        }
        if (null == m_tMask)
        {
            m_tMask = (Texture)Resources.Load("Common/alpha_50", typeof(Texture));
        }

        // Unlike the background, the button texture is loaded and its rects recomputed on every
        // call. OK sits 150 px and Cancel 450 px right of the layout origin, both 300 px down.
        m_tButton = Resources.Load(m_sButton) as Texture;
        if (m_tButton)
        {
            m_vOKBtnPos.x = m_rLayoutRect.x + 150;
            m_vOKBtnPos.y = m_rLayoutRect.y + 300;
            m_vOKTextPos.x = m_vOKBtnPos.x;
            m_vOKTextPos.y = m_vOKBtnPos.y;
            m_vOKTextPos.width = m_tButton.width;
            m_vOKTextPos.height = m_tButton.height;

            m_vCancelBtnPos.x = m_rLayoutRect.x + 450;
            m_vCancelBtnPos.y = m_rLayoutRect.y + 300;
            m_vCancelTextPos.x = m_vCancelBtnPos.x;
            m_vCancelTextPos.y = m_vCancelBtnPos.y;
            m_vCancelTextPos.width = m_tButton.width;
            m_vCancelTextPos.height = m_tButton.height;
        }

        if (null != m_pTitleStyle)
        {
            // Fonts are reassigned on each popup because Uninitalize sets them to null. When a
            // caller passed its own style, that style object itself gets the font and later loses
            // it.
            m_pTitleStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle, MutiLanguage.GetCurLanguage());
        }
        if (null != m_pTextStyle)
        {
            m_pTextStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTextStyle, MutiLanguage.GetCurLanguage());
        }
        if (null != m_pButtonStyle)
        {
            m_pButtonStyle.font = CUICommon.GetFont("1_TW");
            CUICommon.ReplaceGUIStyleFont(ref m_pButtonStyle, MutiLanguage.GetCurLanguage());
        }
        // Uninitalize never clears the text field texture, so this position is set only once.
        if (null == m_tTextField)
        {
            m_tTextField = (Texture)Resources.Load("Common/text_field", typeof(Texture));

            m_vTextFieldPos.x = m_rLayoutRect.x + 250;
            m_vTextFieldPos.y = m_rLayoutRect.y + 105;
            m_vTextFieldPos.width = 300;
            m_vTextFieldPos.height = 35;
        }
        // Restarts the real-time clock so the first fade step does not include the delay or
        // loading time.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Drops the texture and font references and restores the default styles.
    /// Resources.UnloadUnusedAssets can then free whatever nothing else references.
    /// </summary>
    private void Uninitalize()
    {
        m_tBackground = null;
        m_tButton = null;
        m_pTitleStyle.font = null;
        m_pTextStyle.font = null;
        m_pTextFieldStyle = null;
        m_pButtonStyle.font = null;
        m_tMask = null;

        m_pTitleStyle = m_pDefaultTitleStyle;
        m_pTextStyle = m_pDefaultTextStyle;

        Resources.UnloadUnusedAssets();
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Without this, the first Update would add all time since startup to the fade timer.
    /// </summary>
    void Start()
    {  
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// The state switch runs before the timer advances. So the frame that first reaches the full
    /// term sets alpha to 1 or 0, and the state changes on the following frame.
    /// </summary>
    void Update()
    {
        switch (m_state)
        {
            case State.Hide:
                break;
            case State.Delay:
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_state = State.FadeIn;
                    m_fFadeTimer = 0;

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

                    // The state is already Hide when the callback runs. A Popup called from inside
                    // the callback therefore starts a new dialog that nothing here overwrites.
                    Uninitalize();

                    if (null != m_fnOnInactivated)
                    {
                        m_fnOnInactivated(m_bResult);
                    }
                }
                break;
            default:
                break;
        }

        if (m_fFadeTimer < m_fFadeTerm)
        {
            // Uses real time instead of Time.deltaTime, so fades still progress when
            // Time.timeScale is zero. The timer is clamped so the fade factor never passes 1.
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }
            m_FadeColor.a = _FadeFactor();
        }

        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Nothing is drawn during Delay, so a dialog whose delay has not ended is invisible and cannot
    /// be clicked.
    /// </summary>
    void OnGUI()
    {
        if ((State.Hide == m_state) || (State.Delay == m_state))
        {
            return;
        }

        GUI.depth = m_iGUIDepth;
        GUI.matrix = CUICommon.GUIMatrix;
        // The fade alpha tints everything drawn below, mask and buttons included.
        GUI.color = m_FadeColor;

        if (CUICommon.m_bMark)
        {
            GUI.DrawTexture(m_rMaskRect, m_tMask);
        }

        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);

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
            // Built once on first use, from GUI.skin.label, with the text field texture as its
            // background. Uninitalize sets it back to null.
            if (null == m_pTextFieldStyle)
            {
                m_pTextFieldStyle = GUI.skin.label;
                m_pTextFieldStyle.font = CUICommon.GetFont("0_TW_1");
                m_pTextFieldStyle.normal.background = (Texture2D)m_tTextField;
                m_pTextFieldStyle.contentOffset = new Vector2(5, 0);
            }
            // The TextField takes input, limited to 16 characters. The label drawn over the same
            // rect then shows that text with the custom style.
            m_sTextField = GUI.TextField(m_vTextFieldPos, m_sTextField, 16);
            GUI.Label(m_vTextFieldPos, m_sTextField, m_pTextFieldStyle);
        }

        // An empty or null caption hides that button, so passing an empty cancel text gives a
        // single-button dialog.
        if ((null != m_sOK) && (m_sOK != string.Empty))
        {
            CUICommon.DrawTexture(m_tButton, m_vOKBtnPos);
            // GUI.Button is evaluated first, so the click is consumed even when the delay or state
            // check rejects it.
            if (GUI.Button(m_vOKTextPos, m_sOK, m_pButtonStyle)
                && (Time.realtimeSinceStartup > m_fExpiredActiveTime) && (State.Display == m_state))
            {
                m_state = State.FadeOut;
                m_fFadeTimer = 0;
                m_bResult = true;

                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }
        if ((null != m_sCancel) && (m_sCancel != string.Empty))
        {
            CUICommon.DrawTexture(m_tButton, m_vCancelBtnPos);
            if (GUI.Button(m_vCancelTextPos, m_sCancel, m_pButtonStyle)
                && (Time.realtimeSinceStartup > m_fExpiredActiveTime) && (State.Display == m_state))
            {
                m_state = State.FadeOut;
                m_fFadeTimer = 0;
                m_bResult = false;

                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }

        // An invisible button over the whole 1024x768 area. It takes clicks the dialog buttons did
        // not, so they do not reach GUI drawn behind the dialog.
        GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
    }

    /// <summary>
    /// Turns fade progress into alpha, rising in FadeIn and falling in FadeOut. With the 0.3 s
    /// term, 0.15 s into FadeOut gives 1 - 0.5 = 0.5. In other states, or with a zero term, it
    /// returns 1.
    /// </summary>
    private float _FadeFactor()
    {
        if (((State.FadeIn == m_state) || (State.FadeOut == m_state)) && (0 != m_fFadeTerm))
        {
            float factor = m_fFadeTimer / m_fFadeTerm;

            return ((State.FadeIn == m_state) ? (factor) : (1 - factor));
        }
        return 1;
    }

    /// <summary>
    /// Closes as if OK were pressed: the callback receives true. Unlike the buttons, this works in
    /// any state but Hide and ignores the click delay.
    /// </summary>
    private void _Close()
    {
        if (State.Hide == m_state)
        {
            return;
        }
        m_state = State.FadeOut;
        m_fFadeTimer = 0;
        m_bResult = true;
    }

    private void _UseDynamicFont(bool use)
    {
        m_bUseDynamicFont = use;
    }

    /// <summary>
    /// Always returns true. Calling it while a dialog is open replaces the text and callback and
    /// restarts from Delay, so the earlier callback is not invoked for that dialog.
    /// </summary>
    private bool _Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, bool text_field, System.Action<bool> fnCallback)
    {
        m_sTitle = title;
        m_sContent = text;
        m_sOK = ok_btn_text;
        m_sCancel = cancel_btn_text;
        m_sTextField = string.Empty;
        m_fnOnInactivated = fnCallback;

        // A null style falls back to the shared default, which Initalize also gives its font.
        m_pTitleStyle = (null == titleStyle) ? m_pDefaultTitleStyle : titleStyle;
        m_pTextStyle = (null == textStyle) ? m_pDefaultTextStyle : textStyle;

        m_bTextField = text_field;

        // With the default zero delay, m_fExpiredActiveTime comes out as now + 0.5 s.
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_state = State.Delay;

        m_bResult = false;

        // The dynamic-font choice lasts for one popup only, so UseDynamicFont has to be called
        // after Popup.
        m_bUseDynamicFont = false;

        return true;
    }

    /// <summary>
    /// False during Delay as well as Hide, matching what OnGUI draws.
    /// </summary>
    private bool _IsVisible()
    {
        if ((State.Hide == m_state) || (State.Delay == m_state))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True from Popup until the fade-out completes, including the Delay state and the fade frames.
    /// </summary>
    private bool _IsPoping()
    {
        if (State.Hide == m_state)
        {
            return false;
        }

        return true;
    }

    private string _GetTextFieldString()
    {
        return m_sTextField;
    }

    public static bool Popup(string title, string text, string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback)
    {
        return Instance._Popup(title, text, null, null, ok_btn_text, cancel_btn_text, false, fnCallback);
    }

    public static bool Popup(string title, string text, GUIStyle titleStyle, GUIStyle textStyle, string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback)
    {
        return Instance._Popup(title, text, titleStyle, textStyle, ok_btn_text, cancel_btn_text, false, fnCallback);
    }

    /// <summary>
    /// Builds a copy of the default text style with only the alignment changed. Because it is a
    /// copy, the shared default stays untouched.
    /// </summary>
    public static bool Popup(string title, string text, TextAnchor textAnchor, string ok_btn_text, string cancel_btn_text, System.Action<bool> fnCallback)
    {
        CUICheckDialogSmall.Instance._Popup(title, text, null, new GUIStyle(m_pDefaultTextStyle) { alignment = textAnchor }, ok_btn_text, cancel_btn_text, false, fnCallback);

        return true;
    }

    /// <summary>
    /// Forwards to CUICheckDialog, so requests that need a text field are not shown by this
    /// component.
    /// </summary>
    public static bool Popup(string title, string text, string ok_btn_text, string cancel_btn_text, bool text_field, System.Action<bool> fnCallback)
    {
        return CUICheckDialog.Popup(title, text, ok_btn_text, cancel_btn_text, text_field, fnCallback);
    }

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

    /// <summary>
    /// Returns the text typed into the field. Each Popup resets it to empty.
    /// </summary>
    public static string GetTextFeildString()
    {
        return Instance._GetTextFieldString();
    }
}
