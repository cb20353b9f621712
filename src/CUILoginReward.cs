/*
 * Runs a daily login reward dialog as one shared, lazily created component whose state lives in
 * static fields. PopUp schedules it, and Update walks a Delay, FadeIn, Display, FadeOut, Hide
 * cycle on unscaled real time. Entering FadeIn enables the scroll menu and asks the server for the
 * login day count. The reply builds the list of today's and tomorrow's rewards, which
 * CUIScrollMenu draws one row per entry through DrawMenu. Clicking a claimable row records the
 * claim in player prefs, shows the reward prompt and rebuilds the list; Close starts the fade out
 * and fires the close callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUILoginReward : MonoBehaviour 
{
    /// <summary>
    /// The states run in this order, Hide to Delay to FadeIn to Display to FadeOut and back to
    /// Hide; OnGUI draws nothing in Hide or Delay.
    /// </summary>
    enum State
    {
        Hide = 0,
        Delay,
        FadeIn,
        Display,
        FadeOut,
    };

    /// <summary>
    /// Result codes are compared against the server's "Result" field, and DrawMenu also produces
    /// them locally.
    /// </summary>
    enum EResult
    {
        eFail = 1,
        eOK = 2,
    };

    /// <summary>
    /// Every field is static, so all code paths share one dialog state no matter which instance
    /// runs.
    /// </summary>
    static State m_State = State.Hide;
    static GameObject m_ObjAttached;
    static GUISkin m_Skin = null;
    /// <summary>
    /// Lower GUI depth draws on top in Unity, so the scroll menu at MinValue + 8 renders above this
    /// dialog at MinValue + 9.
    /// </summary>
    static int m_iGUIDepth = int.MinValue + 9;

    static iOSUIPlayerStatic m_PlayerStatic = null;
    static int m_iDays = 1;

    // Callback when Dialog closed.
    static System.Action m_fnOnClose = null;

    static bool m_bBackButton = true;

    static GUIStyle m_pTitleStyle = new GUIStyle();
    static GUIStyle m_pContentStyle = new GUIStyle();
    static GUIStyle m_pReceiveStyle = new GUIStyle();
    static GUIStyle m_pContinueStyle = new GUIStyle();

    static float m_fDefaultDelayTerm = 0f;
    static float m_fDelayTerm = m_fDefaultDelayTerm;
    static float m_fActiveTime = 0f;
    static float m_fExpiredActiveTerm = 2f;
    static float m_fExpiredActiveTime = 0f;

    static float m_fFadeTerm = 1f;
    /// <summary>
    /// The timer starts equal to the term, which means no fade is running; Update only advances it
    /// while it is below the term.
    /// </summary>
    static float m_fFadeTimer = m_fFadeTerm;
    static float m_fLastRealTime = 0f;

    static Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// This covers the whole 1024x768 GUI space and becomes an invisible button, drawn last in
    /// OnGUI, that swallows clicks over the dialog.
    /// </summary>
    static Rect m_rMaskRect = new Rect(0f, 0f, 1024f, 768f);

    static Rect m_vBackgroundPos = new Rect(0f, 0f, 1024f, 768f);
    static Texture m_tBackground = null;

    static Texture m_tBackButtonBackground = null;
    static Rect m_rBackButton = new Rect(460f, 65f, 122f, 122f);

    static Texture m_tTitleBackground = null;
    static Rect m_rTitleRect = new Rect(20f, 99f, 1024f, 28f);

    static Rect m_rScrollMenu = new Rect(140f, 160f, 343f, 496f);
    static Vector2 m_ScrollSelect = Vector2.zero;
    static Texture m_tScrollBackground = null;
    static Rect m_rScrollBackground = new Rect(0f, 0f, 0f, 0f);
    static Rect m_rScrollIcon = new Rect(8f, 8f, 54f, 54f);

    /// <summary>
    /// m_listLoginReward holds the entries claimable today or due tomorrow, and
    /// m_listShowLoginReward is the filtered subset drawn as rows.
    /// </summary>
    static List<CLoginRewardEntry> m_listLoginReward = new List<CLoginRewardEntry>();
    static List<CLoginRewardEntry> m_listShowLoginReward = new List<CLoginRewardEntry>();

    static CMainPlayer m_PC = null;
    static CUILoginReward m_Instance = null;
    static CUIScrollMenu m_ScrollMenu = null;

    /// <summary>
    /// This creates the GameObject and both components on first use. m_ScrollMenu is assigned only
    /// here, so Start, Initalize and the list builders depend on this getter having run first.
    /// </summary>
    public static CUILoginReward Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("LoginRewardObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUILoginReward>();

                m_ScrollMenu = m_ObjAttached.AddComponent<CUIScrollMenu>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The object is looked up by name and cached; when it is not found, the getter returns null
    /// and searches again on the next access.
    /// </summary>
    static iOSUIPlayerStatic PlayerStatic
    {
        get
        {
            if (m_PlayerStatic == null)
            {
                GameObject pObject = GameObject.Find("PlayerStatic");
                if (pObject)
                {
                    m_PlayerStatic = pObject.GetComponent<iOSUIPlayerStatic>();
                }
            }
            return m_PlayerStatic;
        }
    }
	
	/// <summary>
	/// OnDestroy nulls these static styles, so they are rebuilt here when a new instance is created
	/// after the old one was destroyed.
	/// </summary>
	void Awake() 
	{
        if(m_pTitleStyle == null)
            m_pTitleStyle = new GUIStyle();
        m_pTitleStyle.alignment = TextAnchor.MiddleCenter;
        m_pTitleStyle.normal.textColor = new Color32(255, 205, 0, 255);
        m_pTitleStyle.stretchWidth = false;
        m_pTitleStyle.stretchHeight = true;

        if(m_pContentStyle == null)
            m_pContentStyle = new GUIStyle();
        m_pContentStyle.alignment = TextAnchor.UpperLeft;
        m_pContentStyle.normal.textColor = new Color32(255, 255, 255, 255);
        m_pContentStyle.wordWrap = true;
        m_pContentStyle.stretchWidth = false;
        m_pContentStyle.stretchHeight = true;

        if(m_pReceiveStyle == null)
            m_pReceiveStyle = new GUIStyle();
        m_pReceiveStyle.alignment = TextAnchor.UpperLeft;
        m_pReceiveStyle.normal.textColor = new Color32(0, 255, 0, 255);
        m_pReceiveStyle.wordWrap = true;
        m_pReceiveStyle.stretchWidth = false;
        m_pReceiveStyle.stretchHeight = true;

        if(m_pContinueStyle == null)
            m_pContinueStyle = new GUIStyle();
        m_pContinueStyle.alignment = TextAnchor.UpperLeft;
        m_pContinueStyle.normal.textColor = new Color32(255, 0, 0, 255);
        m_pContinueStyle.wordWrap = true;
        m_pContinueStyle.stretchWidth = false;
        m_pContinueStyle.stretchHeight = true;
    }

    /// <summary>
    /// Start runs after Instance has stored m_ScrollMenu, so the menu can be configured here. Fonts
    /// are set first and then swapped for the current language.
    /// </summary>
    void Start()
    {
        if(m_pContentStyle != null)
        {
            m_pContentStyle.font = CUICommon.GetFont("0_TW");
            CUICommon.ReplaceGUIStyleFont(ref m_pContentStyle, MutiLanguage.GetCurLanguage());
        }

        if(m_pTitleStyle != null)
        {
            m_pTitleStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle, MutiLanguage.GetCurLanguage());
        }

        if(m_pReceiveStyle != null)
        {
            m_pReceiveStyle.font = CUICommon.GetFont("0_TW");
            CUICommon.ReplaceGUIStyleFont(ref m_pReceiveStyle, MutiLanguage.GetCurLanguage());
        }

        if(m_pContinueStyle != null)
        {
            m_pContinueStyle.font = CUICommon.GetFont("0_TW");
            CUICommon.ReplaceGUIStyleFont(ref m_pContinueStyle, MutiLanguage.GetCurLanguage());
        }

        m_Skin = (GUISkin)Resources.Load("Common/DialogSkin", typeof(GUISkin));

        m_tBackground = (Texture)Resources.Load("Common/k2_09_p6", typeof(Texture));
        if (m_tBackground != null)
        {
            // The background is centred and then shifted 205.5 left; a 600-wide texture would give
            // x = (1024 - 600) * 0.5 - 205.5 = 6.5.
            m_vBackgroundPos.x = (1024 - m_tBackground.width) * 0.5f - 205.5f;
            m_vBackgroundPos.y = (768 - m_tBackground.height) * 0.5f;
            m_vBackgroundPos.width = m_tBackground.width;
            m_vBackgroundPos.height = m_tBackground.height;
        }

        m_tBackButtonBackground = (Texture)Resources.Load("Common/k2_03_p21_2", typeof(Texture));

        m_tTitleBackground = (Texture)Resources.Load("Common/k2_07_p1", typeof(Texture));
        if (m_tTitleBackground != null)
        {
            // Centres the title strip horizontally over the background.
            m_rTitleRect.x = m_vBackgroundPos.x + (m_vBackgroundPos.width - m_tTitleBackground.width) * 0.5f;
            m_rTitleRect.width = m_tTitleBackground.width;
            m_rTitleRect.height = m_tTitleBackground.height;
        }

        m_tScrollBackground = (Texture)Resources.Load("ScenePageData/ShopPage/k2_05_p27", typeof(Texture));

        if (m_ScrollMenu != null)
        {
            m_ScrollMenu.m_iGUIDepth = int.MinValue + 8;
            m_ScrollMenu.m_Skin = (GUISkin)Resources.Load("ScenePageData/AchievementViewPage/AchiementViewSkin", typeof(GUISkin));
            m_ScrollMenu.m_fnOnGUI = DrawMenu;
            m_ScrollMenu.bAlwaysDraggableY = true;

            m_ScrollMenu.m_rFrameRect = m_rScrollMenu;
            m_ScrollMenu.m_fGridWidth = 343f;
            m_ScrollMenu.m_fGridHeight = 99f;
            m_ScrollMenu.m_bAlignCenterX = false;
            m_ScrollMenu.m_bAlignCenterY = false;
            // One column and one row serve as placeholders until Refresh sets the row count to the
            // number of shown entries.
            m_ScrollMenu.m_iColCount = 1;
            m_ScrollMenu.m_iRowCount = 1;
            m_ScrollMenu.Initialize();
        }

        // Resetting the reference time keeps the first fade step from counting the time that
        // passed before Start.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Clearing the static references makes the next Instance access and Start reload skin,
    /// textures and styles instead of reusing stale ones.
    /// </summary>
    void OnDestroy()
    {
        m_Skin = null;
        m_pTitleStyle = null;
        m_pContentStyle = null;
        m_pReceiveStyle = null;
        m_pContinueStyle = null;
        m_tBackground = null;
        m_tBackButtonBackground = null;
        m_ScrollMenu = null;
        m_tScrollBackground = null;
        m_PlayerStatic = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// This is called when Delay ends. The reward list is filled only later, asynchronously, by
    /// _OnRecvLoginDays.
    /// </summary>
    void Initalize()
    {
        m_ScrollMenu.enabled = true;

        CWebAPI.GetLoginDays(_OnRecvLoginDays);

        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// This runs once FadeOut completes. It hides the scroll menu and asks Unity to free assets
    /// that nothing references any more.
    /// </summary>
    void Uninitalize()
    {
        m_ScrollMenu.enabled = false;
        Resources.UnloadUnusedAssets();
    }

	/// <summary>
	/// Display has no exit here; only Close moves the dialog into FadeOut. Each transition takes
	/// effect on the frame after the timer reaches the term.
	/// </summary>
	void Update() 
	{
        switch (m_State)
        {
            case State.Hide:
                break;
            case State.Delay:
                {
                    if (Time.realtimeSinceStartup > m_fActiveTime)
                    {
                        m_State = State.FadeIn;
                        m_fFadeTimer = 0f;

                        Initalize();
                    }
                }
                break;
            case State.FadeIn:
                {
                    if (m_fFadeTimer >= m_fFadeTerm)
                    {
                        m_State = State.Display;
                    }
                }
                break;
            case State.Display:
                break;
            case State.FadeOut:
                {
                    if (m_fFadeTimer >= m_fFadeTerm)
                    {
                        m_State = State.Hide;

                        Uninitalize();
                    }
                }
                break;
        }
        // 페이드 인/아웃...
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += (Time.realtimeSinceStartup - m_fLastRealTime);
            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }
            m_FadeColor.a = _FadeFactor();
            m_ScrollMenu.m_FadeColor = m_FadeColor;
        }
        // This is updated every frame, even with no fade running, so the next fade step measures
        // only one frame.
        m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Returns the alpha for the current fade. It is full opacity outside a fade, and also when the
	/// term is zero, which avoids dividing by zero.
	/// </summary>
	float _FadeFactor()
	{
		if (m_State != State.FadeIn && m_State != State.FadeOut)
		{
			return 1f;
		}
		if (m_fFadeTerm == 0f)
		{
			return 1f;
		}
        float fMD = m_fFadeTimer / m_fFadeTerm;
        return (m_State == State.FadeIn) ? (fMD) : (1.0f - fMD);
	}
	
	/// <summary>
	/// The back button closes the dialog only in Display, so clicks during a fade are ignored.
	/// </summary>
	bool _IsActive()
	{
		return (m_State == State.Display);
	}
	
	/// <summary>
	/// CUIScrollMenu calls this for each cell, with i as the column and j as the row, so all
	/// rectangles are local to the 343x99 cell. Rows past the end of the shown list are skipped.
	/// The layout puts the title on the first line, the day on the second with the claim status
	/// right-aligned beside it, and the login count on the third.
	/// </summary>
	void DrawMenu(int i, int j)
	{
        if (j >= m_listShowLoginReward.Count)
            return;

        GUI.DrawTexture(new Rect(0f, 0f, 343f, 99f), m_tScrollBackground);
        GUI.DrawTexture(new Rect(8, 13, 70, 70), m_listShowLoginReward[j].m_tIcon);

        string sTitle = CommonData.LoginRewardTitle(m_listShowLoginReward[j].m_iID);

        float fX = 88f;
        float fY = 8f;
        float fW = m_pContentStyle.CalcSize(new GUIContent(sTitle)).x;
        float fH = m_pContentStyle.CalcHeight(new GUIContent(sTitle), fW);
        CUICommon.DrawLabel(new Rect(fX, fY, fW, fH), sTitle, m_pContentStyle);

        string sDay = CommonData.UIContent(220001);
        // The "%d" placeholder takes the entry's current day, which is today for claimable entries
        // and tomorrow for upcoming ones.
        sDay = sDay.Replace("%d", m_listShowLoginReward[j].m_iCurDay.ToString());
        fY = 8f + fH;
        fW = m_pContentStyle.CalcSize(new GUIContent(sDay)).x;
        fH = m_pContentStyle.CalcHeight(new GUIContent(sDay), fW);
        CUICommon.DrawLabel(new Rect(fX, fY, fW, fH), sDay, m_pContentStyle);

        string sReceive = (m_listShowLoginReward[j].m_bReceive) ? (CommonData.UIContent(10110)) : (CommonData.UIContent(10109));
        fW = m_pContentStyle.CalcSize(new GUIContent(sReceive)).x;
        fH = m_pContentStyle.CalcHeight(new GUIContent(sReceive), fW);
        // Right-aligns the status with a 23-unit margin: a 100-wide label starts at 343 - 100 - 23
        // = 220. Green marks a claimable entry and red an upcoming one.
        CUICommon.DrawLabel(new Rect(343f - fW - 23f, fY, fW, fH), sReceive, (m_listShowLoginReward[j].m_bReceive) ? (m_pReceiveStyle) : (m_pContinueStyle));

        string sTerm = CommonData.UIContent(220002);
        // The third line's position reuses the height of the status label, so the lines are
        // assumed equally tall; 20-high lines put it at y = 48.
        fY = 8f + fH * 2f;
        fW = m_pContentStyle.CalcSize(new GUIContent(sTerm)).x;
        fH = m_pContentStyle.CalcHeight(new GUIContent(sTerm), fW);
        CUICommon.DrawLabel(new Rect(fX, fY, fW, fH), sTerm, m_pContentStyle);

        // Shows login days against the entry's day; with 3 login days, an entry due tomorrow reads
        // "(3/4)".
        string sTerm2 = "(" + m_iDays + "/" + m_listShowLoginReward[j].m_iCurDay + ")";
        fX += fW;
        fW = m_pContentStyle.CalcSize(new GUIContent(sTerm2)).x;
        fH = m_pContentStyle.CalcHeight(new GUIContent(sTerm2), fW);
        CUICommon.DrawLabel(new Rect(fX, fY, fW, fH), sTerm2, (m_listShowLoginReward[j].m_bReceive) ? (m_pReceiveStyle) : (m_pContinueStyle));
        // An invisible button covers the whole cell, but only claimable entries act on a click.
        // The claim is decided from the local prefs flag: 0 means not yet claimed and maps to eOK,
        // and anything else maps to eFail.
        if (GUI.Button(new Rect(0, 0, m_ScrollMenu.m_fGridWidth, m_ScrollMenu.m_fGridHeight), string.Empty, GUIStyle.none))
        {
            m_ScrollSelect.x = i;
            m_ScrollSelect.y = j;
            if (m_listShowLoginReward[j].m_bReceive)
            {
                int hr = MPlayerPrefab.GetInt("LoginRewardReceived" + m_listShowLoginReward[j].m_iID, 0);
                _ReceiveResult((hr == 0) ? (int)EResult.eOK : (int)EResult.eFail, m_listShowLoginReward[j].m_iID);

                if (PlayerStatic)
                {
                    PlayerStatic.Refresh();
                }
            }
        }
	}
	
	/// <summary>
	/// GUI.color carries the fade alpha to everything drawn below; the matrix scales the 1024x768
	/// layout to the screen.
	/// </summary>
	void OnGUI() 
	{
        if (m_State == CUILoginReward.State.Hide || m_State == CUILoginReward.State.Delay)
		{
			return;
		}

        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
        GUI.matrix = CUICommon.GUIMatrix;
		GUI.color = m_FadeColor;
		GUI.depth = m_iGUIDepth;

        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);

        GUI.DrawTexture(m_rTitleRect, m_tTitleBackground);
        CUICommon.DrawLabel(m_rTitleRect, CommonData.UIContent(10108), m_pTitleStyle);

        if (m_bBackButton)
        {
            GUI.DrawTexture(m_rBackButton, m_tBackButtonBackground);
            // The string cast looks up the "BackButton" style in the current GUI.skin.
            if (GUI.Button(m_rBackButton, string.Empty, (GUIStyle)"BackButton"))
            {
                if (_IsActive() == true)
                {
                    Close();
                }
            }
        }

        // Drawn after the back button, so that button receives the click first.
        GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
	}

    /// <summary>
    /// Deletes the claimed flag of every entry whose reward falls on iDay or on the day after, so
    /// those rewards can be claimed again. The continue keeps a single entry from being handled
    /// twice.
    /// </summary>
    static private void ClearReceivedPrefab(int iDay)
    {
        foreach (CLoginRewardEntry pEntry in CommonData.m_pLoginRewardTable.m_mapEntry.Values)
        {
            if (pEntry.IsRewardDay(iDay))
            {
                MPlayerPrefab.DeleteKey("LoginRewardReceived" + pEntry.m_iID);
                continue;
            }
            if (pEntry.IsRewardNextDay(iDay))
            {
                MPlayerPrefab.DeleteKey("LoginRewardReceived" + pEntry.m_iID);
            }
        }
    }

    static private void ScrollMenuShowAll()
    {
        for (int i = 1; i <= 7; ++i)
        {
            ClearReceivedPrefab(i);
        }

        m_ScrollMenu.m_iColCount = 1;

        m_listShowLoginReward.Clear();
        foreach (CLoginRewardEntry pEntry in CommonData.m_pLoginRewardTable.m_mapEntry.Values)
        {
            pEntry.m_iCurDay = pEntry.m_iDay;
            pEntry.m_bReceive = true;
            pEntry.m_tIcon = (Texture)Resources.Load(pEntry.m_sIcon, typeof(Texture));
            m_listShowLoginReward.Add(pEntry);
        }

        m_ScrollMenu.m_iRowCount = m_listShowLoginReward.Count;
        m_ScrollMenu.Initialize();
    }

    /// <summary>
    /// Returns true when any entry of the group in m_listLoginReward is claimable now.
    /// </summary>
    static private bool _IsGroupWaitReceive(int iGroup)
    {
        foreach (CLoginRewardEntry pEntry in m_listLoginReward)
        {
            if (pEntry.m_iGroup == iGroup)
            {
                if (pEntry.m_bReceive == true)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Within a group that has a claimable entry, the non-claimable entries are hidden, while
    /// groups with nothing claimable show every entry they have. For example, a group with day 3
    /// claimable and day 4 upcoming shows only day 3. The row count is then rebuilt to match.
    /// </summary>
    static private void Refresh()
    {
        m_ScrollMenu.m_iColCount = 1;

        m_listShowLoginReward.Clear();
        foreach (CLoginRewardEntry pEntry in m_listLoginReward)
        {
            if (_IsGroupWaitReceive(pEntry.m_iGroup))
            {
                if (pEntry.m_bReceive == false)
                {
                    continue;
                }
            }
            m_listShowLoginReward.Add(pEntry);
        }

        m_ScrollMenu.m_iRowCount = m_listShowLoginReward.Count;
        m_ScrollMenu.Initialize();
    }

    /// <summary>
    /// Resets every entry's claimable flag, then keeps only the entries that are claimable on iDay
    /// and not yet flagged, or that are due the next day. An entry already claimed today falls
    /// through to the next-day test.
    /// </summary>
    static private void UpdateScrollMenu(int iDay)
    {
        m_listLoginReward.Clear();
        foreach (CLoginRewardEntry pEntry in CommonData.m_pLoginRewardTable.m_mapEntry.Values)
        {
            bool bInc = false;
            pEntry.m_bReceive = false;
            if (pEntry.IsRewardDay(iDay) && MPlayerPrefab.GetInt("LoginRewardReceived" + pEntry.m_iID, 0) == 0)
            {
                pEntry.m_iCurDay = iDay;
                pEntry.m_bReceive = true;
                bInc = true;
            }
            else if (pEntry.IsRewardNextDay(iDay))
            {
                pEntry.m_iCurDay = iDay + 1;
                bInc = true;
            }
            if (bInc)
            {
                pEntry.m_tIcon = (Texture)Resources.Load(pEntry.m_sIcon, typeof(Texture));
                m_listLoginReward.Add(pEntry);
            }
        }

        Refresh();
    }

    /// <summary>
    /// Only stores the arguments and schedules activation at now + m_fDelayTerm; the real setup
    /// happens when Update leaves Delay. It returns true in every case.
    /// </summary>
    private bool _PopUp(CMainPlayer pPlayer, System.Action fnOnClose, bool bBackButton)
    {
        m_PC = pPlayer;
        m_fnOnClose = fnOnClose;
        m_bBackButton = bBackButton;
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_State = State.Delay;
        return true;
    }
    static public bool PopUp(CMainPlayer pPlayer, System.Action fnOnClose, bool bBackButton)
	{
        return Instance._PopUp(pPlayer, fnOnClose, bBackButton);
	}

    static public bool PopUp(CMainPlayer pPlayer, System.Action fnOnClose)
    {
        return Instance._PopUp(pPlayer, fnOnClose, true);
    }

    /// <summary>
    /// The callback fires as the fade out begins, not once the dialog reaches Hide.
    /// </summary>
    static public void Close()
    {
        m_State = State.FadeOut;
        m_fFadeTimer = 0f;
        if (m_fnOnClose != null)
        {
            m_fnOnClose();
        }
    }

    /// <summary>
    /// Only the first row is read. A positive "iDay" clears the claimed flags around the current
    /// day count. With no row, m_iDays keeps its previous value, which starts at 1, and the list is
    /// rebuilt in either case.
    /// </summary>
    static void _OnRecvLoginDays(CWebServiceResult result)
    {
        DBResultSet rs = result.dbResultSet;
        if (rs.FetchRow() == true)
        {
            int iCountDay = rs.GetField<int>("LoginDays");
            int iRemainder = rs.GetField<int>("iDay");

            m_iDays = iCountDay;
            if (iRemainder > 0)
            {
                ClearReceivedPrefab(m_iDays);
            }
        }

        UpdateScrollMenu(m_iDays);
    }

    static void _OnRecvReceiveResult(CWebServiceResult result)
    {
        if (m_PC == null)
        {
            return;
        }

        DBResultSet rs = result.dbResultSet;
        if (rs.FetchRow() == true)
        {
            int iResult = rs.GetField<int>("Result");
            int iReceive = rs.GetField<int>("inReceive");
            _ReceiveResult(iResult, iReceive);
        }
    }

    /// <summary>
    /// Does nothing without a player. On eOK it stores the claimed flag and shows the reward
    /// prompt, using title 10108 as the dialog itself does. For any result, the entry leaves the
    /// list and the rows are rebuilt.
    /// </summary>
    static void _ReceiveResult(int iResult, int iReceiveID)
    {
        if (m_PC == null)
        {
            return;
        }

        switch (iResult)
        {
            case (int)EResult.eFail:
                break;
            case (int)EResult.eOK:
                {
                    int iRewardType = CommonData.m_pLoginRewardTable.m_mapEntry[iReceiveID].m_iRewardType;
                    int iRewardValue = CommonData.m_pLoginRewardTable.m_mapEntry[iReceiveID].m_iRewardValue;

                    MPlayerPrefab.SetInt("LoginRewardReceived" + iReceiveID, 1);
                    CUIPrompt.PopupReward(m_PC, iRewardType, iRewardValue, 10108);
                }
                break;
        }

        foreach (CLoginRewardEntry pEntry in m_listLoginReward)
        {
            if (pEntry.m_iID == iReceiveID)
            {
                // The break is required, because continuing to enumerate a List after Remove
                // throws.
                m_listLoginReward.Remove(pEntry);
                break;
            }
        }

        Refresh();
    }
}
