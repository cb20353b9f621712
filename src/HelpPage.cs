/*
 * Lists helper characters from the contact system and previews the selected one on a shared
 * preview player. When the user confirms a hire, the helper's identity, equipment and colours are
 * saved to player prefs. Awake creates the preview player, wires the scroll menu and scroll points
 * to this component's callbacks, and requests the helper list. ContactSystemEventHandler rebuilds
 * the row-to-ID and ID-to-entry dictionaries, placing strangers before friends. The scroll menu
 * then calls OnFriendScrollMenuGUI per row, which shares m_sSelectedFriendID, m_iStrangerNumber
 * and the confirm-box flag with OnGUI and _ShowFriendCharacter.
 */
using UnityEngine;
using System.Collections.Generic;
using App;
using System;

public class HelpPage : MonoBehaviour {
    #region // Editor item

    /// <summary>
    /// Overwritten in Awake with the stored "Friend_Count" pref, so the inspector value does not
    /// survive startup.
    /// </summary>
    public int m_iFriendCount = 0;
    public bool m_bTest; // Debug only
	public bool m_bTestLoadTable;
	public bool m_bHumanReady;
    public GUISkin m_Skin;

	/// <summary>
	/// Replaced in Awake by a component on a newly created "MainPlayer" object; it is the single
	/// model that every helper preview is loaded into.
	/// </summary>
	public CMainPlayer m_PC;
	/// <summary>
	/// Found in Start; _ShowFriendCharacter toggles its game object to show or hide the preview.
	/// </summary>
	private MPlayerViewer m_pViewer;
	private MPlayerViewer m_pSFXViewer;

    /// <summary>
    /// Only x and y come from the inspector; Awake sets width and height of both title bars from
    /// m_tTitleBarTexture.
    /// </summary>
    public Rect m_rTitleBarRect_1 = new Rect(0, 0, 0, 0);
    public Rect m_rTitleBarRect_2 = new Rect(0, 0, 0, 0); // 2nd TitleBar
    public Rect m_rModeTitleRect_1 = new Rect(77, 169, 440, 96);
    public Rect m_rModeTitleRect_2 = new Rect(77, 169, 440, 96);
    public Rect m_rIllustrationRect = new Rect(100, 140, 400, 100);
    // Button Rect. Cannot use Rect size, because no text on buttons.
    public Rect m_rTypeBtnRect = new Rect(0, 0, 0, 0);
    public Rect m_rInviteBtnRect = new Rect(27, 603, 442, 70);
    public Rect m_rTypeBtnRect_2 = new Rect(9, 10, 80, 80);
    public Rect m_rFriendBtnRect = new Rect(310, 40, 100, 50);
    public Rect m_rFriendEntryBtnRect = new Rect(0, 0, 0, 0);

    // ConfirmBox
    private bool m_bConfirmBox = false;
    public Rect m_rConfirmBox = new Rect(140, 310, 200, 200);
    public Rect m_rConfirmBtn = new Rect(140, 460, 160, 40);
    public Rect m_rCancelBtn = new Rect(236, 460, 160, 40);
    public Texture m_tForegroundTexture = null;

    // AddFriendBox
    private bool m_bAddFriendBox = false;

	public Texture m_tTitleBarTexture;
	public Texture m_tTypeMenuItemsFrame;
    public Texture[] m_tTypeMenuItems;
    public Texture[] m_tSelectedTypeMenuItems;
    public Texture m_tFocusTypeMenuItems;
    public Texture m_tLockedMenuItem;
	public Texture m_tFriendEntry;
    public Texture m_tFriendHired;
    public Texture m_tFriendSelected;
    public Texture m_tFriendIconTexture;
    /// <summary>
    /// Width and height are taken from m_tFriendIconTexture in Awake; m_rHiredIconRect gets the
    /// same size.
    /// </summary>
    public Rect m_rFriendIconRect = new Rect(0, 0, 0, 0);
    public Rect m_rHiredFriedFrameRect;
    public Rect m_rHiredNameRect;
    public Rect m_rHiredLevelRect;
    public Rect m_rHiredLoginTimeLabelRect;
    public Rect m_rHiredTypeRect = new Rect(0, 0, 0, 0);
    public Rect m_rHiredIconRect = new Rect(0, 0, 0, 0);
    public Rect m_rHiredPictureRect;
    public Vector2 m_vFriendHiredPos = new Vector2(-4, -5);
    public Rect m_rFriendPictureRect = new Rect(0, 0, 0, 0);
    public Vector2 m_vFriendPicturePos = new Vector2(25, 14);
    public Rect m_rFriendNameRect;
    public Rect m_rFriendLevelRect;
    public Rect m_rFriendTypeRect;
    public Vector2 m_vFriendSourcePos = new Vector2(18, 59);
    public Texture m_tFriendValues;
    public Texture[] m_tFriendValue1Icons;
    public Texture[] m_tFriendValue2Icons;
    public Texture m_tButtomLineTexture;
    public Rect m_rButtomLineRect = new Rect(0, 0, 0, 0);

