/*
 * Shows a login window drawn with Unity's immediate-mode GUI, where a player can sign in, reset a
 * password or create an account, and it reports the sign-in outcome to a callback the caller
 * supplies. Callers open it through the static Popup methods, which pass a version check and set
 * the Delay state. Update then moves to FadeIn, loading the skin and textures before the window is
 * drawn. OnGUI draws the window in every state except Hide and Delay and picks one page method
 * from m_LoginMode. Page buttons send requests through CWebAPI or CAccount, and results return as
 * CAccount events to _AccountEventHandler, which shows a message, hides and unloads the window on
 * success and fires the stored callback once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CUILogin : MonoBehaviour
{
    /// <summary>
    /// Selects the page OnGUI draws; every page's back or cancel button returns to ModeSelect,
    /// which is the hub page.
    /// </summary>
    enum LoginMode
    {
        ModeSelect,
        AccountLogin,
        ResetPassword,
        AccountCreate,
        PlatformLogin,
    }
    /// <summary>
    /// Visibility of the window; OnGUI draws the window for any value other than Hide and Delay,
    /// and Update only acts on Delay.
    /// </summary>
    enum State
    {
        Hide,
        Delay,
        FadeIn,
        Display,
        FadeOut,
    }
    /// <summary>
    /// Resources path of the background texture, loaded in Initalize and released in Uninitalize.
    /// </summary>
    string m_sBackground = "Common/K2_14_01_p1";
    public GUISkin m_Skin;
    GUIStyle m_TextStyle;
    /// <summary>
    /// Unity draws lower GUI.depth values on top, so a value this close to int.MinValue places the
    /// window above most other OnGUI scripts.
    /// </summary>
    public int m_iGUIDepth = int.MinValue + 7;
    State m_state;
    LoginMode m_LoginMode;
    /// <summary>
    /// Stored by _Popup and invoked at most once per opening, either on a login event or on Cancel,
    /// and cleared after that.
    /// </summary>
    private Action<bool> m_fnLoginResult;
    Texture m_tBackground;
    Rect m_rBackgroundRect;

    Texture m_tMask;
    /// <summary>
    /// Covers the whole 1024x768 base area; all rects in this class are in the base coordinates
    /// that CUICommon.GUIMatrix scales to the screen.
    /// </summary>
    Rect m_rMaskRect = new Rect(0, 0, 1024, 768);

    /// <summary>
    /// Public and static; on the logo page it is both the label area for the player name and an
    /// invisible click target.
    /// </summary>
    public static Rect m_rNameRect = new Rect(50f, 160f, 256f, 32f);

    Rect m_rLoginTitleRect = new Rect(410, 132, 0, 0);
    Rect m_rTitleRect = new Rect(410, 110, 0, 0);
    Rect m_rLoginIllustration = new Rect(170, 190, 490, 0);
    Rect m_rAccountRect = new Rect(250, 210, 0, 0);
    Rect m_rPasswordRect = new Rect(250, 260, 0, 0);

    /// <summary>
    /// Each field is paired with a larger text rect drawn over it: the text rect sits 5 px left and
    /// up of its field and is 11 px wider and 15 px taller (270-265, 205-200, 336-325, 45-30).
    /// </summary>
    Rect m_rAccountTextFieldRect = new Rect(270, 205, 325, 30);
    Rect m_rAccountTextRect = new Rect(265, 200, 336, 45);
    Rect m_rPasswordTextFieldRect = new Rect(270, 255, 325, 30);
    Rect m_rPasswordTextRect = new Rect(265, 250, 336, 45);

    Rect m_rAccountEnterConfirmBtnRect = new Rect(230, 400, 160, 40);
    Rect m_rAccountEnterBackBtnRect = new Rect(440, 400, 160, 40);
    Rect m_rAutoLoginRect = new Rect(120, 348, 0, 0);
    Rect m_rAutoLoginToggleBarRect = new Rect(107, 349, 160, 40);
    Rect m_rForgetPasswordRect = new Rect(440, 338, 160, 40);

    Rect m_rAccountLoginBtn = new Rect(280, 280, 260, 60);
    Rect m_rResetPasswordBtn = new Rect(280, 350, 260, 60);
    Rect m_rCreateAccountBtn = new Rect(280, 420, 260, 60);
    Rect m_rPlatformLoginBtn = new Rect(280, 330, 260, 60);
    Rect m_rCancelBtn = new Rect(565, 480, 160, 40);

    Rect m_rCreateAccountRect = new Rect(310, 160, 0, 0);
    Rect m_rCreatePasswordRect = new Rect(310, 200, 0, 0);
    Rect m_rCreatePasswordConfirmRect = new Rect(310, 240, 0, 0);
    Rect m_rCreateNickNameRect = new Rect(310, 280, 0, 0);
    Rect m_rCreateAccountTextFieldRect = new Rect(320, 155, 325, 30);
    Rect m_rCreateAccountTextRect = new Rect(315, 150, 336, 45);
    Rect m_rCreatePasswordTextFieldRect = new Rect(320, 195, 325, 30);
    Rect m_rCreatePasswordTextRect = new Rect(315, 190, 336, 45);
    Rect m_rCreatePasswordConfirmTextFieldRect = new Rect(320, 235, 325, 30);
    Rect m_rCreatePasswordConfirmTextRect = new Rect(315, 230, 336, 45);
    Rect m_rCreateNickNameTextFieldRect = new Rect(320, 275, 325, 30);
    Rect m_rCreateNickNameTextRect = new Rect(315, 270, 336, 45);
    Rect m_rPlatformRect = new Rect(0, 0, 0, 0);

    Rect m_rResetAccountRect = new Rect(310, 200, 0, 0);
    Rect m_rOldPasswordRect = new Rect(310, 240, 0, 0);
    Rect m_rNewPasswordRect = new Rect(310, 280, 0, 0);
    Rect m_rConfirmPasswordRect = new Rect(310, 320, 0, 0);
    Rect m_rEMailRect = new Rect(310, 360, 0, 0);

    Rect m_rResetAccountTextRect = new Rect(315, 190, 336, 45);
    Rect m_rOldPasswordTextRect = new Rect(315, 230, 336, 45);
    Rect m_rNewPasswordTextRect = new Rect(315, 270, 336, 45);
    Rect m_rConfirmPasswordTextRect = new Rect(315, 310, 336, 45);
    Rect m_rEMailTextRect = new Rect(315, 350, 336, 45);

    Rect m_rResetAccountTextFieldRect = new Rect(320, 195, 325, 30);
    Rect m_rOldPasswordTextFieldRect = new Rect(320, 235, 325, 30);
    Rect m_rNewPasswordTextFieldRect = new Rect(320, 275, 325, 30);
    Rect m_rConfirmPasswordTextFieldRect = new Rect(320, 315, 325, 30);
    Rect m_rEMailTextFieldRect = new Rect(320, 355, 325, 30);

    /// <summary>
    /// Reset-page inputs are separate from the login and create inputs, and OnModeSelect does not
    /// clear them, so they persist between visits to that page.
    /// </summary>
    string m_sResetAccountText = string.Empty;
    string m_sOldPasswordText = string.Empty;
    string m_sNewPasswordText = string.Empty;
    string m_sConfirmPasswordText = string.Empty;
    string m_sEMailText = string.Empty;

    static float m_fFadeTerm = 1.0f;
    /// <summary>
    /// Starts at the one-second fade term; Update sets it to 0 when the window enters FadeIn.
    /// </summary>
    float m_fFadeTimer = m_fFadeTerm;

    /// <summary>
    /// Compared with Time.realtimeSinceStartup, so the delay runs on real time and is not affected
    /// by Time.timeScale.
    /// </summary>
    float m_fActiveTime; //延遲開啟視窗

    /// <summary>
    /// The account and password fields are shared by the login and create pages; OnModeSelect
    /// empties them whenever a page is chosen.
    /// </summary>
    string m_sAccountText = string.Empty;
    string m_sPasswordText = string.Empty;
    string m_sPasswordConfirmText = string.Empty;
    string m_sNickNameText = string.Empty;
    /// <summary>
    /// Copied to CAccount.autoLogin when the login confirm button is pressed; set to true on
    /// entering any page from mode select and set to false after a confirmed logout.
    /// </summary>
    bool m_bAutoLoginToggleBar = false;
    string m_sEmail = string.Empty;

    /// <summary>
    /// Drawn as a grid by OnPlatformLogin only when the array is non-null.
    /// </summary>
    Texture[] m_tPlatformTexture;

    bool m_bIs960x640 = CUICommon.Is960x640;

    /// <summary>
    /// A single option, enable_shadow set to false, passed to every DrawLabelWithDynamicFont call
    /// on the input pages.
    /// </summary>
    private KeyValuePair<string, object>[] m_UIOptions = new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("enable_shadow", false) };
    /// <summary>
    /// Static, so the contract texts are loaded once in Awake and kept for later instances; the
    /// create page shows them in message boxes.
    /// </summary>
    static string m_sGameContract;
    static string m_sMemberContract;

    static CUILogin m_Instance;
    static GameObject m_ObjAttached;

    /// <summary>
    /// Lazily creates the component. If m_ObjAttached still exists, it reuses that object;
    /// otherwise it creates a new "LoginObj". AddComponent runs Awake, which stores the same
    /// instance and object again.
    /// </summary>
    public static CUILogin Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("LoginObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUILogin>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Reading Instance is enough to create the component and object if they do not exist yet.
    /// </summary>
    public static void Create()
    {
        if (Instance == null)
        {
            
        }
    }

    /// <summary>
    /// Receives CAccount events; the object payload is cast to string and shown as the popup
    /// message for every handled event.
    /// </summary>
    void _AccountEventHandler(CAccount.eEvent e, object o)
    {
        switch (e)
        {
            case CAccount.eEvent.LoginSuccess:
            case CAccount.eEvent.LoginFail:
                bool bSuccess = e == CAccount.eEvent.LoginSuccess;
                CUISystemMsg.Popup((string)o);
                // A successful login closes the window and unloads its assets; a failed one leaves
                // the page open so the player can retry.
                if (bSuccess)
                {
                    m_state = State.Hide;
                    Uninitalize();
                }
                // The callback is skipped when MPlayerPrefab.bNeedRestartGame is set, but it is
                // cleared either way. Because a failure also clears it, a later success within the
                // same opening no longer reaches the caller.
                if (null != m_fnLoginResult)
                {
                    if (!MPlayerPrefab.bNeedRestartGame)
                    {
                        m_fnLoginResult(bSuccess);
                    }
                    m_fnLoginResult = null;
                }
                break;

            case CAccount.eEvent.LoggedOut:
                CUISystemMsg.Popup((string)o);
                break;
            case CAccount.eEvent.RegisterSuccess:
            case CAccount.eEvent.RegisterFail:
                CUISystemMsg.Popup((string)o);
                // A successful registration closes the window the same way a login does, but it
                // does not invoke m_fnLoginResult.
                if (e == CAccount.eEvent.RegisterSuccess)
                {
                    m_state = State.Hide;
                    Uninitalize();
                }
                break;
            // Reset-password results only show a message; the window stays on the reset page.
            case CAccount.eEvent.ResetPasswordSuccess:
            case CAccount.eEvent.ResetPasswordFail:
                CUISystemMsg.Popup((string)o);
                break;
        }
    }
   

    /// <summary>
    /// Unsubscribing stops CAccount from calling into a destroyed component, and clearing
    /// m_Instance makes the next Instance access build a new one.
    /// </summary>
    void OnDestroy()
    {
        CAccount.RemoveEventHandler(_AccountEventHandler);
        m_Instance = null;
        m_tBackground = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Registers as the singleton before subscribing, so Instance returns this component even when
    /// it was added in the editor rather than through Instance.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        m_ObjAttached = this.gameObject;

        CAccount.AddEventHandler(_AccountEventHandler);

        // The static null checks mean each contract asset is read from Resources only once.
        if (m_sGameContract == null)
        {
            var res = Resources.Load("contract_game") as TextAsset;
            m_sGameContract = res.text;
        }

        if (m_sMemberContract == null)
        {
            var res = Resources.Load("contract_member") as TextAsset;
            m_sMemberContract = res.text;
        }
    }

    //初始化UI,開啟UI時初始化
    void Initalize()
    {
        //背景圖片
        if (m_tBackground == null)
        {
            // Reloaded only when null; Uninitalize nulls it, so each opening loads it again.
            m_tBackground = Resources.Load(m_sBackground) as Texture;
            if (m_tBackground)
            {
                // Centres the texture on the 1024x768 base and lifts it by 110 px. Width and
                // height are ints, so this is integer division: an 800x600 texture gives x = 112
                // and y = 84 - 110 = -26.
                m_rBackgroundRect.x = (1024 - m_tBackground.width) / 2;
                m_rBackgroundRect.y = (768 - m_tBackground.height) / 2 - 110;
                m_rBackgroundRect.width = m_tBackground.width;
                m_rBackgroundRect.height = m_tBackground.height;
            }
        }
        // m_TextStyle is taken only here, when the skin is loaded. The three text-entry pages draw
        // nothing while it is null.
        if (m_Skin == null)
        {
            m_Skin = Resources.Load("Common/LoginSkin", typeof(GUISkin)) as GUISkin;
            if (m_Skin)
            {
                CUICommon.ReplaceGUISkinFonts(ref m_Skin, MutiLanguage.GetCurLanguage());
				CUICommon.ReplaceGUISkinTextures(ref m_Skin, MutiLanguage.GetCurLanguage(), "TW");
                m_TextStyle = m_Skin.GetStyle("TextFieldText");
            }
        }

        if (m_tMask == null)
        {
            m_tMask = Resources.Load("Common/alpha_50", typeof(Texture)) as Texture;
        }

        // Runs on every opening, after the skin has been loaded and localised.
        CUICommon.AutoReplaceAllFontsAndTextures(this, string.Empty);

        // Every opening starts at the mode-select page, whatever page was shown last.
        m_LoginMode = LoginMode.ModeSelect;
    }
    //關閉UI時清除
    void Uninitalize()
    {
        // Dropping these references before UnloadUnusedAssets lets Unity free the textures and
        // skin; Initalize loads them again on the next opening.
        m_tBackground = null;
        m_tMask = null;
        m_TextStyle = null;
        m_Skin = null;
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {

    }

    /// <summary>
    /// Only Delay is handled here. Initalize runs at the moment the state leaves Delay, so assets
    /// are loaded before OnGUI first draws the window.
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
                    m_fFadeTimer = 0.0f;
                    Initalize();
                }
                break;
        }
    }
    void OnGUI()
    {
        GUI.depth = m_iGUIDepth;
        // Applies the shared scaling matrix so the fixed base-resolution rects below map to the
        // current screen.
        GUI.matrix = CUICommon.GUIMatrix;
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
        // The name label on the logo page is drawn whatever the window state is, but its invisible
        // button only reacts while the window is hidden or waiting.
        if (Application.loadedLevelName == "LogoPage" && MovieLogoPage.state == LogoStep.eStartGame)
        {
            if(m_state == State.Hide || m_state == State.Delay)
            {
                if(GUI.Button(m_rNameRect, string.Empty, GUIStyle.none))
                {
                    // A logged-in player must confirm in a dialog before logging out; otherwise
                    // the click starts CWebAPI's argument-less Login.
                    if (CAccount.isLoggedIn)
                    {
                        CUICheckDialog.Popup(
                            CommonData.UIContent(170017),
                            CommonData.UIContent(170013),
                            TextAnchor.UpperCenter,
                            CommonData.UIContent(170014),
                            CommonData.UIContent(170015),
                            (bResult)=>
                            { 
                                if (bResult)
                                {
                                    CWebAPI.Logout();
                                    m_bAutoLoginToggleBar = false;
                                }
                            });
                    }
                    else
                    {
                        CWebAPI.Login();
                    }
                }
            }

            // Falls back to a localised placeholder when no character is logged in.
            string szName = CAccount.isLoggedIn ? CAccount.characterName : CommonData.UIContent(2102);

            CUICommon.DrawLabelWithDynamicFont(m_rNameRect, szName, "Times New Roman", 22, TextAnchor.MiddleCenter, Color.white);
        }
        
        // The steps below need the textures and skin loaded by Initalize, which has run by the
        // time the state leaves Delay.
        if (m_state == State.Hide || m_state == State.Delay)
        {
            return;
        }
        
        // The half-transparent mask is drawn behind the background only when CUICommon.m_bMark is
        // set.
        if (CUICommon.m_bMark)
        {
            GUI.DrawTexture(m_rMaskRect, m_tMask);
        }
        GUI.DrawTexture(m_rBackgroundRect, m_tBackground);

		// Offsets every page rect by (107, -33); for example, the account-login button at (280,
		// 280) appears at (387, 247) in base coordinates.
		GUI.BeginGroup(new Rect(107, -33, Screen.width, Screen.height));

        switch (m_LoginMode)
        {
            case LoginMode.ModeSelect:
                OnModeSelect();
                break;
            case LoginMode.AccountLogin:
                OnAccountLogin();
                break;
            case LoginMode.ResetPassword:
                OnResetPassword();
                break;
            case LoginMode.AccountCreate:
                OnAccountCreate();
                break;
            case LoginMode.PlatformLogin:
                OnPlatformLogin();
                break;
        }

        GUI.EndGroup();

        // This invisible button covers a BaseX-by-BaseX square and is drawn after the pages, so
        // page controls receive clicks first and this button takes the remaining clicks in that
        // area.
        GUI.Button(new Rect(0, 0, CUICommon.BaseX, CUICommon.BaseX), string.Empty, GUIStyle.none);
    }
   
    /// <summary>
    /// Opens the window only if CWebService.CheckVersion passes; on failure nothing changes and the
    /// callback is not kept. Calling it while open replaces the callback and returns to Delay, so
    /// Initalize runs again and resets the page to mode select.
    /// </summary>
    bool _Popup(Action<bool> fnLoginResult)
    {
        if (CWebService.CheckVersion())
        {
            m_fnLoginResult = fnLoginResult;
            m_state = State.Delay;
            return true;
        }
        return false;
    }
    public static bool Popup(Action<bool> fnLoginResult)
    {
        return Instance._Popup(fnLoginResult);
    }
    public static bool Popup()
    {
        return Instance._Popup(null);
    }

    /// <summary>
    /// Hub page: each button only switches m_LoginMode, and the page switch takes effect on the
    /// next OnGUI pass.
    /// </summary>
    void OnModeSelect()
    {
        GUI.Label(m_rLoginTitleRect, CommonData.UIContent(16007), "LoginTitle");
        GUI.Label(m_rLoginIllustration, CommonData.UIContent(16008), "Illustration");

        // Remembered so that the shared inputs are reset only when a button actually changed the
        // page.
        LoginMode oldMode = m_LoginMode;

        if (GUI.Button(m_rAccountLoginBtn, CommonData.UIContent(16009), "Button"))
        {
            m_LoginMode = LoginMode.AccountLogin;
        }
        if (GUI.Button(m_rResetPasswordBtn, CommonData.UIContent(16023), "Button"))
        {
            m_LoginMode = LoginMode.ResetPassword;
        }
        if (GUI.Button(m_rCreateAccountBtn, CommonData.UIContent(16011), "Button"))
        {
            m_LoginMode = LoginMode.AccountCreate;
        }
        // Cancel closes and unloads the window and reports false to the caller, if there is one,
        // exactly once.
        if (GUI.Button(m_rCancelBtn, CommonData.UIContent(2214), "Button"))
        {
            m_state = State.Hide;
            Uninitalize();
            if (null != m_fnLoginResult)
            {
                m_fnLoginResult(false);
                m_fnLoginResult = null;
            }
        }

        if (m_LoginMode != oldMode)
        {
            m_sAccountText = string.Empty;
            m_sPasswordText = string.Empty;
            m_sPasswordConfirmText = string.Empty;
            m_sNickNameText = string.Empty;
            // Auto-login defaults to on each time a page is entered from here.
            m_bAutoLoginToggleBar = true;
            m_sEmail = string.Empty;
        }
    }
    /// <summary>
    /// Login page; it returns without drawing until Initalize has set m_TextStyle.
    /// </summary>
    void OnAccountLogin()
    {
        if (m_TextStyle == null)
        {
            return;
        }
        GUI.Label(m_rTitleRect, CommonData.UIContent(16001), "Title");
        GUI.Label(m_rAccountRect, CommonData.UIContent(16002), "LoginIllustration");
        GUI.Label(m_rPasswordRect, CommonData.UIContent(16003), "LoginIllustration");
        
        // The account input accepts at most 20 characters.
        m_sAccountText = GUI.TextField(m_rAccountTextFieldRect, m_sAccountText, 20); 

        // The field is drawn first and overlaid with the styled frame, the text in a dynamic font,
        // and a hint that shows only while the field is empty.
        GUI.Label(m_rAccountTextRect, string.Empty, m_TextStyle);
        Rect rTemp = new Rect(m_rAccountTextRect);
        CUICommon.DrawLabelWithDynamicFont(rTemp, m_sAccountText, m_TextStyle, m_UIOptions);
        GUI.Label(rTemp, m_sAccountText == string.Empty ? CommonData.UIContent(170022) : string.Empty, "hint");

        // The visible text is rebuilt as one '*' per character and drawn over the field with
        // m_TextStyle; for example, "abc" is shown as "***".
        m_sPasswordText = GUI.PasswordField(m_rPasswordTextFieldRect, m_sPasswordText, '*');

        string str = string.Empty;
        for (int i = 0; i < m_sPasswordText.Length; i++)
        {
            str += "*";
        }

        m_bAutoLoginToggleBar = GUI.Toggle(m_rAutoLoginToggleBarRect, m_bAutoLoginToggleBar, string.Empty);

        GUI.Label(m_rPasswordTextRect, str, m_TextStyle);
        GUI.Label(m_rPasswordTextRect, m_sPasswordText == string.Empty ? CommonData.UIContent(170023) : string.Empty, "hint");

        // autoLogin is set before the version check, so it is updated even when the request is not
        // sent; the outcome arrives later as a CAccount event.
        if (GUI.Button(m_rAccountEnterConfirmBtnRect, CommonData.UIContent(16004), "Button"))
        {
            CAccount.autoLogin = m_bAutoLoginToggleBar;
            if (CWebService.CheckVersion())
            {
                CWebAPI.Login(m_sAccountText, m_sPasswordText);
            }
        }
        if (GUI.Button(m_rAccountEnterBackBtnRect, CommonData.UIContent(16005), "Button"))
        {
            m_LoginMode = LoginMode.ModeSelect;
        }
        // Opens the password-recovery page in the external browser through ServerInterface.
        if (GUI.Button(m_rForgetPasswordRect, CommonData.UIContent(16026), "Button"))
        {
            ServerInterface.OpenURL("http://m2.portal.example/app/index/forgetPSD.php");
        }

        GUI.Label(m_rAutoLoginRect, CommonData.UIContent(16006), "AutoLogin");
    }

    /// <summary>
    /// Reset page; all five inputs are sent to CAccount.ResetPassword as typed, with no comparison
    /// of the new and confirm passwords here.
    /// </summary>
    void OnResetPassword()
    {
        if (m_TextStyle == null)
        {
            return;
        }
        GUI.Label(m_rTitleRect, CommonData.UIContent(16023), "Title");
        GUI.Label(m_rResetAccountRect, CommonData.UIContent(16002), "LoginIllustration");
        GUI.Label(m_rOldPasswordRect, CommonData.UIContent(16003), "LoginIllustration");
        GUI.Label(m_rNewPasswordRect, CommonData.UIContent(16024), "LoginIllustration");
        GUI.Label(m_rConfirmPasswordRect, CommonData.UIContent(16025), "LoginIllustration");
        GUI.Label(m_rEMailRect, CommonData.UIContent(16021), "LoginIllustration");

        // Uses the same 20-character limit as the login account field.
        m_sResetAccountText = GUI.TextField(m_rResetAccountTextFieldRect, m_sResetAccountText, 20);
        GUI.Label(m_rResetAccountTextRect, string.Empty, m_TextStyle);
        CUICommon.DrawLabelWithDynamicFont(m_rResetAccountTextRect, m_sResetAccountText, m_TextStyle, m_UIOptions);
        GUI.Label(m_rResetAccountTextRect, m_sResetAccountText == string.Empty ? CommonData.UIContent(170022) : string.Empty, "hint");

		string str = string.Empty;
		m_sOldPasswordText = GUI.PasswordField(m_rOldPasswordTextFieldRect, m_sOldPasswordText, '*');
		str = string.Empty;
		for (int i = 0; i < m_sOldPasswordText.Length; i++)
		{
			str += "*";
		}
        GUI.Label(m_rOldPasswordTextRect, str, m_TextStyle);
        GUI.Label(m_rOldPasswordTextRect, m_sOldPasswordText == string.Empty ? CommonData.UIContent(170023) : string.Empty, "hint");

		m_sNewPasswordText = GUI.PasswordField(m_rNewPasswordTextFieldRect, m_sNewPasswordText, '*');
		str = string.Empty;
		for (int i = 0; i < m_sNewPasswordText.Length; i++)
		{
			str += "*";
		}
        GUI.Label(m_rNewPasswordTextRect, str, m_TextStyle);
        GUI.Label(m_rNewPasswordTextRect, m_sNewPasswordText == string.Empty ? CommonData.UIContent(170025) : string.Empty, "hint");

		m_sConfirmPasswordText = GUI.PasswordField(m_rConfirmPasswordTextFieldRect, m_sConfirmPasswordText, '*');
		str = string.Empty;
		for (int i = 0; i < m_sConfirmPasswordText.Length; i++)
		{
			str += "*";
		}
        GUI.Label(m_rConfirmPasswordTextRect, str, m_TextStyle);
        GUI.Label(m_rConfirmPasswordTextRect, m_sConfirmPasswordText == string.Empty ? CommonData.UIContent(170026) : string.Empty, "hint");

        // The e-mail input has no length limit, unlike the account field.
        m_sEMailText = GUI.TextField(m_rEMailTextFieldRect, m_sEMailText);
        GUI.Label(m_rEMailTextRect, string.Empty, m_TextStyle);
        CUICommon.DrawLabelWithDynamicFont(m_rEMailTextRect, m_sEMailText, m_TextStyle, m_UIOptions);
        GUI.Label(m_rEMailTextRect, m_sEMailText == string.Empty ? CommonData.UIContent(170028) : string.Empty, "hint");

        if (GUI.Button(m_rAccountEnterConfirmBtnRect, CommonData.UIContent(170014), "Button"))
        {
            CAccount.ResetPassword(m_sResetAccountText, m_sOldPasswordText, m_sNewPasswordText, m_sConfirmPasswordText, m_sEMailText);
        }
        if (GUI.Button(m_rAccountEnterBackBtnRect, CommonData.UIContent(16005), "Button"))
        {
            m_LoginMode = LoginMode.ModeSelect;
        }
    }


    /// <summary>
    /// Account creation page. The e-mail row has no rect of its own and is placed 40 px below the
    /// nickname row: the label goes from 280 to 320, the field from 275 to 315 and the text rect
    /// from 270 to 310.
    /// </summary>
    void OnAccountCreate()
    {
        if(m_TextStyle == null)
        {
            return;
        }
        GUI.Label(m_rTitleRect, CommonData.UIContent(16011), "Title");
        GUI.Label(m_rCreateAccountRect, CommonData.UIContent(16002), "LoginIllustration");
        GUI.Label(m_rCreatePasswordRect, CommonData.UIContent(16003), "LoginIllustration");
        GUI.Label(m_rCreatePasswordConfirmRect, CommonData.UIContent(16014), "LoginIllustration");
        GUI.Label(m_rCreateNickNameRect, CommonData.UIContent(16012), "LoginIllustration");

        Rect rTemp = new Rect(m_rCreateNickNameRect);
        rTemp.y += 40;
        GUI.Label(rTemp, CommonData.UIContent(16021), "LoginIllustration");

       
        m_sAccountText = GUI.TextField(m_rCreateAccountTextFieldRect, m_sAccountText, 20);
        GUI.Label(m_rCreateAccountTextRect, string.Empty, m_TextStyle);
        rTemp = new Rect(m_rCreateAccountTextRect);
        CUICommon.DrawLabelWithDynamicFont(rTemp, m_sAccountText, m_TextStyle, m_UIOptions);
        GUI.Label(m_rCreateAccountTextRect, m_sAccountText == string.Empty ? CommonData.UIContent(170024) : string.Empty, "hint");

        m_sPasswordText = GUI.PasswordField(m_rCreatePasswordTextFieldRect, m_sPasswordText, '*');

        string str = string.Empty;
        for (int i = 0; i < m_sPasswordText.Length; i++)
        {
            str += "*";
        }
        GUI.Label(m_rCreatePasswordTextRect, str, m_TextStyle);
        GUI.Label(m_rCreatePasswordTextRect, m_sPasswordText == string.Empty ? CommonData.UIContent(170025) : string.Empty, "hint");

        m_sPasswordConfirmText = GUI.PasswordField(m_rCreatePasswordConfirmTextFieldRect, m_sPasswordConfirmText, '*');

        string str2 = string.Empty;
        for (int i = 0; i < m_sPasswordConfirmText.Length; i++)
        {
            str2 += "*";
        }
        GUI.Label(m_rCreatePasswordConfirmTextRect, str2, m_TextStyle);
        GUI.Label(m_rCreatePasswordConfirmTextRect, m_sPasswordConfirmText == string.Empty ? CommonData.UIContent(170026) : string.Empty, "hint");

        // The nickname input is limited to 14 characters.
        m_sNickNameText = GUI.TextField(m_rCreateNickNameTextFieldRect, m_sNickNameText ,14);
        GUI.Label(m_rCreateNickNameTextRect, string.Empty, m_TextStyle);
        rTemp = new Rect(m_rCreateNickNameTextRect);
        CUICommon.DrawLabelWithDynamicFont(rTemp, m_sNickNameText, m_TextStyle, m_UIOptions);
        GUI.Label(m_rCreateNickNameTextRect, m_sNickNameText == string.Empty ? CommonData.UIContent(170027) : string.Empty, "hint");

        rTemp = new Rect(m_rCreateNickNameTextFieldRect);
        rTemp.y += 40;
        m_sEmail = GUI.TextField(rTemp, m_sEmail);

        rTemp = new Rect(m_rCreateNickNameTextRect);
        rTemp.y += 40;
        GUI.Label(rTemp, string.Empty, m_TextStyle);
        CUICommon.DrawLabelWithDynamicFont(rTemp, m_sEmail, m_TextStyle, m_UIOptions);
        GUI.Label(rTemp, m_sEmail == string.Empty ? CommonData.UIContent(170028) : string.Empty, "hint");

        // The note goes a further 40 px down, at y = 350 in page coordinates.
        rTemp.y += 40;
        GUI.Label(rTemp, CommonData.UIContent(16022), "Illustration2");


        // These are the default button texts. The TW branch swaps them and moves both buttons 80
        // px down, from y = 400 to 480, to make room for the contract buttons.
        int iConfirmBtnIndex = 16013;
        int iCancelBtnIndex = 16005;
        float yMove = 0f;
        
        // 因應台灣需要顯示服務條款,將畫面稍微下移
        if (MutiLanguage.GetCurLanguage() == "TW")
        {
            iConfirmBtnIndex = 16019;
            iCancelBtnIndex = 16020;
            yMove = 80f; 

            // A nested group at y = 390, so contract buttons placed at y = 40 land at page y =
            // 430, between the note and the moved confirm buttons.
            GUI.BeginGroup(new Rect(0f, 390f, CUICommon.BaseX, CUICommon.BaseY));

            CUICommon.DrawLabel(new Rect(0f, 0f, 800f, 50f), CommonData.UIContent(16016), "Illustration");

            rTemp = new Rect(m_rAccountEnterConfirmBtnRect);
            rTemp.y = 40;

            if (GUI.Button(rTemp, CommonData.UIContent(16017), "Button"))
            {
                // Shows the contract text loaded in Awake in a message box titled with the button
                // text.
                ServerInterface.MessageBox(CommonData.UIContent(16017), m_sGameContract);
            }

            rTemp = new Rect(m_rAccountEnterBackBtnRect);
            rTemp.y = 40;

            if (GUI.Button(rTemp, CommonData.UIContent(16018), "Button"))
            {
                ServerInterface.MessageBox(CommonData.UIContent(16018), m_sMemberContract);
            }

            GUI.EndGroup();
        }


        rTemp = new Rect(m_rAccountEnterConfirmBtnRect);
		rTemp.y += yMove;
        if (GUI.Button(rTemp, CommonData.UIContent(iConfirmBtnIndex), "Button"))
        {
            // Both passwords and the other inputs go to CWebAPI.Register as typed; the result
            // comes back through _AccountEventHandler.
            if (CWebService.CheckVersion())
            {
                CWebAPI.Register(m_sAccountText, m_sNickNameText, m_sPasswordText, m_sPasswordConfirmText, m_sEmail);
            }
        }
        rTemp = new Rect(m_rAccountEnterBackBtnRect);
		rTemp.y += yMove;
        if (GUI.Button(rTemp, CommonData.UIContent(iCancelBtnIndex), "Button"))
        {
            m_LoginMode = LoginMode.ModeSelect;
        }
    }
    /// <summary>
    /// Platform page; unlike the other pages, it does not need m_TextStyle.
    /// </summary>
    private void OnPlatformLogin()
    {
        GUI.Label(m_rTitleRect, CommonData.UIContent(16015), "Title");

        if (m_tPlatformTexture != null)
        {
            Rect rPlatform = m_rPlatformRect;
            // Lays textures out three per row, 160 px apart, starting a new row 60 px lower after
            // indices 2, 5, 8 and so on. With the origin at (0, 0), index 1 is at (160, 0), index
            // 2 at (320, 0) and index 3 at (0, 60).
            for (int i = 0; i < m_tPlatformTexture.Length; i++)
            {
                GUI.DrawTexture(rPlatform, m_tPlatformTexture[i]);
                GUI.Button(rPlatform, string.Empty);

                if (i != 0 && (i % 3) == 2)
                {
                    rPlatform.x = m_rPlatformRect.x;
                    rPlatform.y += 60;
                }
                else
                {
                    rPlatform.x += 160;
                }
            }
        }
        if (GUI.Button(m_rAccountEnterBackBtnRect, CommonData.UIContent(16005), "Button"))
        {
            m_LoginMode = LoginMode.ModeSelect;
        }

        // The same auto-login toggle as the login page, sharing m_bAutoLoginToggleBar.
        GUI.Label(m_rAutoLoginRect, CommonData.UIContent(16006), "AutoLogin");
        m_bAutoLoginToggleBar = GUI.Toggle(m_rAutoLoginToggleBarRect, m_bAutoLoginToggleBar, string.Empty);
    }
}
