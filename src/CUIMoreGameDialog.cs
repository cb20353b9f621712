/*
 * Shows a full-screen "more games" panel drawn with immediate-mode GUI, through one lazily created
 * instance whose state lives in static fields. PopUp arms a Delay state. Update then loads the
 * skin, textures and entry list, fades in on real time and holds in Display; after _Close it fades
 * out and unloads unused assets. OnGUI draws the panel in every state after Delay, but its buttons
 * act only in Display, where an entry opens its link and may grant a one-time reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CUIMoreGameDialog : MonoBehaviour {
	/// <summary>
	/// States run in this order: Hide, then Delay (set by PopUp), FadeIn once the delay passes,
	/// Display when the fade completes, FadeOut after _Close, and back to Hide.
	/// </summary>
	private enum State {
		Hide = 0,
		Delay,
		FadeIn,
		Display,
		FadeOut
	}

	private static CUIMoreGameDialog m_Instance;

	/// <summary>
	/// Creates the host object and component on first use. Unity's null check also treats a
	/// destroyed component as null, so a destroyed instance is replaced, reusing the host object if
	/// it still exists.
	/// </summary>
	public static  CUIMoreGameDialog  Instance {
		get {
			
			if (m_Instance == null)
			{
				if (m_ObjAttached == null) {
					m_ObjAttached = new GameObject ("MoreGameDialogObj");
				}

				m_Instance = m_ObjAttached.AddComponent<CUIMoreGameDialog > ();
			}
			return m_Instance;
		}
	}
	private static GameObject 	m_ObjAttached;
	private static State 	m_State 	= State.Hide;

	private static GUISkin m_Skin = null;

	/// <summary>
	/// Unity draws lower GUI.depth values on top, so a value this close to int.MinValue keeps the
	/// panel above other OnGUI scripts.
	/// </summary>
	private static int m_iGUIDepth	= -2147483647 + 5;

	private static GUIStyle     m_pTitleStyle = new GUIStyle();
	private static GUIStyle     m_pContentStyle = new GUIStyle();

	private static List<CMoreGame> m_listMoreGame	= new List<CMoreGame>();

	/// <summary>
	/// Seconds of real time between PopUp and the start of the fade-in; zero means the next Update
	/// starts fading.
	/// </summary>
	private static float 		m_fDefaultDelayTerm = 0.0f;
	private static float 		m_fDelayTerm 	    = m_fDefaultDelayTerm;
	private static float 		m_fActiveTime 		= 0.0f;
	private static float 		m_fExpiredActiveTerm= 2.0f;
	private static float 		m_fExpiredActiveTime= 0.0f;
	/// <summary>
	/// m_fFadeTimer counts from 0 up to m_fFadeTerm during each fade; starting it at the term means
	/// no fade runs until a state change resets it.
	/// </summary>
	private static float 		m_fFadeTerm 		= 1.0f;
	private static float 		m_fFadeTimer 		= m_fFadeTerm;
	private static float 		m_fLastRealTime = 0.0f;

	private static Color    m_FadeColor         = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	// Draw area info
	private static Rect     m_rMaskRect         = new Rect (0.0f,0.0f, 1024.0f, 768.0f);
	private static Rect     m_vBackgroundPos    = new Rect (0.0f, 0.0f, 1024.0f, 768.0f);
	private static Texture  m_tBackground       = null;
	private static Texture  m_tBackButtonBackground = null;
	private static Rect     m_rBackButton	    = new Rect (822.0f, 122.0f, 74.0f, 74.0f);
	private static Rect     m_rTitleRect        = new Rect (20.0f, 166.0f, 1024f, 28.0f);

	private static GameObject m_caller = null;


	/// <summary>
	/// Static fields outlive the component, so the references held in them are dropped here; Awake
	/// rebuilds the two styles if they were nulled.
	/// </summary>
	private void OnDestroy() {
		m_Skin                  = null;
		
		m_pTitleStyle			= null;
		m_pContentStyle			= null;
		
		m_listMoreGame.Clear ();
		
		m_tBackground			= null;
		m_tBackButtonBackground	= null;
		MRelease.ClearAllObjectPoint(this);
	}

	void Awake() {
		// The styles come from static initializers, but OnDestroy sets them to null, so a later
		// instance has to recreate them here.
		if (m_pTitleStyle == null) {
			m_pTitleStyle		= new GUIStyle();
		}
		m_pTitleStyle.alignment	= TextAnchor.UpperCenter;
		m_pTitleStyle.normal.textColor = new Color (1.0f, 0.8039216f, 0, 1);	// #FFCD00
		m_pTitleStyle.stretchWidth = false;
		m_pTitleStyle.stretchHeight= true;
		
		if (m_pContentStyle == null) {
			m_pContentStyle		= new GUIStyle();
		}
		m_pContentStyle.alignment	= TextAnchor.UpperCenter;
		m_pContentStyle.normal.textColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);	// White
		m_pContentStyle.wordWrap			= true;
		m_pContentStyle.stretchWidth = false;
		m_pContentStyle.stretchHeight= true;
	}

	/// <summary>
	/// Fonts are assigned here, after Awake has configured the styles, and then swapped for the
	/// current language.
	/// </summary>
	void Start () 
	{
		if (m_pContentStyle != null) {
			m_pContentStyle.font    = CUICommon.GetFont ("0_TW");
			CUICommon.ReplaceGUIStyleFont(ref m_pContentStyle,  MutiLanguage.GetCurLanguage());
		}
		if (m_pTitleStyle != null) {
			m_pTitleStyle.font	= CUICommon.GetFont ("1_TW_1");
			CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle,   MutiLanguage.GetCurLanguage());
		}

		// Seeds the timestamp so the first fade step uses a real frame delta rather than the whole
		// time since startup.
		m_fLastRealTime = Time.realtimeSinceStartup;


	}
	
	private void     _AddMoreGame(int iRow, int iCol, int iReward, string sStyle, string sLabel, string sURL) {
		CMoreGame acMoreGame	= new CMoreGame ();
		acMoreGame.SetRect (iRow, iCol);
		acMoreGame.m_iReward	= iReward;
		acMoreGame.m_sStyle		= sStyle;
		acMoreGame.m_sLabel		= sLabel;
		acMoreGame.m_sURL		= sURL;
		m_listMoreGame.Add(acMoreGame);
	}
	
	/// <summary>
	/// Runs once per showing, when Delay ends.
	/// </summary>
	private void Initalize() {
		m_Skin				= Resources.Load ("Common/DialogSkin", typeof(GUISkin)) as GUISkin;
		
		m_tBackground			= Resources.Load ("Common/K2_14_01_p1", typeof(Texture)) as Texture;
		// Centres the background in the 1024×768 GUI space; an 800×600 texture lands at (112, 84).
		if (m_tBackground != null)
		{
			m_vBackgroundPos.x = (1024 - m_tBackground.width) * 0.5f;
			m_vBackgroundPos.y = (768 - m_tBackground.height) * 0.5f;
			m_vBackgroundPos.width = m_tBackground.width;
			m_vBackgroundPos.height= m_tBackground.height;	
		}
		m_tBackButtonBackground	= Resources.Load ("Common/k2_03_p21_2", typeof(Texture)) as Texture;
		
		m_rTitleRect.width	= m_vBackgroundPos.width;
		// Cleared first so that repeated showings do not append duplicate entries.
		m_listMoreGame.Clear ();
		_AddMoreGame (1, 1, 5, "Knight", CommonData.UIContent (209001),     CommonData.sMoreGame_K1);
		_AddMoreGame (2, 1, 5, "M2Facebook", CommonData.UIContent (209003), CommonData.sFacebook);
		_AddMoreGame (3, 1, 5, "M2Main", CommonData.UIContent (209004),     CommonData.sMainPage);
		_AddMoreGame (1, 2, 5, "ISFacebook", CommonData.UIContent (209005),     CommonData.sISMainPage);

		// Re-seeded after loading so the time spent loading is not counted as fade progress in
		// this frame's fade step.
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	private void Uninitalize() {
		Resources.UnloadUnusedAssets ();
	}
	
	void Update () 
	{
		switch (m_State) {
		case State.Hide:
			break;

		case State.Delay:
			// m_fActiveTime comes from _PopUp; the fade timer is reset before loading so the
			// fade-in starts at alpha 0.
			if (Time.realtimeSinceStartup > m_fActiveTime) {
				m_State		= State.FadeIn;
				m_fFadeTimer= 0.0f;
				Initalize();
			}	
			break;

		case State.FadeIn:
			if (m_fFadeTimer >= m_fFadeTerm) {
				m_State		= State.Display;	
			}		
			break;

		case State.Display:
			break;

		case State.FadeOut:
			// The timer reached the term in an earlier Update while the state was still FadeOut,
			// so alpha is already 0 when the state becomes Hide.
			if (m_fFadeTimer >= m_fFadeTerm) {
				m_State		= State.Hide;
				Uninitalize();	
			}
			break;
		}

		// Fade Effect Controlling...
		if (m_fFadeTimer < m_fFadeTerm) {
			// Advances by the real time elapsed since the previous Update, so fades ignore
			// Time.timeScale. The timer is clamped so the last step lands exactly on full or zero
			// alpha.
			m_fFadeTimer	+= (Time.realtimeSinceStartup - m_fLastRealTime);
			if (m_fFadeTimer >= m_fFadeTerm) {
				m_fFadeTimer = m_fFadeTerm;
			}
	
			m_FadeColor.a= _FadeFactor ();
		}

		m_fLastRealTime = Time.realtimeSinceStartup;

	}

	/// <summary>
	/// Returns 1 outside fades, and also when the term is zero so it never divides by it. Otherwise
	/// it returns the fraction done, reversed for FadeOut: with a 1 s term, 0.25 s in gives 0.25
	/// fading in and 0.75 fading out.
	/// </summary>
	private float _FadeFactor() {
		if ((m_State != State.FadeIn && m_State != State.FadeOut) || m_fFadeTerm == 0.0f) {
			return 1.0f;
		}
		
		float   t	= m_fFadeTimer / m_fFadeTerm;
		return m_State == State.FadeIn ? t : 1.0f - t;
	}

	private bool _IsActive() {
		return m_State == State.Display;
	}
	
	void OnGUI ()
	{
		// Nothing is drawn before the fade-in starts or after the fade-out ends.
		if (m_State == State.Hide || m_State == State.Delay) {
			return;
		}

		if (m_Skin)
		{
			GUI.skin	= m_Skin;
		}
		
		GUI.matrix	= CUICommon.GUIMatrix;
		GUI.color	= m_FadeColor;
		
		GUI.depth  = m_iGUIDepth;

		GUI.DrawTexture(m_vBackgroundPos, m_tBackground);

		// The back-button backdrop extends 24 px on every side, so the 74 px button gets a 122 px
		// backdrop at (798, 98).
		GUI.DrawTexture(new Rect(m_rBackButton.x-24, m_rBackButton.y-24, 
	                         m_rBackButton.width+48, m_rBackButton.height+48), m_tBackButtonBackground);
		
		// GUI.Button is evaluated first so the button still handles the click, but it closes the
		// panel only once it is fully shown.
		if (GUI.Button(m_rBackButton, string.Empty, "CloseButton") && _IsActive()){
			_Close();
		}

		// Draw Title
		CUICommon.DrawLabel (m_rTitleRect, CommonData.UIContent (209000), m_pTitleStyle);

		foreach (CMoreGame i in m_listMoreGame) {	
			if (GUI.Button(i.m_rRect, string.Empty, i.m_sStyle) && _IsActive()) {	
				ServerInterface.OpenURL (i.m_sURL);
				// The reward goes only to a logged-in account, once per entry style, tracked by a
				// stored "MoreGame"+style key.
				if(CAccount.isLoggedIn && !MPlayerPrefab.HasKey("MoreGame"+i.m_sStyle))
				{
					// A temporary player object loads, credits and saves the player data and is
					// then destroyed.
					GameObject obj = new GameObject("LoadPlayer");
					CMainPlayer _cPlayer = obj.AddComponent<CMainPlayer>(); 
					if(_cPlayer)
					{
						_cPlayer.LoadData();
						_cPlayer.AddDiamond (i.m_iReward); 
						_cPlayer.SaveExpMoneyData();
						var htmlStr = CUIPrompt.GetHTML(4006).Replace("%DIAMOND","5");
						CUIPrompt.Popup(htmlStr); 
					}
					Destroy(obj);

					// The key is written even if no player component was obtained, so that entry
					// never rewards again.
					MPlayerPrefab.SetInt("MoreGame"+i.m_sStyle, 1);
					MPlayerPrefab.Save();
				}
			}
					
			CUICommon.DrawLabel (i.m_rLabelRect, i.m_sLabel, m_pContentStyle);
		}

		// Click on background to close this panel
		GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
	}

	/// <summary>
	/// Starts the fade-out and notifies the caller passed to PopUp. DontRequireReceiver avoids an
	/// error when the caller has no handler, and clearing the caller prevents a second
	/// notification.
	/// </summary>
	private void _Close() {
		m_State		= State.FadeOut;
		m_fFadeTimer= 0.0f;

		if (m_caller != null) {
			m_caller.SendMessage("OnMoreGameDialogClose", SendMessageOptions.DontRequireReceiver);
			m_caller	= null;
		}
	}

	private bool _PopUp() {

		// Update leaves Delay once real time passes m_fActiveTime; this method always returns
		// true.
		m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
		m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;

		m_State		= State.Delay;
		return true;
	}

	public static bool PopUp() {
		return Instance._PopUp();
	}

	public static bool PopUp(GameObject caller) {
		m_caller	= caller;
		return Instance._PopUp();
	}


}
