/*
 * Shows one modal pop-up window at a time, filled with HTML text taken either from a `prompt`
 * entry in a shared XML document or from a string supplied by the caller. A Popup call stores the
 * HTML and enters Delay. Update then moves the state through FadeIn, Display, FadeOut and Hide
 * using real time, loads textures when fade-in begins, and releases them before calling the close
 * callback. OnGUI draws the window with the current fade colour and slide offset, and places an
 * invisible full-screen button over it. That button either finishes the running score count or
 * starts fade-out. All state is static, so the lazily created single instance and the static
 * helpers share it, including the reward helpers that grant rewards, build HTML and open the
 * window.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

// popup prompt window
public class CUIPrompt : MonoBehaviour
{

    /// <summary>
    /// When true, OnGUI also draws the test buttons from _OnTestGUI, and they only respond while
    /// the window is hidden.
    /// </summary>
    public bool m_bTestMode = false;
    public int m_iTestPromptID = 0;
	/// <summary>
	/// A non-empty value makes both test buttons pop up this HTML instead of the entry
	/// m_iTestPromptID.
	/// </summary>
	public string m_sTestHTML = string.Empty;

	//==============

	private static int m_iGUIDepth = -2147483643;

    /// <summary>
    /// Added to every drawn position; _updateSliding changes it only while a fade is running.
    /// </summary>
    private static Vector2 m_vSlideOffeset = new Vector2(0f, 0f);
    private static float m_fSlideScale = 1f;
    /// <summary>
    /// Entrance motion. Of these modes, only _ScoreMode chooses one (TopBottom), and _updateSliding
    /// sets the mode back to None once the slide completes.
    /// </summary>
    private enum SlideMode
    {
        None = 0,
        TopBottom,
        BottomTop,
        LeftRight,
        RightLeft,
        FrontBack,
        BackFront,
    }
    private static SlideMode m_slideMode = SlideMode.None;

	/// <summary>
	/// Tag i is replaced in the HTML by result i; the two lists are paired by position.
	/// </summary>
	private static ArrayList m_listScoreRollingTag = null;
	private static ArrayList m_listScoreRollingResult = null;
	/// <summary>
	/// Index of the entry currently counting up; -1 means no count is running.
	/// </summary>
	private static int m_iScoreRollingIndex = -1;
	/// <summary>
	/// Value currently shown for that entry. It starts at 0 for the first entry and at -20 for each
	/// later one, and negative values are shown as blank, which gives a pause before counting
	/// starts.
	/// </summary>
	private static int m_iScoreRollingNum = -1;
	private static float m_fTimerScoreRolling = 0f;
	/// <summary>
	/// One count step happens each time more than 0.01 s of real time has built up, so there is at
	/// most one step per Update.
	/// </summary>
	private static float m_fTimerScoreRollingMax = 0.01f;
	/// <summary>
	/// The untouched template. Each count step starts again from it, so the tags are still there to
	/// replace.
	/// </summary>
	private static string m_sHTML_backup = null;

    private static Vector2 m_vBackgroundPos = new Vector2(0f, 0f);
    private static Texture m_tBackground = null;
    private static Texture m_tMask = null;

	private static Rect m_rMaskRect = new Rect(0, 0, 1024, 768);
	private static Rect m_rLayoutRect = new Rect(0, 0, 1024, 768);
    /// <summary>
    /// The H padding is used with the horizontal background and the V padding with the score
    /// layout. For example, an 800-wide background with padding x 168 gives a layout width of 800 -
    /// 2*168 = 464.
    /// </summary>
    private static Vector2 m_vLayoutAreaPaddingH = new Vector2(168f, 152f);
    private static Vector2 m_vLayoutAreaPaddingV = new Vector2(80f, 100f);
    /// <summary>
    /// Swapped by _ScoreMode and set back to the H values by Uninitalize.
    /// </summary>
    private static Vector2 m_vLayoutAreaPadding = m_vLayoutAreaPaddingH;
    private static Vector2 m_vLayoutAreaOffsetH = new Vector2(0, 0);
    private static Vector2 m_vLayoutAreaOffsetV = new Vector2(0, 40);
    private static Vector2 m_vLayoutAreaOffset = m_vLayoutAreaOffsetH;

	private static string m_sBackgroundH = "Common/K2_14_01_p1";
	private static string m_sBackgroundV = "Common/k2_09_p6";
	private static string m_sBackground = m_sBackgroundH;
	/// <summary>
	/// Points at CommonData's document object itself, so changes made here (such as LoadXml in the
	/// test GUI) also change what CommonData sees.
	/// </summary>
	private static XmlDocument m_xmlDoc = null;

	private static XmlNode m_xmlBottomNode = null;
    /// <summary>
    /// Its y is set in Initalize so that its bottom edge matches the bottom of the layout rect.
    /// </summary>
    private static Rect m_rBottomTextRect = new Rect(0f, 0f, 1024f, 50f);
	private static Texture m_tBack = null;
	private static string m_sHTML="";

	// prompt backround effect
	private static float m_fDefaultDelayTerm = 0f;
    /// <summary>
    /// Nothing resets it after a pop-up closes, so a value set through fDelayTime applies to every
    /// later pop-up until it is set again.
    /// </summary>
    private static float m_fDelayTerm = m_fDefaultDelayTerm;
	private static float m_fActiveTime = 0f;
	/// <summary>
	/// Clicks are ignored until this many seconds after Delay ends; with the 1 s fade, that is
	/// about 1 s into Display.
	/// </summary>
	private static float m_fExpiredActiveTerm = 2f;
	private static float m_fExpiredActiveTime = 0f;

    /// <summary>
    /// IDs of prompt.xml entries.
    /// </summary>
    public enum EType
    {
        LevelHint = 2,
    }

	private enum State
    {
		Hide = 0,
		Delay,
		FadeIn,
		Display,
		FadeOut
    };

	private static float m_fFadeTerm = 1f;
	/// <summary>
	/// Starts full, so no fade runs until a state change sets it back to 0.
	/// </summary>
	private static float m_fFadeTimer = m_fFadeTerm;
	/// <summary>
	/// Uses realtimeSinceStartup, so the fades and the count keep running even when Time.timeScale
	/// is 0.
	/// </summary>
	private static float m_fLastRealTime = 0f;
	private static Color m_FadeColor = new Color(1f, 1f, 1f, 1f);

	private static float m_fButtonFadeTerm = 1f;
	private static float m_fButtonFadeTimer = 0f;
	/// <summary>
	/// Each full button-fade term flips this, and that turns the bottom text's pulse between fading
	/// out and fading in.
	/// </summary>
	private static bool m_bButtonFade = true;
	private static Color m_ButtonFadeColor = new Color(1f, 1f, 1f, 1f);


	private static State m_state = State.Hide;
	/// <summary>
	/// Called once after fade-out ends; each new pop-up replaces it.
	/// </summary>
	private static Action m_fnOnInactivated = null;
    public static bool IsActive
    {
        // Already true during Delay, before anything is drawn.
        get { return m_state != State.Hide; }
    }
    public static float fDelayTime {
		set
		{
			m_fDelayTerm=value;
		}
	}

	private static CUIPrompt m_Instance=null;
	private static GameObject m_ObjAttached=null;
	/// <summary>
	/// The first access creates a "PromptObj" GameObject and adds this component. Awake then also
	/// registers the new component as m_Instance.
	/// </summary>
	public static CUIPrompt Instance
	{
		get
		{
			if(m_Instance ==null)
			{
				if(m_ObjAttached==null)
					m_ObjAttached = new GameObject("PromptObj");
				m_Instance=m_ObjAttached.AddComponent<CUIPrompt>();
			}
			return m_Instance;
		}
	}

    /// <summary>
    /// The XML node and the mask are kept in static fields, so they are looked up and loaded only
    /// once even if the component is created again.
    /// </summary>
    private void Awake()
    {
		m_Instance=this;
		m_ObjAttached=this.gameObject;

		if(m_xmlDoc==null)
		{
            m_xmlDoc = CommonData.m_xmlDoc;
			m_xmlBottomNode=m_xmlDoc.SelectSingleNode("root/bottom");
		}

		if(m_tMask==null)
		{
			m_tMask = (Resources.Load("Common/alpha_50",typeof(Texture)) as Texture);
		}
    }

    /// <summary>
    /// Runs when Delay ends and loads the background only if none is loaded. For an 800x600
    /// background with H padding, the position is (112,84) and the layout is x=280, y=236, w=464,
    /// h=296. The bottom text y is then 236+296-50=482, or 422 while a count is pending. The
    /// centring uses integer division, so an odd leftover is truncated.
    /// </summary>
    private void Initalize()
    {
		if(m_tBackground==null)
		{
			// Unity's implicit Object-to-bool test makes this false when the load fails, and then
			// the layout rect keeps its earlier values.
			if(m_tBackground=Resources.Load(m_sBackground, typeof(Texture)) as Texture)
			{
				m_vBackgroundPos.x = (1024 - m_tBackground.width) / 2;
				m_vBackgroundPos.y = (768 - m_tBackground.height) / 2;
				m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                m_rLayoutRect.width = m_tBackground.width - 2f * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = m_tBackground.height - 2f * m_vLayoutAreaPadding.y;
				m_rBottomTextRect.y = m_rLayoutRect.y+m_rLayoutRect.height-m_rBottomTextRect.height;
				if(m_iScoreRollingIndex != -1)
				{
					m_rBottomTextRect.y-=60f;
				}
				m_fLastRealTime = Time.realtimeSinceStartup;
			}
		}
		if(m_tBack==null)
		{
			m_tBack=Resources.Load("Common/k2_10_p10") as Texture;
		}
    }

    /// <summary>
    /// Sets the layout back to horizontal and drops both textures, so the next Initalize reloads
    /// whichever background the next pop-up selects. The slide mode is left as it is.
    /// </summary>
    private void Uninitalize()
    {
		_ReleaseBackground ();
		m_sBackground = m_sBackgroundH;
		m_vLayoutAreaOffset = m_vLayoutAreaOffsetH;
		m_vLayoutAreaPadding = m_vLayoutAreaPaddingH;
		_ReleaseBack ();
		m_iScoreRollingIndex = -1;
		m_iScoreRollingNum = -1;
    }

	private void OnDestroy()
    {
		_ReleaseBackground ();
		_ReleaseBack ();
		MRelease.ClearAllObjectPoint (this);
    }


    // Use this for initialization
    void Start() {
		m_fLastRealTime = Time.realtimeSinceStartup;
    }


    // Update is called once per frame
    void Update() 
	{
		// Delay switches to FadeIn once m_fActiveTime has passed. FadeIn and FadeOut switch state
		// only after the fade timer below has filled, so each change takes effect one frame after
		// the timer fills.
		switch (m_state)
        {
			case State.Hide:
				break;
            case State.Delay:
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_state = State.FadeIn;
                    m_fFadeTimer = 0f;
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
                    // The callback runs after Uninitalize, so a pop-up opened from the callback
                    // keeps its own layout and rolling state.
                    Uninitalize();
                    if (m_fnOnInactivated != null)
                    {
                        m_fnOnInactivated();
                    }
				}
				break;
		}

		// Runs in every state; _updateRolling returns at once when no count is running.
		m_fTimerScoreRolling += Time.realtimeSinceStartup - m_fLastRealTime;
		if( m_fTimerScoreRolling > m_fTimerScoreRollingMax )
		{
			_updateRolling();
			m_fTimerScoreRolling = 0f;
		}

		// The timer wraps to 0 when it reaches the term, so this condition holds every frame and
		// the bottom text pulses without stopping.
		if( m_fButtonFadeTimer < m_fButtonFadeTerm )
		{
			m_fButtonFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
			if( m_fButtonFadeTimer >= m_fButtonFadeTerm )
			{
				m_fButtonFadeTimer = 0f;
				m_bButtonFade = ! m_bButtonFade;
			}

			m_ButtonFadeColor.a = _ButtonFadeFactor();
		}

        // The timer is clamped to the term and then stops. The slide is recalculated only during
        // this window.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
			}
			m_FadeColor.a=_FadeFactor();

			_updateSliding();
		}

        m_fLastRealTime = Time.realtimeSinceStartup;
	}

	// update score number text to html
	private void _updateRolling()
	{
		if( m_iScoreRollingIndex < 0 || m_iScoreRollingIndex >= m_listScoreRollingResult.Count )
		{
			return;
		}

		m_sHTML = m_sHTML_backup;
		string[] sScoreList = new string[m_listScoreRollingResult.Count];
		for( int i = 0; i < sScoreList.Length; i++ )
		{
			int iUpdatedNum = ( m_iScoreRollingIndex > i ) ? (int)m_listScoreRollingResult[i] : -1;
			if( m_iScoreRollingIndex == i )
			{
				iUpdatedNum = Math.Min( m_iScoreRollingNum, (int)m_listScoreRollingResult[i] );
			}

			sScoreList[i] = ( iUpdatedNum >= 0 ) ? iUpdatedNum.ToString() : string.Empty;
			if( m_listScoreRollingTag.Count > i && m_listScoreRollingTag[i].ToString() != string.Empty )
			{
				m_sHTML = m_sHTML.Replace(
							m_listScoreRollingTag[i].ToString(),
							sScoreList[i]
				);
			}
		}

		// When the current entry reaches its final value, the count moves to the next entry
		// starting at -20. After the last entry the index becomes -1, and m_sHTML keeps the fully
		// filled text.
		int iFinalNum = (int)m_listScoreRollingResult[m_iScoreRollingIndex];
		if( m_iScoreRollingNum >= iFinalNum )
		{
			m_iScoreRollingNum = iFinalNum;

			//wait for updating last one
			m_iScoreRollingNum = -20;

			//next one
			m_iScoreRollingIndex++;
			m_iScoreRollingIndex
				=(m_iScoreRollingIndex >= m_listScoreRollingResult.Count)
				? -1 : m_iScoreRollingIndex;

			if(iFinalNum!=0)
				PlaySound.PlayGlobalSound("ui_shop_buy");
		}
		else
		{
			// The count waits while the window is fading.
			if(m_state == State.FadeIn || m_state == State.FadeOut)
				return;
			// Large targets count in 1% steps. For example, a final value of 500 steps by 5 from
			// -20, so the blank pause lasts 4 ticks.
			if( iFinalNum > 100 )
				m_iScoreRollingNum += (int)( iFinalNum * 0.01f );
			else
				m_iScoreRollingNum++;
		}
	}

	/// <summary>
	/// The factor is 1 - 2*alpha, clamped at 0. Alpha 0 gives 1, alpha 0.25 gives 0.5, and alpha
	/// 0.5 or more gives 0, so the slide ends halfway through fade-in. After the mode returns to
	/// None, the offset keeps its last value, which is 0 for TopBottom.
	/// </summary>
	private void _updateSliding()
	{
		m_fSlideScale = 1f;
        float fSlideFactor = 1f - m_FadeColor.a * 2f;
        fSlideFactor = (fSlideFactor < 0f) ? 0f : fSlideFactor;

		switch(m_slideMode)
		{
			case SlideMode.TopBottom:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = -m_tBackground.height * fSlideFactor;
				break;

			case SlideMode.BottomTop:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = m_vBackgroundPos.y + m_tBackground.height * fSlideFactor;
				break;

			case SlideMode.LeftRight:
                m_vSlideOffeset.x = m_vBackgroundPos.x - m_tBackground.width * fSlideFactor;
                m_vSlideOffeset.y = 0f;
				break;

			case SlideMode.RightLeft:
                m_vSlideOffeset.x = m_vBackgroundPos.x + m_tBackground.width * fSlideFactor;
                m_vSlideOffeset.y = 0f;
				break;

			case SlideMode.FrontBack:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = 0f;
                m_fSlideScale = fSlideFactor * 500f;
				m_fSlideScale = (m_fSlideScale < 1f) ? 1f : m_fSlideScale;
				break;

			case SlideMode.BackFront:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = 0f;
                m_fSlideScale = (1f - fSlideFactor) * 0.3f;
				m_fSlideScale = (m_fSlideScale > 1f) ? 1f : m_fSlideScale;
				break;
		}

        // Plays the sound once, at the moment the slide finishes.
        if (m_slideMode != SlideMode.None && fSlideFactor <= 0f)
        {
            m_slideMode = SlideMode.None;
            PlaySound.PlayGlobalSound("impact_hammer_02");
        }
	}

	void OnGUI()
    {
        if (m_bTestMode)
        {
            _OnTestGUI();
        }

        // Nothing is drawn until Delay ends.
        if (m_state == State.Hide || m_state == State.Delay)
            return;

		// In Unity a lower GUI.depth is drawn in front, so this very negative value keeps the
		// window above other OnGUI output.
		GUI.depth = m_iGUIDepth;
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.color = m_FadeColor;

		if(CUICommon.m_bMark && m_tMask)
		{
			GUI.DrawTexture(m_rMaskRect,m_tMask);
		}

		// The extra texture appears only with the vertical background, 100 units to the left of
		// it.
		if(m_sBackground==m_sBackgroundV && m_tBack)
        {
			CUICommon.DrawTexture(m_tBack, m_vBackgroundPos + m_vSlideOffeset+(new Vector2(-100,0)), m_fSlideScale);
        }

		if(m_tBackground)
        {
			CUICommon.DrawTexture(m_tBackground, m_vBackgroundPos + m_vSlideOffeset, m_fSlideScale);
        }
		CUIHtml.DrawHTML(m_sHTML, m_rLayoutRect, m_vSlideOffeset);



		GUI.color = m_ButtonFadeColor;
		CUIHtml.DrawHTML(m_xmlBottomNode, m_rBottomTextRect, m_vSlideOffeset);
		// The empty full-screen button is drawn last and catches a click anywhere. Clicks count
		// only in Display and only after m_fExpiredActiveTime.
		if(
			GUI.Button(new Rect(0,0,1024,768),string.Empty,GUIStyle.none)
			&& Time.realtimeSinceStartup>m_fExpiredActiveTime
			&& m_state==State.Display
		)
		{
			// While an entry is counting, a click jumps it to its final value, and the next count
			// step moves on. Each remaining entry needs its own click or has to finish counting
			// before a click can close the window.
			if( m_iScoreRollingIndex != -1
				&& m_listScoreRollingResult.Count > m_iScoreRollingIndex
			)
			{
				m_iScoreRollingNum = (int)m_listScoreRollingResult[
					m_iScoreRollingIndex
				];
				return;
			}

			m_state = State.FadeOut;
			m_fFadeTimer = 0f;

            PlaySound.PlayGlobalSound("ui_retune_01");

		}
    }

	//////////////////////////////////////

	// test code
	private void _OnTestGUI()
	{
        if (m_state != State.Hide)
            return;

        // "Popup" uses a delay of 0, while "Popup Score" uses m_fDefaultDelayTerm and the score
        // layout.
        bool bPromptButton = GUI.Button(new Rect(100, 100, 200, 50), "Popup");
        bool bScoreButton = GUI.Button(new Rect(100, 200, 200, 50), "Popup Score");
        if (bPromptButton || bScoreButton)
        {
            fDelayTime = bPromptButton ? 0f : m_fDefaultDelayTerm;

            if (m_sTestHTML != string.Empty)
            {
                Popup(m_sTestHTML);
            }
            else
            {
                if (bScoreButton)
                {
                    _ScoreMode();
                }
                // Reloads the prompt table into the shared document, then calls Popup with bCheck
                // false, so the entry shows even if it was shown before.
                m_xmlDoc.LoadXml((Resources.Load("table/Resources/prompt") as TextAsset).text);
                m_xmlBottomNode = m_xmlDoc.SelectSingleNode("root/bottom");
                Popup(m_iTestPromptID, false);
            }
        }

		// The button label names the language it switches to, toggling between ENG and TW.
		string sTestLanguage=MutiLanguage.GetCurLanguage()=="ENG"?"TW":"ENG";
		if( GUI.Button(new Rect(100,300,200,50),"Switch language to "+sTestLanguage) )
		{
			MutiLanguage.SetCurLanguage(sTestLanguage);
		}
	}

	// prompt window effects
	private float _FadeFactor()
	{
		if( (m_state != State.FadeIn && m_state != State.FadeOut) || m_fFadeTerm == 0f)
		{
			return 1f;
		}

		float value = m_fFadeTimer/m_fFadeTerm;
		return ( m_state == State.FadeIn ) ? value : 1f-value;
	}


	/// <summary>
	/// When m_bButtonFade is true, alpha falls from 1 to 0 over the button term; when false, it
	/// rises.
	/// </summary>
	private float _ButtonFadeFactor()
	{
		if( m_fFadeTerm == 0f )
		{
			return 1f;
		}

		float value = m_fButtonFadeTimer/m_fButtonFadeTerm;
		return m_bButtonFade ? 1f-value : value;
	}




	/// <summary>
	/// With bCheck, the entry is shown only if no "Prompt_&lt;id&gt;" key exists, and the key is
	/// then stored, so each entry shows once until Reset. Without bCheck, it always shows and
	/// nothing is recorded. It returns false if the entry is missing or was already shown. The
	/// layout is not changed here.
	/// </summary>
	private bool _Popup(int iPromptID, Action fnCallback = null, bool bCheck = true)
    {
        if (!bCheck || !_HasKey(iPromptID))
        {
			XmlNode xmlNode = m_xmlDoc.SelectSingleNode("root/prompt[@id=" + iPromptID + "]");
			if(xmlNode!=null)
            {
                _Popup(_GetHTML(iPromptID), fnCallback);
                if (bCheck)
                {
                    MPlayerPrefab.SetInt("Prompt_" + iPromptID, 1);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Calling this while a window is open restarts it at Delay with the new HTML and replaces the
    /// pending callback.
    /// </summary>
    private bool _Popup(string sHTML, Action fnCallback = null)
    {
		m_sHTML=sHTML;
		m_sHTML_backup = sHTML;

		// With a delay of 0, clicks are accepted 2 s after this call.
		m_fActiveTime=Time.realtimeSinceStartup + m_fDelayTerm;
		m_fExpiredActiveTime=m_fActiveTime+m_fExpiredActiveTerm;

        m_fnOnInactivated = fnCallback;

		m_state = State.Delay;
		return true;
	}

    /// <summary>
    /// Deletes a shown-once key only when "id" is the first attribute of a `prompt` element;
    /// element and attribute names are compared case-insensitively.
    /// </summary>
    private void _Reset()
    {
        XmlNodeReader xmlNodeReader = new XmlNodeReader(m_xmlDoc);
        while (xmlNodeReader.Read())
        {
            if (xmlNodeReader.NodeType == XmlNodeType.Element && xmlNodeReader.Name.ToLower() == "prompt")
            {
                if (xmlNodeReader.MoveToNextAttribute() && xmlNodeReader.Name.ToLower() == "id")
                {
                    MPlayerPrefab.DeleteKey("Prompt_" + xmlNodeReader.Value);
                }
            }
        }
    }

	// gen html string
	private string _GetHTML(int iPromptID)
	{
		return CUIHtml.PrintHTML(m_xmlDoc.SelectSingleNode("root/prompt[@id="+iPromptID+"]"));
	}

    private static bool _HasKey(int iPromptID)
    {
        return MPlayerPrefab.HasKey("Prompt_" + iPromptID);
    }

	private static void _ScoreMode()
	{
		_ScoreMode( new ArrayList() );
	}


	/// <summary>
	/// Sets up the default tag order; the values in list fill these tags by position.
	/// </summary>
	private static void _ScoreMode( ArrayList list)
	{
		ArrayList tagList = new ArrayList();
		tagList.Add( "%SILVER" );
		tagList.Add( "%HONOR" );
		tagList.Add( "%EXP" );
		tagList.Add( "%PERFETCT" );
		tagList.Add( "%KILL_COUNT" );
		tagList.Add( "%MAX_COMBO" );
		_ScoreMode( list, tagList);
	}

    private static void _ReleaseBackground()
    {
        if( m_tBackground != null)
        {
			Resources.UnloadAsset(m_tBackground);
			m_tBackground=null;
        }
    }

	private static void _ReleaseBack()
    {
        if( m_tBack != null)
        {
			Resources.UnloadAsset(m_tBack);
			m_tBack=null;
        }
    }



	/// <summary>
	/// Drops the loaded background so that Initalize loads the vertical one (or the horizontal one
	/// in Lite). It also selects vertical padding and offset and the top-to-bottom slide, and
	/// starts counting at index 0. Every string-based Popup comes through here.
	/// </summary>
	private static void _ScoreMode(ArrayList list,ArrayList tagList)
    {
		// release background
		_ReleaseBackground ();

		m_sBackground = m_sBackgroundV;
		if (CommonData.Lite)
			m_sBackground = m_sBackgroundH;
		m_vLayoutAreaOffset = m_vLayoutAreaOffsetV;
		m_vLayoutAreaPadding = m_vLayoutAreaPaddingV;
		m_slideMode = SlideMode.TopBottom;

        PlaySound.PlayGlobalSound("effect_changeW_01");

		m_listScoreRollingTag = tagList;
		m_listScoreRollingResult = list;
		m_iScoreRollingIndex = 0;
	}

    // Public Method

    public static bool Popup(int iPromptID)
    {
		// Passes bCheck as true by default, so by-ID pop-ups show once.
		return Popup(iPromptID, null);
    }
    public static bool Popup(int iPromptID, Action fnCallback)
    {
		return Popup(iPromptID, fnCallback, true);
    }
    public static bool Popup(int iPromptID, bool bCheck)
    {
		return Popup(iPromptID, null, bCheck);
    }
    public static bool Popup(int iPromptID, Action fnCallback, bool bCheck)
    {
		return Instance._Popup(iPromptID, fnCallback, bCheck);
    }

    public static bool Popup(string sHTML)
    {
		return Popup(sHTML,null);
    }
    public static bool Popup(string sHTML,Action fnCallback)
    {
		// With an empty list the index is still set to 0: nothing counts, the bottom text is
		// raised, and a click closes the window straight away.
		return Popup(sHTML,fnCallback,new ArrayList());
    }
    public static bool Popup(string sHTML,Action fnCallback,ArrayList list)
    {
		_ScoreMode(list);
		return Instance._Popup(sHTML, fnCallback);
    }
	public static bool Popup(string sHTML,Action fnCallback,ArrayList list,ArrayList tag)
    {
		_ScoreMode(list,tag);
		return Instance._Popup(sHTML, fnCallback);
    }

    /// <summary>
    /// Clears every shown-once flag, so all prompt entries can pop up again.
    /// </summary>
    public static void Reset()
    {
        Instance._Reset();
    }

    public static bool HasKey(int iPromptID)
    {
        return _HasKey(iPromptID);
    }

	public static string GetHTML(int iPromptID)
	{
		return Instance._GetHTML(iPromptID);
	}

	public static void PopupReward( CMainPlayer player, int iRewardType, int iRewardValue )
	{
		PopupReward( player, iRewardType, iRewardValue, 10107 );
	}

	/// <summary>
	/// Type 1 uses template 6001, type 2 uses 6002, type 3 uses 6003, and type 8 looks up an item
	/// suit by iRewardValue. Types 9 and up look up an item by the type number itself. Any other
	/// type, or a missing table entry, leaves sHTML empty, yet the reward is still granted and the
	/// window still opens.
	/// </summary>
	public static void PopupReward( CMainPlayer player, int iRewardType, int iRewardValue, int iTitleID )
	{
		if( player == null )
		{
			return;
		}

		string sHTML = string.Empty;
        if(iRewardType==1)
        {
			sHTML = GetHTML( 6001 ).Replace(
				"%SILVER",
				iRewardValue.ToString()
			);
        }
        else if(iRewardType==2)
        {
			sHTML = GetHTML( 6002 ).Replace(
				"%HONOR",
				iRewardValue.ToString()
			);
        }
		else if(iRewardType==3)
        {
			sHTML = GetHTML( 6003 ).Replace(
				"%DIAMOND",
				iRewardValue.ToString()
			);
        }
		else if(iRewardType==8)
        {
			if(CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(iRewardValue))
			{
				ItemSuitTableEntry entry = CommonData.m_pItemSuitTable.m_mapEntry[iRewardValue];
				
				if(entry!=null)
				{
					sHTML = GetHTML( 6005 ).Replace(
						"%AchievementIcon",
						entry.m_sIcon
					);
					
					sHTML = sHTML.Replace(
						"%ItemName",
						CommonData.ItemSuitName( entry.m_iID )
					);
				}
			}
        }
		else if( iRewardType >= 9 )
        {
			if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(iRewardType))
			{
				ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[iRewardType];
				
				if(entry!=null)
				{
					sHTML = GetHTML( 6004 ).Replace(
						"%ItemIcon",
						player.GetRewardIconName( entry.m_iID, 1, true )
					);

					string sItemName = string.Empty;
					if( CommonData.m_pItemNameTable.m_mapEntry.ContainsKey( entry.m_iNameID ) )
					{
						sItemName = CommonData.m_pItemNameTable.m_mapEntry[entry.m_iNameID].m_sName;
					}
					
					sHTML = sHTML.Replace(
						"%ItemName",
						sItemName
					);
				}
			}
        }

		player.AddReward( iRewardType, iRewardValue );		
		
		// Swaps the default title text (UIContent 10107) in the HTML for the requested title.
		if( iTitleID != 10107 )
		{
			sHTML = sHTML.Replace(
				CommonData.UIContent(10107),
				CommonData.UIContent(iTitleID)
			);
		}
		
        // Goes through the string Popup path, so the score layout is used, with no values counted.
        Popup(sHTML);

        player.SaveExpMoneyData();
        MPlayerPrefab.Save();
	}

	public static void PopMultiReward(CMainPlayer player, Dictionary<int, int> reward, int title)
	{
		PopMultiReward( player, reward, CommonData.UIContent( title ) );
	}
	/// <summary>
	/// Template 4100 receives the title in a yellow font tag and one line per reward. Types 1, 2
	/// and 3 add money, friend points and diamonds; each is saved right away. Types above 9 are
	/// items, and other types are skipped without a line.
	/// </summary>
	public static void PopMultiReward(CMainPlayer player, Dictionary<int, int> reward, string title)
	{
        string sHTML = GetHTML(4100).Replace("%TITLE", "<font face=\"1_ENG\" color=\"#FFFF00\">" + title + "</font>");
        string sContent = string.Empty;

        foreach (KeyValuePair<int, int> kv in reward)
        {
            int iType = kv.Key;
            int iValue = kv.Value;
            if( iType == 1 )
            {
                player.AddGameMoney(iValue);
                player.SaveExpMoneyData();
                sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0008' /> <space/> "
                        + CommonData.UIContent(1104) + " " + iValue + " <br/>";
            }
            else if( iType == 3 )
            {
                player.AddDiamond(iValue);
                player.SaveExpMoneyData();
                sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0004' /> <space/> "
                        + CommonData.UIContent(1106) + " " + iValue + " <br/>";
            }
			else if( iType == 2 )
			{
				player.AddFriendPoint( iValue );
				player.SaveExpMoneyData();
				sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0015' /> <space/> "
					+ CommonData.UIContent(1107) + " " + iValue + " <br/>";
			}
            else if (iType > 9)
            {
				int iID = iType;
				if(CommonData.m_pItemTable.m_mapEntry.ContainsKey( iID ) )
				{
					ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[iID];
					//remove achievement
					if( entry.m_iType == 6 )
					{
						continue;
					}
					string sItemName = string.Empty;
					if( CommonData.m_pItemNameTable.m_mapEntry.ContainsKey( entry.m_iNameID ) )
					{
						sItemName = CommonData.m_pItemNameTable.m_mapEntry[entry.m_iNameID].m_sName;
					}
					// A true result lists the item with its count. Otherwise, items not of type 5
					// are converted to gold at the store's m_fReCost, which the int cast
					// truncates. Type 5 items that return false add nothing.
					if(player.AddItemAndCheckAchievement(entry.m_iID, iValue) )
                    {
						sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/"+entry.m_sIcon+"' /> <space/> "
						+ sItemName+" : "+iValue+ 
                            " <br/>";
					}
					//already have card exchange gold
					else if( CommonData.m_pItemTable.m_mapEntry[iID].m_iType != 5 )
					{
						int iGold = (int)CommonData.m_pStoreTable.GetStoreTableEntry( iID ).m_fReCost;
						player.AddGameMoney( iGold );
						player.SaveExpMoneyData();
						sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0008' /> <space/> "
					        + sItemName+" "+iGold+ 
                                " <br/>";
					}
				}
            }
        }
        sHTML = sHTML.Replace("%CONTENT", sContent);
        Popup(sHTML);
        MPlayerPrefab.Save();
	}

	public static void PopMultiItem(CMainPlayer player, Dictionary<int, int> reward, int title)
	{
		PopMultiItem( player, reward, CommonData.UIContent( title ) );
	}	
	/// <summary>
	/// Works like PopMultiReward, but items are listed only by name and are not added to the
	/// player. An item also needs an entry in the name table to get a line.
	/// </summary>
	public static void PopMultiItem(CMainPlayer player, Dictionary<int, int> reward, string title)
	{
        string sHTML = GetHTML(4100).Replace("%TITLE", "<font face=\"1_ENG\" color=\"#FFFF00\">" + title + "</font>");
        string sContent = string.Empty;

        foreach (KeyValuePair<int, int> kv in reward)
        {
            int iType = kv.Key;
            int iValue = kv.Value;
            if( iType == 1 )
            {
                player.AddGameMoney(iValue);
                player.SaveExpMoneyData();
                sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0008' /> <space/> "
                        + CommonData.UIContent(1104) + " " + iValue + " <br/>";
            }
            else if( iType == 3 )
            {
                player.AddDiamond(iValue);
                player.SaveExpMoneyData();
                sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0004' /> <space/> "
                        + CommonData.UIContent(1106) + " " + iValue + " <br/>";
            }
			else if( iType == 2 )
			{
				player.AddFriendPoint( iValue );
				player.SaveExpMoneyData();
				sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/A0015' /> <space/> "
					+ CommonData.UIContent(1107) + " " + iValue + " <br/>";
			}
            else if (iType > 9)
            {
				int iID = iType;
				if(CommonData.m_pItemTable.m_mapEntry.ContainsKey( iID ) )
				{
					ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[iID];
					//remove achievement
					if( entry.m_iType == 6 )
					{
						continue;
					}
					string sItemName = string.Empty;
					if( CommonData.m_pItemNameTable.m_mapEntry.ContainsKey( entry.m_iNameID ) )
					{
						sItemName = CommonData.m_pItemNameTable.m_mapEntry[entry.m_iNameID].m_sName;
						sContent += "<img width='40' height='40' align='middle' src='Icon/Resources/"+entry.m_sIcon+"' /> <space/> "
						+ sItemName+"  <br/>";
					}
				}
            }
        }
        sHTML = sHTML.Replace("%CONTENT", sContent);
        Popup(sHTML);
        MPlayerPrefab.Save();
	}

	/// <summary>
	/// Removes one handler from the pending close callback; a null handler is ignored.
	/// </summary>
	public static void RemovePromptCallback(Action callback)
	{
		if( callback == null )
			return;

		m_fnOnInactivated -= callback;
	}
}
