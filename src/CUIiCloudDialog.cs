using UnityEngine;

public class CUIiCloudDialog : MonoBehaviour {
	
	private static CUIiCloudDialog m_Instance = null;
	private static GameObject	m_ObjAttached = null;
	
	private static int m_iGUIDepth = -2147483644;
	private static GUISkin m_Skin = null;
	
	private enum State {
		Hide = 0,	// Not visible
		Delay,		// UI just in the queue
		FadeIn,		// UI is doing FadeIn
		Display,	// UI is visibled
		FadeOut		// UI is doing FadeOut
	}
	/// <summary>
	/// Current phase; Update and OnGUI both read it, and OnGUI and _Close also change it.
	/// </summary>
	private static State 	m_state = State.Hide;

	// Custom style for title and text
	private static GUIStyle	m_pDefaultTitleStyle	= new GUIStyle();
	private static GUIStyle	m_pDefaultTextStyle		= new GUIStyle();
	private static GUIStyle m_pTitleStyle			= m_pDefaultTitleStyle;
	private static GUIStyle m_pTextStyle			= m_pDefaultTextStyle;
	private static GUIStyle m_pButtonStyle			= new GUIStyle();
	
	// Cached data from custom info
	private static Texture	m_tBackground	= null;
	private static Texture	m_tMask	= null;
	
	private static string	m_sTitle	= string.Empty;
	private static string	m_sContent	= string.Empty;
	private static string	m_sSave	= string.Empty;
	private static string	m_sLoad	= string.Empty;
	private static string	m_sCancel	= string.Empty;
	
	private static Rect		m_rMaskRect				= new Rect(0f,0f,1024f,768f);
	private static Rect		m_rLayoutRect			= new Rect(0f,0f,1024f,768f);
	private static Vector2	m_vLayoutAreaPadding	= new Vector2(123f,160f);
	private static Vector2	m_vLayoutAreaOffset		= new Vector2(0f,0f);
	

	private static string	m_sBackground	= "Common/K2_14_01_p1";
	
	private static float	m_fDefaultDelayTerm	= 0f;
	private static float	m_fDelayTerm		= m_fDefaultDelayTerm;
	private static float	m_fActiveTime		= 0f;
	/// <summary>
	/// Buttons stay inert until this long after the dialog becomes active, so a click meant for
	/// something else does not pick an answer.
	/// </summary>
	private static float	m_fExpiredActiveTerm= 1f;
	private static float	m_fExpiredActiveTime= 0f;
	
	private static float	m_fFadeTerm	= 0.5f;
	private static float	m_fFadeTimer = m_fFadeTerm;
	private static float	m_fLastRealTime	= 0f;
	
	private static Color	m_FadeColor = new Color(1f,1f,1f,1f);
	
	/// <summary>
	/// Run once with m_iResult when the fade-out finishes: 1 for save, 2 for load, 0 for cancel or
	/// Close.
	/// </summary>
	private static System.Action<int> m_fnOnInactivated = null;
	private static int m_iResult = 0;
	
	private static Vector2 m_vBackgroundPos = new Vector2(0,0); 
	private static Vector2 m_vSaveBtnPos = new Vector2(0,0); 
	private static Vector2 m_vLoadBtnPos = new Vector2(0,0); 
	private static Vector2 m_vCancelBtnPos = new Vector2(0,0); 
	private static Rect m_vTitlePos = new Rect(0,0,0,0); 
	private static Rect m_vContentPos = new Rect(0,0,0,0); 
	private static Rect m_vSaveTextPos = new Rect(0,0,0,0); 
	private static Rect m_vLoadTextPos = new Rect(0,0,0,0); 
	private static Rect m_vCancelTextPos = new Rect(0,0,0,0);
	public static CUIiCloudDialog Instance {
        get {
            if(m_Instance == null) {
                if(m_ObjAttached == null) {
					m_ObjAttached = new GameObject("iCloudDialogObj");
					
                }
                m_Instance = m_ObjAttached.AddComponent<CUIiCloudDialog>();
            }
            return m_Instance;
        }
    }

	/// <summary>
	/// Only the overload that takes a caller sets it; Uninitalize clears it after sending the close
	/// message.
	/// </summary>
	static GameObject m_caller = null;
	
	private static bool m_bUseDynamicFont = false;

	public static void UseDynamicFont(bool bUse) {
		m_bUseDynamicFont = bUse;
	}

