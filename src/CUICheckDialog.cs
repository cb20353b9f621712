/*
 * Shows one modal dialog drawn with Unity's immediate-mode GUI. The dialog has a title, wrapped
 * body text, an optional item icon with a cost, an optional one-line text field, and up to two
 * buttons whose choice is passed to a callback. All state is static and is driven by one lazily
 * created component. The static Popup overloads fill in the content through _Popup and enter
 * Delay. Update then moves through Delay, FadeIn, Display and FadeOut on real time, loading assets
 * and computing the layout when Delay ends and releasing them just before the callback runs, while
 * OnGUI draws the dialog each frame it is visible.
 */
using UnityEngine;
using System;

///---------------------------------------------------------------------------------------
///  class <CUICheckDialog>
///---------------------------------------------------------------------------------------
public class CUICheckDialog : MonoBehaviour {

	// Traits
	static public CUICheckDialog Instance 
	{ 
		// Creates the host object and component on first use, or after Unity has destroyed them,
		// since a destroyed object compares equal to null. AddComponent runs Awake right away, and
		// Awake stores the same instance and object.
		get 
		{ 
			if (m_Instance == null) {
				if(m_ObjAttached == null)
				{
					m_ObjAttached = new GameObject("CheckDialogObj");
				}
				m_Instance = m_ObjAttached.AddComponent<CUICheckDialog>();
			}
			
			return m_Instance;
		} 
	}
	
	static public int DialogID
	{
		set{ m_iDialogID = value; }
		get{ return m_iDialogID; }
    }

    /// <summary>
    /// Dialog phases, advanced in Update. Delay waits for m_fActiveTime, FadeIn and FadeOut each
    /// last m_fFadeTerm seconds, and Display waits for a button or Close. Hide is entered just
    /// before the callback runs.
    /// </summary>
    private enum State
    {
        Hide,
        Delay,
        FadeIn,
        Display,
        FadeOut,
    }

    static CUICheckDialog m_Instance;
    static GameObject m_ObjAttached;

    /// <summary>
    /// Set only through LockButton and never cleared by Popup. While true, the OK and Cancel
    /// buttons still draw but their clicks are ignored; Close still works.
    /// </summary>
    static bool m_bLockButton = false;

	static GUISkin m_Skin;

    static int m_iDialogID = 0;
    /// <summary>
    /// Unity draws lower GUI.depth values on top, so this near-minimum value keeps the dialog above
    /// OnGUI layers with higher depths.
    /// </summary>
    static int m_iGUIDepth = int.MinValue + 4;
    static State m_state = State.Hide;
    static bool m_bUseDynamicFont = false;
    /// <summary>
    /// 0 stacks OK above Cancel in one column, and any other value puts them side by side on one
    /// row. It is read only in Initalize and reset to 0 by every Popup.
    /// </summary>
    static int m_iButtonPosType = 0;

    static Rect m_vBackgroundPos;
    static Vector2 m_vOKBtnPos;
    static Vector2 m_vCancelBtnPos;
    static Rect m_vTitlePos;
    static Rect m_vContentPos;
    static Rect m_vTextFieldPos;
    static Rect m_vOKTextPos;
    static Rect m_vCancelTextPos;
    static Rect m_vItemPos;

    /// <summary>
    /// Shared default styles, configured in Awake and used whenever a caller passes a null style.
    /// The active title and text styles point at them until a caller supplies its own.
    /// </summary>
    static GUIStyle m_pDefaultTitleStyle = new GUIStyle();
    static GUIStyle m_pDefaultTextStyle = new GUIStyle();
    static GUIStyle m_pTitleStyle = m_pDefaultTitleStyle;
	static GUIStyle m_pTextStyle = m_pDefaultTextStyle;
    static GUIStyle m_pTextFieldStyle = null;
	static GUIStyle m_pButtonStyle = new GUIStyle();

    static Texture m_tBackground = null;
    static Texture m_tMask = null;
    static Texture m_tTextField = null;

    static string m_sTitle = string.Empty;
	static string m_sContent = string.Empty;
	static string m_sOK = string.Empty;
	static string m_sCancel = string.Empty;
    static string m_sTextField = string.Empty;