    // http://unitygems.com/tut-scrolling/
    public Texture m_tChainsTexture;
    public Vector2 m_vChainsTexturePos = new Vector2 (112, 84);

    public Texture[] m_tIndicatorTextures;
    public Vector2 m_vIndicatorTexturesPos = new Vector2(493, 320);

    public Texture m_tSmallWindowTexture;
    public Rect m_rSmallWindowRect = new Rect(0, 0, 0, 0);
    public Rect m_rSmallWindowTitleRect;
    public Rect m_rSmallWindowIllustration;
    public Texture m_tBigWindowTexture;
    public Rect m_rBigWindowRect = new Rect(0, 0, 0, 0);
    public Rect m_rBigWindowTitleRect;

    public Rect m_rSelectMode;
    public Rect m_rNickNameAndID;

    public Rect m_rModelChangeBtnRect;

    public Rect m_rTextFieldRect;
    public Rect m_rTextFieldTextRect;

    public Rect m_rFindNobodyRect;

    public Rect m_rSearchByNicknameBtn = new Rect(150, 200, 200, 100);
    public Rect m_rSearchByIDBtn = new Rect(350, 200, 200, 100);
    public Rect m_rSystemAdviceBtn = new Rect(550, 200, 200, 100);
    public Rect m_rFriendSearchBtn = new Rect(300, 500, 200, 100);
    public Rect m_rFriendSearchCancelBtn = new Rect(300, 500, 200, 100);

    public Texture m_tMaskTexture;
    public Rect m_rMaskRect = new Rect(0, 0, 1024, 768);
	#endregion

    /// <summary>
    /// Read once at construction; when true, Awake shifts most layout rects to fit that screen.
    /// </summary>
    private bool m_bIs960x640 = CUICommon.Is960x640;
    private Texture m_tOpaque;
    private Texture m_tOpaqueButtom;
    private Vector2 m_vOpaquePos = new Vector2(29,106);
    private Vector2 m_vOpaqueButtomPos = new Vector2(28,668);

    /// <summary>
    /// Number of entries from the first dictionary added to the row map; any row index below this
    /// is labelled and hired as a stranger.
    /// </summary>
    private int m_iStrangerNumber;
    /// <summary>
    /// Captured when a hire button is pressed and passed to _HireHelper once the confirm box is
    /// accepted.
    /// </summary>
    private bool m_bStranger;


    /// <summary>
    /// Added in Awake, hidden immediately, and drawn through OnGUI_Morale whenever the fade
    /// component shows it.
    /// </summary>
    CUIFadeInOut m_uiMorale;
    public Rect m_rMoraleRect = new Rect(580, 250, 380, 400);
    int[] m_iMoralBonusUIContentIDs = new int[] { 1122, 1123, 1125, 1121, 1127, 1128 };

	/// <summary>
	/// Has one row per helper; it calls OnFriendScrollMenuGUI with column and row indices for each
	/// cell it draws.
	/// </summary>
	CUIScrollMenu m_uiFriendScrollMenu = null;
    ScrollPoints m_ScrollPoint = null;

    /// <summary>
    /// Caches head textures by resource path. Only successful loads are stored, so a missing path
    /// is looked up again on every call.
    /// </summary>
    Dictionary<string, Texture> m_mapHeadTextures = new Dictionary<string, Texture>();
	/// <summary>
	/// Row index to character ID; together with m_mapHelperList it is cleared and rebuilt on each
	/// helper list result.
	/// </summary>
	Dictionary<int, string> m_mapHelperIdxToID = new Dictionary<int, string> ();
    Dictionary<string, CContactListEntry> m_mapHelperList = new Dictionary<string, CContactListEntry>();

    private static HelpPage m_Instance;

    /// <summary>
    /// Stays empty until the confirm button is pressed; once set, OnGUI draws the hired-helper
    /// panel every frame.
    /// </summary>
    private string m_sHiredFriendID = string.Empty;
    /// <summary>
    /// Row index of the entry whose hire button was last pressed; _DrawHiredFriend uses it to
    /// choose the stranger or friend label.
    /// </summary>
    private int m_iSelectesIndex = 0;
    /// <summary>
    /// ID of the previewed entry; empty means no preview. Row clicks and hire buttons set it, and
    /// the confirm box hires it.
    /// </summary>
    private string m_sSelectedFriendID = string.Empty;
    /// <summary>
    /// When true, the next Update loads the preview for m_sSelectedFriendID once and clears the
    /// flag.
    /// </summary>
    public bool m_bLoadFriendModel = true;