	// Use this for initialization
	void Awake () {
		m_Instance = this;
		m_ObjAttached = gameObject;
		m_pDefaultTitleStyle.alignment = TextAnchor.MiddleCenter;
		m_pDefaultTitleStyle.normal.textColor = new Color(1f,205f/255f,0f,1f);
		m_pDefaultTitleStyle.stretchWidth = false;
		m_pDefaultTitleStyle.stretchHeight = true;
		
		m_pDefaultTextStyle.alignment = TextAnchor.UpperLeft;
		m_pDefaultTextStyle.normal.textColor = Color.white;
		m_pDefaultTextStyle.stretchWidth = false;
		m_pDefaultTextStyle.stretchHeight = true;
		m_pDefaultTextStyle.wordWrap = true;
	}
	
	/// <summary>
	/// Runs on entering FadeIn. Rects that depend on the background are worked out only when the
	/// texture was not already loaded, while button rects and fonts are set on every call.
	/// </summary>
	void Initalize() {
		if(null == m_tBackground) {
			m_tBackground = (Resources.Load(m_sBackground) as Texture);
			if(m_tBackground)
			{
				// Centres the background on a 1024x768 canvas; an 800x500 texture gives (112,
				// 134), and the layout rect becomes x 235, y 294, width 554, height 180 after the
				// 123 and 160 padding. Texture sizes are integers, so an odd leftover is
				// truncated.
				m_vBackgroundPos.x = (1024 - m_tBackground.width) / 2;
				m_vBackgroundPos.y = (768 - m_tBackground.height) / 2;
				
				
				m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
				m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
				m_rLayoutRect.width = m_tBackground.width - 2f*m_vLayoutAreaPadding.x;
				m_rLayoutRect.height = m_tBackground.height - 2f*m_vLayoutAreaPadding.y;
				
				m_vTitlePos.x = m_vBackgroundPos.x;
				m_vTitlePos.y = m_rLayoutRect.y + 30;
				m_vTitlePos.width = 1024;
				m_vTitlePos.height = 30;
				
				
				m_vContentPos.x = m_rLayoutRect.x+50;
				m_vContentPos.y = m_rLayoutRect.y+100;
				m_vContentPos.width = 680;
				m_vContentPos.height = 300;
				
			}
				
		}
		if(null == m_tMask) {
			m_tMask = (Texture)Resources.Load("Common/alpha_50",typeof(Texture));
		}
		
		if(null == m_Skin) {
			m_Skin = (GUISkin)Resources.Load("Common/DialogSkin",typeof(GUISkin));
		}
		
		
		// Three 167x35 buttons on one row 350 below the layout top, at 50, 300 and 550 from its
		// left edge.
		m_vSaveBtnPos.x=m_rLayoutRect.x+50;
		m_vSaveBtnPos.y=m_rLayoutRect.y+350;

		m_vSaveTextPos.x = m_vSaveBtnPos.x;
		m_vSaveTextPos.y = m_vSaveBtnPos.y;
		m_vSaveTextPos.width = 167;
		m_vSaveTextPos.height = 35;

		
		m_vLoadBtnPos.x=m_rLayoutRect.x+300;
		m_vLoadBtnPos.y=m_rLayoutRect.y+350;

		m_vLoadTextPos.x = m_vLoadBtnPos.x;
		m_vLoadTextPos.y = m_vLoadBtnPos.y;
		m_vLoadTextPos.width = 167;
		m_vLoadTextPos.height = 35;
		
		m_vCancelBtnPos.x=m_rLayoutRect.x+550;
		m_vCancelBtnPos.y=m_rLayoutRect.y+350;

		m_vCancelTextPos.x = m_vCancelBtnPos.x;
		m_vCancelTextPos.y = m_vCancelBtnPos.y;
		m_vCancelTextPos.width = 167;
		m_vCancelTextPos.height = 35;
		
		
		if(m_pTitleStyle != null) {
			m_pTitleStyle.font = CUICommon.GetFont("1_TW_1");
			CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle,MutiLanguage.GetCurLanguage());
		}
		if(m_pTextStyle != null) {
			m_pTextStyle.font = CUICommon.GetFont("1_TW_1");
			CUICommon.ReplaceGUIStyleFont(ref m_pTextStyle,MutiLanguage.GetCurLanguage());
		}
		