    static bool m_bTextField = false;

    /// <summary>
    /// Coordinates here assume a 1024 by 768 GUI space, matching the centring math in Initalize.
    /// The mask rect keeps this size, while Initalize recomputes the layout rect inside the
    /// background.
    /// </summary>
    static Rect m_rMaskRect = new Rect(0f, 0f, 1024, 768);
    static Rect m_rLayoutRect = new Rect(0f, 0f, 1024, 768);
    static Vector2 m_vLayoutAreaPadding = new Vector2(123, 160);
    static Vector2 m_vLayoutAreaOffset = new Vector2(0, 0);

    static string m_sBackground = "Common/K2_14_01_p1";

    /// <summary>
    /// All timing uses Time.realtimeSinceStartup seconds, so a changed Time.timeScale does not
    /// stall the dialog.
    /// </summary>
    static float m_fDefaultDelayTerm = 0f;
    static float m_fDelayTerm = m_fDefaultDelayTerm;
    static float m_fActiveTime = 0f;
    /// <summary>
    /// Buttons ignore clicks until this many seconds after the delay ends. Example: a Popup at t =
    /// 10 with zero delay gives an active time of 10 and an expiry of 12, so the first accepted
    /// click comes after t = 12, one second after the fade-in completes.
    /// </summary>
    static float m_fExpiredActiveTerm = 2f;
    static float m_fExpiredActiveTime = 0f;
    static float m_fFadeTerm = 1f;
    /// <summary>
    /// The timer starts equal to the fade term, which means no fade is running and the fade step in
    /// Update is skipped.
    /// </summary>
    static float m_fFadeTimer = m_fFadeTerm;
    static float m_fLastRealTime = 0f;
    static Color m_FadeColor = new Color(1f, 1f, 1f, 1f);

    static Texture m_tItem = null;
	static int m_iCost = 0;
	
    static Action<bool> m_fnOnInactivated = null;

    /// <summary>
    /// Passed to the callback: true for OK or Close, false for Cancel. Popup resets it to false.
    /// </summary>
    static bool m_bResult = false;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {        
        m_Instance = this;
        m_ObjAttached = gameObject;
        
        // The default styles are static, so each new instance reapplies the same settings to the
        // same shared objects.
        m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
        m_pDefaultTitleStyle.normal.textColor = new Color(1f, 0.8039216f, 0f, 1f);
        m_pDefaultTitleStyle.stretchWidth = false;
        m_pDefaultTitleStyle.stretchHeight = true;

        m_pDefaultTextStyle.alignment = TextAnchor.UpperLeft;
        m_pDefaultTextStyle.normal.textColor = UnityEngine.Color.white;
        m_pDefaultTextStyle.stretchWidth = false;
        m_pDefaultTextStyle.stretchHeight = true;
        m_pDefaultTextStyle.wordWrap = true;
        m_pDefaultTextStyle.fontSize = 30;
    }
    