    /// <summary>
    /// Returns the stored "Friend_Count" pref, or 0 when the key is absent.
    /// </summary>
    public static int GetFreindCount()
    {
        return MPlayerPrefab.GetInt("Friend_Count", 0);
    }
    /// <summary>
    /// Writes the count and saves right away, so the value persists even if the page closes before
    /// any other save.
    /// </summary>
    private static void SetFreindCount(int iNum)
    {
        MPlayerPrefab.SetInt("Friend_Count", iNum);
        MPlayerPrefab.Save();
    }

    // For other class to access this
    public static HelpPage Instance
    {
        get {
            return m_Instance;
        }
    }

    /// <summary>
    /// Returns the texture from the cache, or loads it from Resources and caches it. For example,
    /// the first call for a path loads and stores it, and later calls skip Resources entirely; a
    /// failed load returns null and caches nothing.
    /// </summary>
    private Texture GetHeadTexture(string sFileName)
    {
        Texture tHeadTexture;

        if (m_mapHeadTextures.ContainsKey(sFileName))
        {
            
            return m_mapHeadTextures[sFileName];
        }
        tHeadTexture = Resources.Load(sFileName, typeof(Texture)) as Texture;
        if (tHeadTexture != null)
        {
            m_mapHeadTextures.Add(sFileName, tHeadTexture);
            return tHeadTexture;
        }

        return null;
    }

    /// <summary>
    /// Removing the handler stops the contact system from calling back into a destroyed component
    /// with a later helper list result.
    /// </summary>
    void OnDestroy()
    {
        m_Instance = null;
        MRelease.ClearAllObjectPoint(this);

        App.CContactSystem.RemoveEventHandler(ContactSystemEventHandler);
    }

    void Awake()
    {
        m_Instance = this;
        while(!CommonData.ReadyToUse)
        {
        }

        m_tOpaque = Resources.Load("ScenePageData/FriendPage/Opaque_helper") as Texture;
        m_tOpaqueButtom = Resources.Load("ScenePageData/FriendPage/Opaque_buttom") as Texture;

        m_iFriendCount = GetFreindCount();

        // Each Awake creates a fresh player object; Start later loads its data and puts it in
        // robot mode before any helper is shown.
        GameObject oPC = new GameObject("MainPlayer");
        m_PC = oPC.AddComponent<CMainPlayer>();

        // Morale UI
        m_uiMorale = gameObject.AddComponent<CUIFadeInOut>();
        m_uiMorale.m_fnOnGUI = OnGUI_Morale;
        m_uiMorale.Hide();

        // Your friend
        m_uiFriendScrollMenu = (CUIScrollMenu)GameObject.Find("FriendScrollMenu").GetComponent("CUIScrollMenu");
		m_uiFriendScrollMenu.m_fnOnGUI = OnFriendScrollMenuGUI;
		m_uiFriendScrollMenu.bAlwaysDraggableY = true;

        // The up and down arrows move the list one row through GotoRow relative to the menu's
        // current row.
        m_ScrollPoint = GameObject.Find("ScrollPoint").GetComponent<ScrollPoints>();
        m_ScrollPoint.m_fnUp = _UpRow;
        m_ScrollPoint.m_fnDown = _DownRow;


        // Starts as the grid cell size; if an entry texture is assigned, both the row button and
        // the hired frame take the texture's size instead.
        m_rFriendEntryBtnRect = new Rect(0, 0, m_uiFriendScrollMenu.m_fGridWidth, m_uiFriendScrollMenu.m_fGridHeight);
        if (m_tFriendEntry)
        {
            m_rFriendEntryBtnRect.width = m_tFriendEntry.width;
            m_rFriendEntryBtnRect.height = m_tFriendEntry.height;

            m_rHiredFriedFrameRect.width = m_tFriendEntry.width;
            m_rHiredFriedFrameRect.height = m_tFriendEntry.height;
        }

        if (IGameCenter.IsLoggedInGameCenter)
        {
            ServerInterface.AuthenticateLocalPlayerWithFriends();
        }

        // The handler is registered before the list is requested, so the HelperListResult event
        // reaches this component whenever it is raised.
        App.CContactSystem.AddEventHandler(ContactSystemEventHandler);
        App.CContactSystem.GetHelperList();

        // Initial all GUIContent

        m_rTitleBarRect_1.width = m_tTitleBarTexture.width;
        m_rTitleBarRect_1.height = m_tTitleBarTexture.height;
        m_rTitleBarRect_2.width = m_tTitleBarTexture.width;
        m_rTitleBarRect_2.height = m_tTitleBarTexture.height;

        m_rFriendIconRect.width = m_tFriendIconTexture.width;
        m_rFriendIconRect.height = m_tFriendIconTexture.height;

        m_rHiredIconRect.width = m_tFriendIconTexture.width;
        m_rHiredIconRect.height = m_tFriendIconTexture.height;

        m_rButtomLineRect.width = m_tButtomLineTexture.width;
        m_rButtomLineRect.height = m_tButtomLineTexture.height;

        m_rSmallWindowRect.width = m_tSmallWindowTexture.width;
        m_rSmallWindowRect.height = m_tSmallWindowTexture.height;

        m_rBigWindowRect.width = m_tBigWindowTexture.width;
        m_rBigWindowRect.height = m_tBigWindowTexture.height;

        // Example for 960x640: m_rModeTitleRect_1.y goes from 169 to 224 and the scroll frame
        // moves down 55 but loses 100 in height. Bottom elements move up 30 and the model button
        // moves left 30 and up 55.
        if (m_bIs960x640)
        {
            m_uiFriendScrollMenu.m_rFrameRect.height -= 100;
            m_uiFriendScrollMenu.m_rFrameRect.y += 55;
            
            m_rTitleBarRect_1.y += 55;
            m_rTitleBarRect_2.y += 55;
            m_rModeTitleRect_1.y += 55;
            m_rModeTitleRect_2.y += 55;
            m_rIllustrationRect.y += 55;
            m_rButtomLineRect.y -= 30;

            m_rModelChangeBtnRect.x -= 30;
            m_rModelChangeBtnRect.y -= 55;

            m_rHiredFriedFrameRect.y += 55;
            m_rHiredPictureRect.y += 55;
            m_rHiredNameRect.y += 55;
            m_rHiredLevelRect.y += 55;
            m_rHiredLoginTimeLabelRect.y += 55;
            m_rHiredTypeRect.y += 55;
            m_rHiredIconRect.y += 55;

            m_vOpaquePos.y += 55;
            m_vOpaqueButtomPos.y -= 30;
        }
    }