		m_pButtonStyle = new GUIStyle(m_Skin.GetStyle("CommonBtn"));
		if(m_pButtonStyle != null) {
			m_pButtonStyle.font = CUICommon.GetFont("1_TW");
			CUICommon.ReplaceGUIStyleFont(ref m_pButtonStyle,MutiLanguage.GetCurLanguage());
		}
		
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	/// <summary>
	/// Undoes Initalize once the dialog is hidden: clears fonts and loaded assets, restores the
	/// default styles and lets Resources.UnloadUnusedAssets free what is no longer referenced.
	/// </summary>
	void Uninitalize() {
		m_tBackground = null;
		m_pTitleStyle.font = null;
		m_pTextStyle.font = null;
		m_pButtonStyle.font = null;
		m_Skin = null;
		m_tMask = null;
		m_pTitleStyle = m_pDefaultTitleStyle;
		m_pTextStyle = m_pDefaultTextStyle;
		Resources.UnloadUnusedAssets();
		if(m_caller!=null)
		{
			m_caller.SendMessage("OnRecordInfoDialogClose", SendMessageOptions.DontRequireReceiver);
			m_caller = null;
		}
	}
	
	// Use this for initialization
	void Start () {
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
		// The phase check runs before the timer is advanced, so Display or Hide is entered on the
		// frame after the fade timer reaches its term.
		switch(m_state)
		{
		case State.Hide:
			break;
		case State.Delay:
			if(Time.realtimeSinceStartup > m_fActiveTime)
			{
				m_state = State.FadeIn;
				m_fFadeTimer = 0f;
				
				Initalize();
			}
			break;
		case State.FadeIn:
			if(m_fFadeTimer >= m_fFadeTerm)
			{
				m_state = State.Display;
			}
			break;
		case State.Display:
			break;
		case State.FadeOut:
			if(m_fFadeTimer >= m_fFadeTerm)
			{
				m_state = State.Hide;
				Uninitalize();
				if(null!=m_fnOnInactivated) m_fnOnInactivated(m_iResult);
			}
			break;
		}
		// Advances the fade by real time since the last frame, clamps it to the term and updates
		// the alpha used by OnGUI; Initalize and Start reset m_fLastRealTime so the first step is
		// not oversized.
		if (m_fFadeTimer < m_fFadeTerm)
		{
		  m_fFadeTimer += (Time.realtimeSinceStartup - m_fLastRealTime);
		  if(m_fFadeTimer >= m_fFadeTerm)
		    m_fFadeTimer = m_fFadeTerm;

		  m_FadeColor.a = _FadeFactor();
		}
 
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	void OnGUI () {
		// Nothing is drawn while hidden or waiting, so during Delay the dialog takes no clicks.
		if(m_state == State.Hide || m_state == State.Delay)	return;
		
		if(m_Skin) {
			GUI.skin = m_Skin;
		}
		
		GUI.depth = m_iGUIDepth;
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.color = m_FadeColor;
		if(CUICommon.m_bMark) GUI.DrawTexture(m_rMaskRect,m_tMask);
		CUICommon.DrawTexture(m_tBackground,m_vBackgroundPos);

		CUICommon.DrawLabel(m_vTitlePos,m_sTitle,m_pTitleStyle);

		if(m_bUseDynamicFont)
			CUICommon.DrawLabelWithDynamicFont(m_vContentPos,m_sContent,m_pTextStyle);
		else
			CUICommon.DrawLabel(m_vContentPos,m_sContent,m_pTextStyle);
		
		
		if(m_sSave!=null && m_sSave!=string.Empty)
			if(GUI.Button(m_vSaveTextPos,m_sSave,m_pButtonStyle)) {
				// A press counts only after the guard time and only in Display, so clicks during a
				// fade or a second press while fading out change nothing.
				if(Time.realtimeSinceStartup > m_fExpiredActiveTime)
				{
					if(m_state == State.Display) {
						m_state = State.FadeOut;
						m_fFadeTimer = 0f;
						m_iResult = 1;
						PlaySound.PlayGlobalSound("ui_retune_01");
					}
				}
			}
		if(m_sLoad!=null && m_sLoad!=string.Empty)
			if(GUI.Button(m_vLoadTextPos,m_sLoad,m_pButtonStyle)) {
				if(Time.realtimeSinceStartup > m_fExpiredActiveTime)
				{
					if(m_state == State.Display) {
						m_state = State.FadeOut;
						m_fFadeTimer = 0f;
						m_iResult = 2;
						PlaySound.PlayGlobalSound("ui_retune_01");
					}
				}
			}
		if(m_sCancel!=null && m_sCancel!=string.Empty)
			if(GUI.Button(m_vCancelTextPos,m_sCancel,m_pButtonStyle)) {
				if(Time.realtimeSinceStartup > m_fExpiredActiveTime)
				{
					if(m_state == State.Display) {
						m_state = State.FadeOut;
						m_fFadeTimer = 0f;
						m_iResult = 0;
						PlaySound.PlayGlobalSound("ui_retune_01");
					}
				}
			}
		// A full-screen, unstyled button drawn after the dialog's own buttons takes clicks that
		// land elsewhere on the canvas.
		GUI.Button(m_rMaskRect,string.Empty,GUIStyle.none);
	}
	
	/// <summary>
	/// Alpha is 1 outside fades; with a 0.5 term and 0.2 elapsed it is 0.4 fading in and 0.6 fading
	/// out.
	/// </summary>
	float _FadeFactor() {
		if(m_state != State.FadeIn && m_state != State.FadeOut || m_fFadeTerm == 0f) {
			return 1f;
		}
		else {
			float fFactor = m_fFadeTimer/m_fFadeTerm;
			return m_state == State.FadeIn ?  fFactor : 1f-fFactor;
		}
	}
	
	/// <summary>
	/// Starts a fade-out with result 0 from any visible or pending phase, so the callback still
	/// runs; when already hidden it does nothing and no callback fires.
	/// </summary>
	void _Close() {
		if (State.Hide == m_state)
			return;
		m_state = State.FadeOut;
		m_fFadeTimer = 0f;
		m_iResult = 0;
	}
	
	bool _Popup(string title,
		string text,
		GUIStyle titleStyle,
		GUIStyle textStyle,
		string save_btn_text,
		string load_btn_text,
		string cancel_btn_text,
		System.Action<int> fnCallback
		) {
		// A new Popup replaces any texts and callback still pending, and the earlier callback is
		// not called.
		m_sTitle = title;
		m_sContent = text;
		m_sSave = save_btn_text;
		m_sLoad = load_btn_text;
		m_sCancel = cancel_btn_text;
		m_fnOnInactivated = fnCallback;
		
		
		m_pTitleStyle = titleStyle==null? m_pDefaultTitleStyle : titleStyle;
		m_pTextStyle = textStyle==null? m_pDefaultTextStyle : textStyle;
	
		// With the default delay of 0 the dialog appears on the next Update, and buttons respond
		// one second after that.
		m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
		m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
		m_state = State.Delay;
		m_iResult = 0;
		// Dynamic font is reset on every Popup, so UseDynamicFont must be called after Popup for
		// it to take effect.
		m_bUseDynamicFont = false;
		return true;
	}
	
	bool _IsVisible() {
		return m_state != State.Hide && m_state != State.Delay;
	}
	
	public static bool Popup(
		string title,
		string text,
		string save_btn_text,
		string load_btn_text,
		string cancel_btn_text,
		System.Action<int> fnCallback
		) {
		return Instance._Popup(title,text,null,null,save_btn_text, load_btn_text, cancel_btn_text,fnCallback);
	}
	
	public static bool Popup(
		string title,
		string text,
		string save_btn_text,
		string load_btn_text,
		string cancel_btn_text,
		System.Action<int> fnCallback,
		GameObject caller
		) {
		m_caller = caller;
		return Instance._Popup(title,text,null,null,save_btn_text, load_btn_text, cancel_btn_text, fnCallback);
	}
	
	
	public static bool Popup(
		string title,
		string text,
		GUIStyle titleStyle,
		GUIStyle textStyle,
		string save_btn_text,
		string load_btn_text,
		string cancel_btn_text,
		System.Action<int> fnCallback
		) {
		return Instance._Popup(title,text,titleStyle,textStyle,save_btn_text, load_btn_text, cancel_btn_text,fnCallback);
	}
	
	public static bool Popup(
		string title,
		string text,
		TextAnchor textAnchor,
		string save_btn_text,
		string load_btn_text,
		string cancel_btn_text,
		System.Action<int> fnCallback
		) {
		CUIiCloudDialog instance = Instance;
		// Works on a copy so the chosen alignment does not change the shared default text style.
		GUIStyle textStyle = new GUIStyle(m_pDefaultTextStyle);
		textStyle.alignment = textAnchor;
		
		return Instance._Popup(title,text,null,textStyle,save_btn_text, load_btn_text, cancel_btn_text,fnCallback);
	}
	
	public static void Close() {
		Instance._Close();
	}
	
	public static bool IsVisible()	{
		return Instance._IsVisible();
	}
}