    /// <summary>
    /// Called once per showing, when Delay ends, so it sees the content already set by _Popup.
    /// Background layout is computed only while m_tBackground is null, which Uninitalize restores,
    /// so each showing recomputes it. Example with an 800 by 600 background: x = (1024 - 800) / 2 =
    /// 112 and y = 84. The layout rect then starts at 235, 244 and measures 800 - 246 = 554 by 600
    /// - 320 = 280.
    /// </summary>
    private void Initalize()
    {
        if (m_tBackground == null)
        {
            m_tBackground = Resources.Load(m_sBackground) as Texture;
            if (m_tBackground)
            {
                m_vBackgroundPos.x = (1024 - m_tBackground.width) / 2;
                m_vBackgroundPos.y = (768 - m_tBackground.height) / 2;
                m_vBackgroundPos.width = m_tBackground.width;
                m_vBackgroundPos.height = m_tBackground.height;

                m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                m_rLayoutRect.width = m_tBackground.width - 2 * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = m_tBackground.height - 2 * m_vLayoutAreaPadding.y;

                m_vTitlePos.x = m_vBackgroundPos.x;
                m_vTitlePos.y = m_rLayoutRect.y + 30;
                m_vTitlePos.width = 1024;
                m_vTitlePos.height = 30;

                m_vItemPos.x = m_rLayoutRect.x + 300;
                m_vItemPos.y = m_rLayoutRect.y + 70;
                m_vItemPos.width = 80;
                m_vItemPos.height = 80;

                m_vContentPos.x = m_rLayoutRect.x + 70;
                // m_tItem was set by _Popup before this runs. With an item icon, the body text
                // moves from 100 to 220 below the layout top to leave room for the icon and its
                // cost label.
                if (m_tItem != null)
                   m_vContentPos.y = m_rLayoutRect.y + 220;
                else
                   m_vContentPos.y = m_rLayoutRect.y + 100;
                m_vContentPos.width = 640;
                m_vContentPos.height = 300;
            }
        }
        if (m_tMask == null)
        {
            m_tMask = Resources.Load("Common/alpha_50", typeof(Texture)) as Texture;
        }
        if (m_Skin == null)
        {
            m_Skin = Resources.Load("Common/DialogSkin", typeof(GUISkin)) as GUISkin;
        }

        // Button positions use m_iButtonPosType as it stands at this moment. Because _Popup resets
        // it to 0, SetButtonPosType must be called after Popup and before the delay ends.
        m_vOKBtnPos.x = m_rLayoutRect.x + (m_iButtonPosType == 0 ? 300 : 180);
        m_vOKBtnPos.y = m_rLayoutRect.y + (m_iButtonPosType == 0 ? 250 : 350);
        m_vOKTextPos.x = m_vOKBtnPos.x;
        m_vOKTextPos.y = m_vOKBtnPos.y;
        m_vOKTextPos.width = 165;
        m_vOKTextPos.height = 37;

        m_vCancelBtnPos.x = m_rLayoutRect.x + (m_iButtonPosType == 0 ? 300 : 420);
        m_vCancelBtnPos.y = m_rLayoutRect.y + (m_iButtonPosType == 0 ? 350 : 350);
        m_vCancelTextPos.x = m_vCancelBtnPos.x;
        m_vCancelTextPos.y = m_vCancelBtnPos.y;
        m_vCancelTextPos.width = 165;
        m_vCancelTextPos.height = 37;

        // Fonts go onto whichever styles are active, including caller-supplied ones. Uninitalize
        // later sets those fonts back to null.
        if (null != m_pTitleStyle)
        {
            m_pTitleStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle, MutiLanguage.GetCurLanguage());
        }