    /// <summary>
    /// Scrolls one row up by asking the menu to go to the row before its current one; _DownRow does
    /// the same in the other direction.
    /// </summary>
    void _UpRow()
    {
        m_uiFriendScrollMenu.GotoRow(m_uiFriendScrollMenu.iRowIdx - 1);
    }

    void _DownRow()
    {
        m_uiFriendScrollMenu.GotoRow(m_uiFriendScrollMenu.iRowIdx + 1);
    }

    /// <summary>
    /// Only HelperListResult is handled. Its payload is read as two dictionaries: index 1 is added
    /// first as strangers, then index 0. Example: 3 entries in [1] and 2 in [0] give rows 0–2 as
    /// strangers and rows 3–4 as friends, with m_iStrangerNumber 3 and 5 rows. An ID present in
    /// both dictionaries makes Dictionary.Add throw.
    /// </summary>
    void ContactSystemEventHandler(CContactSystem.eEvent e, object o)
    {
        int iIndex = 0;
        switch (e)
        {
            case CContactSystem.eEvent.HelperListResult:
                m_mapHelperList.Clear();
                m_mapHelperIdxToID.Clear();

                Dictionary<string, CContactListEntry>[] aDicts = o as Dictionary<string, CContactListEntry>[];

                iIndex = 0;
                foreach (KeyValuePair<string, CContactListEntry> pair in aDicts[1])
                {
                    CContactListEntry entry = pair.Value;
                    Debug.Log(entry.ToString());
                    m_mapHelperIdxToID.Add(iIndex, entry.characterID);
                    m_mapHelperList.Add(entry.characterID, entry);
                    ++iIndex;
                }

                foreach (KeyValuePair<string, CContactListEntry> pair in aDicts[0])
                {
                    CContactListEntry entry = pair.Value;
                    Debug.Log(entry.ToString());
                    m_mapHelperIdxToID.Add(iIndex, entry.characterID);
                    m_mapHelperList.Add(entry.characterID, entry);
                    ++iIndex;
                }

                m_iStrangerNumber = aDicts[1].Count;

                // Row count equals the number of helpers, and Initialize rebuilds the menu with
                // it.
                m_uiFriendScrollMenu.m_iRowCount = m_mapHelperList.Count;
                m_uiFriendScrollMenu.Initialize();
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (!CAccount.isLoggedIn)
        {
            CWebAPI.Login((bool bOK) =>
            {
                if (bOK) CContactSystem.GetHelperList();
            });
        }
        // Just at start
        CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/FriendPage/ENG/");

		// Clears any previous hire, so leaving without confirming leaves no helper stored.
		ResetHiredID ();
        m_PC.LoadData();
        m_PC.SetCharacterType(0);
        m_PC.SwitchRobotMode();
        m_PC.SetParent(m_PC.transform);

        // The pro camera is tried first and the non-pro camera is the fallback; if neither exists,
        // m_pViewer stays null.
        GameObject oCamera = GameObject.Find("PCViewerCamera");
        if (oCamera != null) {
            m_pViewer = oCamera.GetComponent<MPlayerViewer>();
            m_pViewer.SetPlayer(m_PC);
        }
        else {
            oCamera = GameObject.Find("PCViewerCamera_nonpro");
            if (oCamera) {
                m_pViewer = oCamera.GetComponent<MPlayerViewer>();
                m_pViewer.SetPlayer(m_PC);
            }
        }

        GameObject oSFXCamera = GameObject.Find("PCSFXViewerCamera");
        if (oSFXCamera) {
            m_pSFXViewer = oSFXCamera.GetComponent<MPlayerViewer>();
            // The SFX material is looked up in the item table using the preview player's current
            // weapon.
            m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
        }

        GameObject playerHUD = GameObject.Find("PlayerHUD");
        if (playerHUD != null)
        {
            MPlayerHUD hud = playerHUD.GetComponent<MPlayerHUD>();
            hud.SetPlayer(m_PC);
			// The return scene defaults to "Fighting_01", and the key is deleted so the value is
			// used only once.
			hud.BackScene = MPlayerPrefab.GetString ("NextFightingScene","Fighting_01");
			MPlayerPrefab.DeleteKey ("NextFightingScene");
        }
        else {
            Debug.Log("FriendPage: Have not PlayerHUD!!");
        }
        ITapjoyAD.HideAD();

        CUIPrompt.Popup(18);

        // Debug path: forces another login and helper list request regardless of the current login
        // state.
        if (m_bTest)
        {
            CWebAPI.Login((result) => { if (result) CContactSystem.GetHelperList(); });
        }
    }

   

    // Update is called once per frame
    void Update()
    {
        // On the first frame the selection is empty, so this hides the preview until a helper is
        // picked.
        if (m_bLoadFriendModel)
        {
            _ShowFriendCharacter(m_sSelectedFriendID);
            m_bLoadFriendModel = false;
        }
        // fix scroll points
        m_ScrollPoint.Reset(m_uiFriendScrollMenu.m_iRowCount, m_uiFriendScrollMenu.m_iRowCount, m_uiFriendScrollMenu.iRowIdx);
    }

    void OnGUI()
    {
		// Debug switch: requests the helper list again once, then clears itself.
		if (m_bTestLoadTable) {
			CContactSystem.GetHelperList ();
			m_bTestLoadTable = false;
		}

        GUI.depth = 0;
        // All rects in this page are in the layout space that CUICommon.GUIMatrix scales to the
        // screen.
        GUI.matrix = CUICommon.GUIMatrix;
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

        GUI.DrawTexture(m_rTitleBarRect_1, m_tTitleBarTexture);
        GUI.DrawTexture(m_rTitleBarRect_2, m_tTitleBarTexture);

        CUICommon.DrawTexture(m_tOpaque, m_vOpaquePos);
        CUICommon.DrawTexture(m_tOpaqueButtom, m_vOpaqueButtomPos);

        // Draw title label
        CUICommon.DrawLabel(m_rModeTitleRect_1, CommonData.UIContent(2226), "Title");
        CUICommon.DrawLabel(m_rModeTitleRect_2, CommonData.UIContent(2227), "Title");

        // Draw lines
        GUI.DrawTexture(m_rButtomLineRect, m_tButtomLineTexture);

        // Draw buttons
        if (GUI.Button(m_rModelChangeBtnRect, CommonData.UIContent(1007), "FriendEntryBtn"))
        {
            // Robot to human. CheckPose runs only from the second switch on, unless m_bHumanReady
            // was already set in the inspector.
            if (m_PC.IsRobotMode == true) {
                m_PC.SwitchHumanMode();
                if (m_bHumanReady)
                {
                    m_PC.CheckPose();
                }
                m_bHumanReady = true;
            }
            else if (m_PC.IsHumanMode == true) {
                m_PC.SwitchRobotMode();
                if (m_mapHelperList.ContainsKey(m_sSelectedFriendID))
                {
                    m_PC.m_iEquipID = (int[])m_mapHelperList[m_sSelectedFriendID].equipIDs.Clone();
                    m_PC.LoadPartColor(m_PC.m_iEquipID, m_mapHelperList[m_sSelectedFriendID].equipColors);
                }
                m_PC.CheckPose();
             }
			PlaySound.PlayUIButtonSound ();
        }

		string sSelectedFriendName = string.Empty;
		string sSelectedFriendID = string.Empty;
        if (m_mapHelperList.Count != 0 && m_sSelectedFriendID != string.Empty && m_mapHelperList.ContainsKey(m_sSelectedFriendID))
        {
            CContactListEntry fi = m_mapHelperList[m_sSelectedFriendID];
            sSelectedFriendName = fi.name;
            sSelectedFriendID = fi.characterID;
        }

        // ConfirmBox
        if (m_bConfirmBox)
        {
            GUI.DrawTexture(m_rMaskRect, m_tMaskTexture);

            GUI.DrawTexture(m_rSmallWindowRect, m_tSmallWindowTexture);
            GUI.Label(m_rSmallWindowTitleRect, CommonData.UIContent(2230), "WindowTitle");
            GUI.Label(m_rSmallWindowIllustration, CommonData.UIContent(2229), "WindowIllustration");

            // Confirm records the hired ID before saving the helper, so the hired panel appears in
            // the same frame. It also re-enables list dragging.
            if (GUI.Button(m_rConfirmBtn, CommonData.UIContent(12043), "FriendEntryBtn"))
            {
                m_bConfirmBox = false;
                m_uiFriendScrollMenu.bDraggableY = true;

                m_sHiredFriendID = m_sSelectedFriendID;
                CContactListEntry fi = m_mapHelperList [m_sSelectedFriendID];
                _HireHelper (fi, m_bStranger);
				PlaySound.PlayUIButtonSound();
            }
            // Cancel only closes the box; the selection and preview stay as they were.
            if (GUI.Button(m_rCancelBtn, CommonData.UIContent(12044), "FriendEntryBtn"))
            {
                m_bConfirmBox = false;
                m_uiFriendScrollMenu.bDraggableY = true;
				PlaySound.PlayUIReturnSound();
            }
        }

        if (m_sHiredFriendID != string.Empty)
        {
            _DrawHiredFriend(m_sHiredFriendID);
        }
    }

    void OnFriendScrollMenuGUI(int iColIdx, int iRowIdx)
    {
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

		// Rows without a mapped ID, for example before the list arrives, draw nothing.
		if (!m_mapHelperIdxToID.ContainsKey (iRowIdx)) {
			return;
		}
		string sFriendID = m_mapHelperIdxToID[iRowIdx];

        _DrawFriendEntry(sFriendID, iRowIdx);

        // The click counts only when no confirm box is open, the list was not being dragged and
        // the row is not already selected. Clicking the current selection again therefore neither
        // reloads the model nor plays a sound.
        if (!m_bConfirmBox && GUI.Button(m_rFriendEntryBtnRect, string.Empty) &&
            !m_uiFriendScrollMenu.bDragged && m_sSelectedFriendID != sFriendID)
        {
            m_sSelectedFriendID = sFriendID;
            _ShowFriendCharacter(m_sSelectedFriendID);
            PlaySound.PlayUIButtonSound();
        }
    }

    /// <summary>
    /// Variant cell drawer that adds a chain texture below each row except the last, then draws the
    /// entry without a selection button.
    /// </summary>
    void OnFriendScrollMenuGUI_lite(int iColIdx, int iRowIdx)
    {

        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

		string sFriendID = m_mapHelperIdxToID[iRowIdx];

        if (iRowIdx < m_uiFriendScrollMenu.m_iRowCount - 1)
        {
            CUICommon.DrawTexture(m_tChainsTexture, m_vChainsTexturePos);
        }

        _DrawFriendEntry(sFriendID, iRowIdx);
    }
    
    void _DrawFriendEntry(string sFriendID, int index)
    {
        // An ID missing from the helper map draws a grey-tinted frame; GUI.color is saved and
        // restored so the tint does not affect later drawing.
        if (!m_mapHelperList.ContainsKey(sFriendID))
        {
            Color c = GUI.color;
            GUI.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            CUICommon.DrawTexture(m_tFriendEntry);
            GUI.color = c;
            return;
        }

        CContactListEntry fi = m_mapHelperList[sFriendID];

        // The selected row uses m_tFriendSelected as its background; all others use the plain
        // entry frame.
        if (m_sSelectedFriendID == sFriendID)
        {
            CUICommon.DrawTexture(m_tFriendSelected);
        }
        else
        {
            CUICommon.DrawTexture(m_tFriendEntry);
        }

        GUI.DrawTexture(m_rFriendIconRect, m_tFriendIconTexture);
        GUI.DrawTexture(m_rFriendPictureRect, GetHeadTexture(fi.sHeadTexture));
        CUICommon.DrawLabelWithDynamicFont(m_rFriendNameRect, fi.name, "Name");
        CUICommon.DrawLabel(m_rFriendLevelRect, "Lv." + fi.level, "Level");

        // Rows below m_iStrangerNumber get the stranger label; the rest get the friend label.
        if(index < m_iStrangerNumber)
            CUICommon.DrawLabel(m_rFriendTypeRect, CommonData.UIContent(2234), "LoginTime");
        else
            CUICommon.DrawLabel(m_rFriendTypeRect, CommonData.UIContent(2233), "LoginTime");

        // The hire button selects the row, records its stranger flag and index, and shows its
        // model. It then opens the confirm box and locks dragging so the list cannot move under
        // the modal window.
        if (GUI.Button(m_rFriendBtnRect, CommonData.UIContent(2228), "FriendEntryBtn") &&
            !m_bAddFriendBox)
        {
            m_bStranger = index < m_iStrangerNumber;
            m_sSelectedFriendID = sFriendID;

            m_iSelectesIndex = index;
            _ShowFriendCharacter(m_sSelectedFriendID);
            m_bConfirmBox = true;
            m_uiFriendScrollMenu.bDraggableY = false;
            PlaySound.PlayUIButtonSound();
        }
    }

    /// <summary>
    /// Draws the hired helper in a fixed panel outside the scroll list, using the same unknown-ID
    /// grey fallback as _DrawFriendEntry.
    /// </summary>
    void _DrawHiredFriend(string sFriendID)
    {
        if (!m_mapHelperList.ContainsKey(sFriendID))
        {
            Color c = GUI.color;
            GUI.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            CUICommon.DrawTexture(m_tFriendEntry);
            GUI.color = c;
            return;
        }

        CContactListEntry fi = m_mapHelperList[sFriendID];


        GUI.DrawTexture(m_rHiredFriedFrameRect, m_tFriendEntry);

        GUI.DrawTexture(m_rHiredIconRect, m_tFriendIconTexture);
        GUI.DrawTexture(m_rHiredPictureRect, GetHeadTexture(fi.sHeadTexture));
        CUICommon.DrawLabelWithDynamicFont(m_rHiredNameRect, fi.name, "Name");
        CUICommon.DrawLabel(m_rHiredLevelRect, "Lv." + fi.level, "Level");
        if (m_iSelectesIndex < m_iStrangerNumber)
            CUICommon.DrawLabel(m_rHiredTypeRect, CommonData.UIContent(2234), "LoginTime");
        else
            CUICommon.DrawLabel(m_rHiredTypeRect, CommonData.UIContent(2233), "LoginTime");
    }

    /// <summary>
    /// fFadeFactor slides the panel in from the right. For example, 0.5 shifts it 256 units right
    /// and 1 places it at m_rMoraleRect. The group makes the inner rects relative to the panel.
    /// </summary>
    void OnGUI_Morale(float fFadeFactor)
    {
        Rect rMorale = new Rect(m_rMoraleRect);
        rMorale.x += (1 - fFadeFactor) * 512;
        GUI.DrawTexture(rMorale, CUICommon.translucentTexture);

        GUI.BeginGroup(rMorale);

        Rect rect = new Rect(0, 0, m_rMoraleRect.width, m_rMoraleRect.height);
        // Copies the skin style so the alignment and offset changes below do not alter the shared
        // "Morale" style.
        GUIStyle style = new GUIStyle(m_Skin.GetStyle("Morale"));

        string sContent;
        GUIStyle styleTitle = new GUIStyle(m_Skin.GetStyle("MoraleTitle"));
        styleTitle.padding = style.padding;
        sContent = CommonData.UIContent(11001);
        GUI.Label(rect, sContent, styleTitle);

        style.alignment = TextAnchor.UpperLeft;
        style.contentOffset = new Vector2(20, 80);
        sContent = string.Empty;
        GUI.Label(rect, sContent, style);

        style.alignment = TextAnchor.UpperRight;
        style.contentOffset = new Vector2(-20, 80);
        sContent = string.Empty;
        GUI.Label(rect, sContent, style);

        style.contentOffset = new Vector2(-10, 40);
        sContent = CommonData.UIContent(11003);
        GUI.Label(rect, sContent, style);

        GUI.EndGroup();
    }

    /// <summary>
    /// An empty or unknown ID hides both viewers. Otherwise the entry's sex, cloned equipment IDs
    /// and colours are loaded into the preview player, and only the main viewer is turned back on.
    /// </summary>
    void _ShowFriendCharacter(string sFriendID)
    {
        if (sFriendID == string.Empty)
        {
            m_pViewer.gameObject.active = false;
            if (m_pSFXViewer)
            {
                m_pSFXViewer.gameObject.active = false;
            }
            return;
        }

        if(!m_mapHelperList.ContainsKey(sFriendID))
        {
            m_pViewer.gameObject.active = false;
            if (m_pSFXViewer)
            {
                m_pSFXViewer.gameObject.active = false;
            }
            return;
        }

        m_PC.SEX = m_mapHelperList[sFriendID].sex;
        // The clone keeps later edits to the preview player's array from changing the stored
        // entry.
        m_PC.m_iEquipID = (int[])m_mapHelperList[sFriendID].equipIDs.Clone();
        m_PC.CheckEquipID();
        m_PC.ReLoadAvatarBoth();
        m_PC.LoadPartColor(m_PC.m_iEquipID, m_mapHelperList[sFriendID].equipColors);

        m_pViewer.gameObject.active = true;
    }

    /// <summary>
    /// Formats a login time relative to server time. Over 7 days it shows year-month-day without
    /// zero padding. Over 1 day it gives whole days: 250000 seconds / 86400 = 2 replaces %DAY.
    /// Otherwise it shows hour:minute unpadded, so 9 hours and 5 minutes gives "9:5".
    /// </summary>
    string LastLoginTime(System.DateTime loginTime)
    {
        string sOutput = string.Empty;
		System.DateTime curTime = CWebService.serverTime;

        System.TimeSpan difference = curTime - loginTime;

        if (difference.TotalSeconds > System.TimeSpan.FromDays(7).TotalSeconds)
        {
            sOutput = loginTime.Year + "-" + loginTime.Month + "-" + loginTime.Day;
        }
        else if (difference.TotalSeconds > System.TimeSpan.FromDays(1).TotalSeconds)
        {
            int iDate = (int)difference.TotalSeconds / (int)System.TimeSpan.FromDays(1).TotalSeconds;
            sOutput = CommonData.UIContent(2232).Replace("%DAY", iDate.ToString());
        }
        else
        {
            sOutput = loginTime.Hour + ":" + loginTime.Minute;
        }
        return sOutput;
    }

    /// <summary>
    /// Stores the hired helper in prefs. The Stranger_ID and Friend_ID keys are mutually exclusive,
    /// and setting one deletes the other. Human and robot part IDs come from fixed positions in
    /// equipIDs.
    /// </summary>
    void _HireHelper(CContactListEntry entry, bool bStranger)
    {
        if (bStranger)
        {
            MPlayerPrefab.SetString("Stranger_ID", entry.characterID);
            MPlayerPrefab.DeleteKey("Friend_ID");
        }
        else
        {
            MPlayerPrefab.SetString("Friend_ID", entry.characterID);
            MPlayerPrefab.DeleteKey("Stranger_ID");
        }
        
        MPlayerPrefab.SetString("Friend_Name", entry.name);
        MPlayerPrefab.SetInt("Friend_Level", entry.level);
        MPlayerPrefab.SetInt("Friend_Sex", entry.sex);

        MPlayerPrefab.SetInt("Friend_Human_Head", entry.equipIDs[0]);
        MPlayerPrefab.SetInt("Friend_Human_Body", entry.equipIDs[1]);
        MPlayerPrefab.SetInt("Friend_Human_Leg", entry.equipIDs[2]);
        MPlayerPrefab.SetInt("Friend_Human_Weapon", entry.equipIDs[6]);

        MPlayerPrefab.SetInt("Friend_Robot_Head", entry.equipIDs[9]);
        MPlayerPrefab.SetInt("Friend_Robot_Body", entry.equipIDs[8]);
        MPlayerPrefab.SetInt("Friend_Robot_Hand", entry.equipIDs[11]);
        MPlayerPrefab.SetInt("Friend_Robot_Leg", entry.equipIDs[10]);
        MPlayerPrefab.SetInt("Friend_Robot_Back", entry.equipIDs[12]);
        MPlayerPrefab.SetInt("Friend_Robot_Weapon", entry.equipIDs[13]);

        string[] sColors = {"ColorR", "ColorG", "ColorB"};

        // Writes R, G and B for each equip index from eHumanWeaponEnd up to 12, keyed by its
        // JsonEquip name plus "ColorR", "ColorG" or "ColorB". The colour row is the equip index
        // minus 8, so index 9 reads row 1.
        for(EQUIP i = EQUIP.eHumanWeaponEnd ; (int)i < 13 ; ++i)
        {
            for(int j=0; j<sColors.Length; ++j)
            {
                MPlayerPrefab.SetInt(CommonData.JsonEquip[(int)i] + sColors[j], entry.equipColors[(int)i - 8, j]);
            }
        }
        MPlayerPrefab.Save();
    }

    /// <summary>
    /// Deletes both hire keys and saves, so no stale helper from an earlier visit remains active.
    /// </summary>
    void ResetHiredID()
    {
        MPlayerPrefab.DeleteKey("Friend_ID");
        MPlayerPrefab.DeleteKey("Stranger_ID");
        MPlayerPrefab.Save();
    }
}