        if (null != m_pTextStyle)
        {
            m_pTextStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTextStyle, MutiLanguage.GetCurLanguage());
        }

        // A fresh copy of the skin's button style is made for each showing, so the font change
        // does not touch the style stored in the skin.
        m_pButtonStyle = new GUIStyle(m_Skin.FindStyle("CommonBtn"));
        if (null != m_pButtonStyle)
        {
            m_pButtonStyle.font = CUICommon.GetFont("1_TW");
            CUICommon.ReplaceGUIStyleFont(ref m_pButtonStyle, MutiLanguage.GetCurLanguage());
        }

        // The text field position is computed together with the texture load. Uninitalize nulls
        // the texture, so both are redone each showing.
        if (m_tTextField == null)
        {
            m_tTextField = Resources.Load("Common/K2_14_01_p2", typeof(Texture)) as Texture;

            m_vTextFieldPos.x = m_rLayoutRect.x + 250;
            m_vTextFieldPos.y = m_rLayoutRect.y + 105;
            m_vTextFieldPos.width = 300;
            m_vTextFieldPos.height = 35;
        }

        // Resets the time base so the fade step later in this same Update adds close to zero
        // instead of the whole frame's delta.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Runs at the end of FadeOut, before the callback. It drops asset references and fonts so
    /// Resources.UnloadUnusedAssets can free them, and restores the default styles; the next
    /// Initalize reloads everything.
    /// </summary>
    void Uninitalize()
    {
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

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    // Use this for initialization
    void Start()
    {
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_state)
        {
            case State.Hide:
                break;
            case State.Delay:
                // if delay term is up, start fade in
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    // Zeroing the timer both starts FadeIn and re-enables the fade step below,
                    // which runs only while the timer is under m_fFadeTerm.
                    m_state = State.FadeIn;
                    m_fFadeTimer = 0.0f;
                    
                    Initalize();
                }
                break;
            case State.FadeIn:
                // if fade in is done, display
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_state = State.Display;
                }
                break;
            case State.Display:
                break;
            case State.FadeOut:                
                // if fade out is done, hide and report the result
                if (m_fFadeTimer >= m_fFadeTerm)
                {                    
                    // Hide is set before the callback, so a callback that calls Popup again keeps
                    // its new Delay state instead of having it overwritten here.
                    m_state = State.Hide;
                    
                    Uninitalize();

                    if (null != m_fnOnInactivated)  m_fnOnInactivated(m_bResult);
                }
                break;
        }

        // m_fFadeTimer is fade in/out timer only
        if (m_fFadeTimer < m_fFadeTerm)
        {
            // Advances by the real time elapsed since the previous Update, then clamps. Example
            // with a term of 1: a timer of 0.9 plus a 0.2 s frame gives 1.1, which is clamped to
            // 1. The next Update then moves FadeIn to Display, or FadeOut to Hide.
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;

            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }

            // we should cnange color
            m_FadeColor.a = _FadeFactor();
        }

        // UpdateTime
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Tints every control by m_FadeColor so the whole dialog follows the fade. Draw order is mask,
    /// background, title, item, body, text field, buttons, and last a blank full-area button.
    /// </summary>
    void OnGUI()
    {
        if (m_state == State.Hide || m_state == State.Delay)
        {
            return;
        }

        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
        
        GUI.depth = m_iGUIDepth;
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.color = m_FadeColor;

        if (CUICommon.m_bMark)
        {
            GUI.DrawTexture(m_rMaskRect, m_tMask);
        }

        if (m_tBackground != null)
        {
            GUI.DrawTexture(m_vBackgroundPos, m_tBackground);
        }
        CUICommon.DrawLabel(m_vTitlePos, m_sTitle, m_pTitleStyle);

        if (m_tItem != null)
        {
            GUI.DrawTexture(m_vItemPos, m_tItem);

            // The cost label sits to the right of the icon, 30 units above the icon's bottom edge,
            // so it lines up with the icon's lower part.
            CUICommon.DrawLabel(new Rect(m_vItemPos.x + m_vItemPos.width, m_vItemPos.y + m_vItemPos.height - 30f, 500f, 40f), "x" + m_iCost.ToString(), m_pTextStyle);
        }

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
            // Built on the first draw of a showing; Uninitalize sets it back to null, so it is
            // rebuilt on the next showing.
            if (m_pTextFieldStyle == null)
            {
                m_pTextFieldStyle = GUI.skin.label;
                m_pTextFieldStyle.font = CUICommon.GetFont("0_TW_1");
                m_pTextFieldStyle.normal.textColor = UnityEngine.Color.black;
                m_pTextFieldStyle.contentOffset = new Vector2(5f, 0f);
            }

            // GUI.TextField does the editing and limits input to 16 characters. The texture drawn
            // next extends 3 units left, right and above the field and 5 below, covering the
            // field's own look. The label then redraws the text on top in black.
            m_sTextField = GUI.TextField(m_vTextFieldPos, m_sTextField, 16);
            Rect vRect = new Rect(m_vTextFieldPos);
            vRect.x -= 3;
            vRect.y -= 3;
            vRect.width += 6;
            vRect.height += 8;
            GUI.DrawTexture(vRect, m_tTextField);
            GUI.Label(m_vTextFieldPos, m_sTextField, m_pTextFieldStyle);
        }

        // A button appears only when its text is non-empty. Passing null or empty for both gives a
        // dialog that only Close can end.
        if (m_sOK != null && m_sOK != string.Empty)
        {
            // if button is clicked
            if (GUI.Button(m_vOKTextPos, m_sOK, m_pButtonStyle) &&
                Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display &&
                !m_bLockButton)
            {
                // The click counts only if the grace period has passed, the dialog is in Display
                // and buttons are not locked; otherwise it is dropped. OK and Cancel differ only
                // in the result they store.
                m_state = State.FadeOut;
				m_fFadeTimer = 0f;
				m_bResult = true;
                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }

        if (m_sCancel != null && m_sCancel != string.Empty)
        {
            // if button is clicked
            if (GUI.Button(m_vCancelTextPos, m_sCancel, m_pButtonStyle) &&
                Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display &&
                !m_bLockButton)
            {
                m_state = State.FadeOut;
				m_fFadeTimer = 0f;
				m_bResult = false;
                PlaySound.PlayGlobalSound("ui_retune_01");
            }
        }

        // Drawn last, this borderless button takes any click on the 1024 by 768 area that the
        // controls above did not, so that click is consumed here.
        GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
    }

    /// <summary>
    /// FadeIn gives timer / term, FadeOut gives 1 minus that, and every other state gives full
    /// opacity. A zero term also returns 1, which avoids dividing by zero. Example: 0.25 s into a 1
    /// s fade gives 0.25 while fading in and 0.75 while fading out.
    /// </summary>
    float _FadeFactor()
    {
        if ((m_state != State.FadeIn && m_state != State.FadeOut) || m_fFadeTerm == 0.0f)
        {
            return 1.0f;
        }
        else
        {
            float fFactor = m_fFadeTimer / m_fFadeTerm;
            return m_state == State.FadeIn ? fFactor : 1.0f - fFactor;
        }
    }

    void _Close()
    {
        // Close reports true, as if OK had been pressed. It ignores the button lock; a hidden
        // dialog has nothing to close, and its callback has already run.
        if (m_state == State.Hide)
            return;
        m_state = State.FadeOut;
		m_fFadeTimer = 0f;
		m_bResult = true;
    }

    bool _IsClosing()
    {
        return m_state == State.FadeOut;
    }

    bool _IsDisplay()
    {
        return m_state == State.Display;
    }

    void _UseDynamicFont(bool use)
    {
        m_bUseDynamicFont = use;
    }

    void _SetButtonPosType(int type)
    {
        m_iButtonPosType = type;
    }

    /// <summary>
    /// Forwards with no item icon and a cost of 0, so the body text keeps its upper position.
    /// </summary>
    bool _Popup(string  title,
                string  text,
                GUIStyle titleStyle,
				GUIStyle textStyle,
                string ok_btn_text,
                string cancel_btn_text,
                bool text_field,
                Action<bool> fnCallback)
    {
        return _Popup(title, text, titleStyle, textStyle, ok_btn_text, cancel_btn_text, text_field, fnCallback, null, 0);
    }

	/// <summary>
	/// Stores the content and callback and enters Delay; nothing is loaded or drawn until Update
	/// sees the delay pass. Calling it while a dialog is up replaces that dialog's text and
	/// callback and hides it until the new delay ends, and the old callback is never called. Always
	/// returns true.
	/// </summary>
	bool _Popup(string  title,
	            string  text,
	            GUIStyle titleStyle,
	            GUIStyle textStyle,
	            string ok_btn_text,
	            string cancel_btn_text,
	            bool text_field,
	            Action<bool> fnCallback,
			    Texture tItem,
			    int iCost)
	{
        m_sTitle = title;
        m_sContent = text;
        m_sOK = ok_btn_text;
        m_sCancel = cancel_btn_text;
        m_sTextField = string.Empty;

        m_fnOnInactivated = fnCallback;

        m_pTitleStyle = titleStyle == null ? m_pDefaultTitleStyle : titleStyle;
		m_pTextStyle = textStyle == null ? m_pDefaultTextStyle : textStyle;

        m_bTextField = text_field;

        // With the default zero delay, the dialog starts fading in on the next Update, and clicks
        // are accepted two seconds later.
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;

        m_state = State.Delay;

        m_bResult = false;

        // Both display options are reset here, so UseDynamicFont and SetButtonPosType have to be
        // called after Popup.
        m_bUseDynamicFont = false;

        m_iButtonPosType = 0;

		m_tItem = tItem;
		m_iCost = iCost;

		return true;
	}

    /// <summary>
    /// True while the dialog is drawn, that is, in FadeIn, Display or FadeOut.
    /// </summary>
    bool _IsVisible()
    {
        if (m_state == State.Hide || m_state == State.Delay)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// True from Popup until FadeOut finishes, including the Delay before anything is drawn.
    /// </summary>
    bool _IsPoping()
    {
        return m_state == State.Hide ? false : true;
    }

    string _GetTextFieldString()
    {
        return m_sTextField;
    }
    
    // static functions
    // A dialog with no buttons; it stays until Close is called.
    static public bool Popup(string title, string text)
    {
        return Popup(title, text, null, null, null);
    }

    static public bool Popup(string title,
                             string text, 
                             string ok_btn_text, 
                             string cancel_btn_text,
                             Action<bool> fnCallback)
    {
        return Instance._Popup(title, 
                               text, 
                               null,
                               null,
                               ok_btn_text,
                               cancel_btn_text,
                               false,
                               fnCallback);
    }

    static public bool Popup(string title,
                             string text,
                             GUIStyle titleStyle,
                             GUIStyle textStyle,
                             string ok_btn_text,
                             string cancel_btn_text,
                             Action<bool> fnCallback)
    {
        return Instance._Popup(title,
                               text,
                               titleStyle,
                               textStyle,
                               ok_btn_text,
                               cancel_btn_text,
                               false,
                               fnCallback);
    }

    static public bool Popup(string title, 
                             string text,
                             TextAnchor textAnchor,
                             string ok_btn_text, 
                             string cancel_btn_text,
                             Action<bool> fnCallback)
    {
        CUICheckDialog _this = Instance;
        // Copies the default text style so changing its alignment leaves the shared default
        // untouched.
        GUIStyle textStyle = new GUIStyle(m_pDefaultTextStyle);
        textStyle.alignment = textAnchor;

        return Instance._Popup(title,
                               text,
                               null,
                               textStyle,
                               ok_btn_text,
                               cancel_btn_text,
                               false,
                               fnCallback);
    }

    static public bool Popup(string title, 
                             string text, 
                             string ok_btn_text, 
                             string cancel_btn_text,
                             bool   text_field,
                             Action<bool> fnCallback)
    {
        return Instance._Popup( title, 
                                text, 
                                null,
                                null,
                                ok_btn_text, 
                                cancel_btn_text, 
                                text_field,
                                fnCallback);
    }
	
	/// <summary>
	/// Shows an untitled dialog with an item icon and cost, with both button labels taken from
	/// CommonData.UIContent. The body text is placed lower to make room for the icon.
	/// </summary>
	static public bool PopupRelive(string text,
	                               Texture tItem,
	                               int iCost,
	                               Action<bool> fnCallback)
	{
		return Instance._Popup(   string.Empty, 
		                          text, 
		                          null,
		                          null,
		                          CommonData.UIContent(4101),
		                          CommonData.UIContent(4102),
		                          false,
		                          fnCallback,
		                          tItem,
		                          iCost);
	}

    static public void Close()
    {
        Instance._Close();
    }

    static public bool IsClosing()
    {
        return Instance._IsClosing();
    }

    static public void UseDynamicFont(bool use)
    {
        // Read by OnGUI every frame, so it takes effect right away, but each Popup resets it.
        Instance._UseDynamicFont(use);
    }

    static public void SetButtonPosType(int type)
    {
        Instance._SetButtonPosType(type);
    }

    static public bool IsVisible()
    {
        return Instance._IsVisible();
    }

    static public bool IsPoping()
    {
        return Instance._IsPoping();
    }

    static public bool IsDisplay()
    {
        return Instance._IsDisplay();
    }

    /// <summary>
    /// Returns the text typed into the text field. Popup clears it, so it should be read in the
    /// callback before the next Popup.
    /// </summary>
    static public string GetTextFeildString()
    {
        return Instance._GetTextFieldString();
    }

    public static void LockButton(bool bLock)
    {
        // Affects only OK and Cancel clicks; it is not reset when a dialog opens or closes.
        m_bLockButton = bLock;
    }
};
