/*
 * Drives a contacts page with four tabs: friends (0), invitations this player sent (1),
 * invitations this player received (2) and search (3). Awake subscribes ContactSystemEventHandler
 * and requests the contact list. Each Synced or SearchResult event rebuilds a pair of per-tab
 * dictionaries: row index to character ID, and ID to entry. It then points m_mapContactList and
 * m_mapContactIdxToID at the pair for the active tab. OnGUI draws the tab's title, any confirm box
 * and the search window, and the scroll menu callbacks draw rows through _DrawFriendEntry.
 * Selecting a row calls _ShowFriendCharacter, which dresses the shared m_PC model in that
 * contact's equipment for the viewer camera.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using App;

// 聯絡人頁面
public class FriendPage : MonoBehaviour
{
	/// <summary>
	/// Friend count loaded from player prefs in Awake. On each Synced event it is compared with the
	/// new friend list so a change is persisted and passed to the achievement check.
	/// </summary>
	public int m_iFriendCount;
	/// <summary>
	/// When set, Start logs in again and requests the contact list once the login succeeds.
	/// </summary>
	public bool m_bTest = false;
	/// <summary>
	/// One-shot flag polled in OnGUI: it requests the contact list, then clears itself.
	/// </summary>
	public bool m_bTestLoadTable = false;
	/// <summary>
	/// One-shot flag polled in Update: it redraws the model of the selected contact, then clears
	/// itself.
	/// </summary>
	public bool m_bLoadFriendModel = false;
	/// <summary>
	/// False until the first switch to human mode, so that switch skips CheckPose and every later
	/// switch runs it.
	/// </summary>
	public bool m_bHumanReady = false;
	
	public GUISkin		m_Skin			= null;
	public CMainPlayer m_PC = null;
	/// <summary>
	/// Viewer camera that renders m_PC. Start finds it, with a fallback to a second camera name,
	/// and _ShowFriendCharacter shows or hides it.
	/// </summary>
	private MPlayerViewer m_pViewer		= null;
	/// <summary>
	/// Optional effects viewer. Its material comes from the equipped weapon in Start, and it is
	/// hidden whenever no contact is shown.
	/// </summary>
	private MPlayerViewer m_pSFXViewer	= null;
	
	public Texture	m_tForegroundTexture	= null;
	public Texture	m_tTypeMenuItemsFrame	= null;
	public Texture[] m_tTypeMenuItems		= null;
	public Texture[] m_tSelectedTypeMenuItems = null;
	public Texture  m_tFocusTypeMenuItems	= null;
	public Texture  m_tLockedMenuItem		= null;
	public Texture	m_tFriendEntry	= null;
	public Texture	m_tFriendHired	= null;
	public Texture	m_tFriendSelected	= null;
	public Texture	m_tFriendValues	= null;
	public Texture[] m_tFriendValue1Icons	= null;
	public Texture[] m_tFriendValue2Icons	= null;
	public Texture[] m_tIndicatorTextures	= null;
	
	public Texture	m_tChainsTexture	= null;
	
	public Vector2 m_vFriendHiredPos		= new Vector2(-4, -5);
	public Vector2 m_vFriendPicturePos		= new Vector2(25, 14);
	public Vector2 m_vFriendSourcePos		= new Vector2(18, 59);
	public Vector2 m_vChainsTexturePos		= new Vector2(112, 84);
	public Vector2 m_vIndicatorTexturesPos	= new Vector2(493, 320);
	
    public Rect m_rMoraleRect				= new Rect(580, 250, 380, 400);
    
    /// <summary>
    /// Base rect for the tab title. OnGUI draws the title 30 units above it, and Awake moves it
    /// down 55 on 960x640 screens.
    /// </summary>
    public Rect m_rModeTitleRect 			= new Rect(77, 169, 440, 96);
    public Rect m_rFriendNameRect;
    public Rect m_rFriendLevelRect;
    public Rect m_rFriendLoginTimeLabelRect;
    public Rect m_rFriendLoginTimeRect;
    public Rect m_rIllustrationRect			= new Rect(100, 140, 400, 100);
	public Rect m_rInviteBtnRect			= new Rect(27, 603, 442, 70);
	
	public Rect m_rTypeBtnRect;
	public Rect m_rTypeBtnRect_2			= new Rect(9, 10, 80, 80);
	
	/// <summary>
	/// Rect of the action button drawn inside each contact row (delete, cancel invitation, accept
	/// or invite, depending on the tab).
	/// </summary>
	public Rect m_rFriendBtnRect			= new Rect(310, 40, 100, 50);
	/// <summary>
	/// Starts as one friend-menu grid cell. When m_tFriendEntry is assigned, Awake replaces the
	/// size with that texture's size.
	/// </summary>
	public Rect m_rFriendEntryBtnRect;
	
	/// <summary>
	/// While true, OnGUI draws the confirm window for the current tab and row clicks are ignored.
	/// Every path that opens it also stops vertical dragging of the friend list, and every path
	/// that closes it restores dragging.
	/// </summary>
	private bool m_bConfirmBox				= false;
	public Rect m_rConfirmBox				= new Rect(140, 310, 200, 200);
	public Texture m_tTitleBarTexture		= null;
	/// <summary>
	/// Width and height are filled from m_tTitleBarTexture in Awake; only the position comes from
	/// this initializer or the inspector.
	/// </summary>
	public Rect m_rTitleBarRect				= new Rect(0, 0, 0, 0);
	public Texture m_tIllustrationBarTexture= null;
	public Rect m_rIllustrationBarRect;
	public Texture m_tFriendIconTexture		= null;
	public Rect m_rFriendIconRect			= new Rect(0, 0, 0, 0);
	public Rect m_rFriendPictureRect;
	public Texture m_tButtomLineTexture		= null;
	public Rect m_rButtomLineRect;
	public Rect m_rConfirmBtn				= new Rect(140, 460, 160, 40);
	public Rect m_rCancelBtn				= new Rect(236, 460, 160, 40);
	public Texture m_tSmallWindowTexture	= null;
	public Rect m_rSmallWindowRect			= new Rect(0, 0, 0, 0);
	public Rect m_rSmallWindowTitleRect;
	public Rect m_rSmallWindowIllustration;
	
	/// <summary>
	/// True while the search window is shown. Clicking tab 3 opens it. A non-empty search result,
	/// the cancel button or a click on any other tab closes it.
	/// </summary>
	private bool m_bAddFriendBox			= false;
	public Texture m_tBigWindowTexture		= null;
	public Rect m_rBigWindowRect			= new Rect(0, 0, 0, 0);
	public Rect m_rBigWindowTitleRect;
	public Rect m_rSelectMode;
	public Rect m_rNickNameAndID;
	public Rect m_rSearchByNicknameBtn		= new Rect(150, 200, 200, 100);
	public Rect m_rSearchByIDBtn			= new Rect(350, 200, 200, 100);
	public Rect m_rSystemAdviceBtn			= new Rect(550, 200, 200, 100);
	/// <summary>
	/// Search mode for the text field: 1 searches by name and 2 searches by ID. The system
	/// suggestion button does not use it.
	/// </summary>
	private int m_iAddFriendMode			= 1;
	public Rect m_rModelChangeBtnRect;
	public Rect m_rTextFieldRect;
	public Rect m_rTextFieldTextRect;
	/// <summary>
	/// Text typed in the search field, limited to 24 characters by GUI.TextField. It is cleared
	/// when a search finds nobody.
	/// </summary>
	private string m_sTextField				= string.Empty;
	public Rect m_rFriendSearchBtn			= new Rect(300, 500, 200, 100);
	public Rect m_rFriendSearchCancelBtn	= new Rect(300, 500, 200, 100);
	public Rect m_rFindNobodyRect;
	/// <summary>
	/// Set when a search returns no rows, which shows the not-found label in the search window.
	/// Opening tab 3 clears it.
	/// </summary>
	private bool m_bFindNobody				= false;
	
	public Texture	m_tMaskTexture		= null;
	public Rect m_rMaskRect					= new Rect(0, 0, 1024, 768);
	
	/// <summary>
	/// Resources path loaded in Awake, but only when m_tOpaque has not been set already.
	/// </summary>
	private string m_sOpaqueTexture			= "ScenePageData/FriendPage/Opaque";
	private Texture m_tOpaque;
	private Vector2 m_vOpaquePos			= new Vector2(29, 173);
	
	private string m_sOpaqueButtomTexture	= "ScenePageData/FriendPage/Opaque_buttom";
	private Texture m_tOpaqueButtom;
	private Vector2 m_vOpaqueButtomPos		= new Vector2(28, 668);
	
	/// <summary>
	/// Read once at construction. Awake uses it to shift the layout for 960x640: top elements move
	/// down 55, bottom elements move up 30, and the friend list shrinks by 100.
	/// </summary>
	private bool m_bIs960x640				= CUICommon.Is960x640;
	/// <summary>
	/// Options handed to the dynamic-font label that draws the search text.
	/// </summary>
	KeyValuePair<string, object>[] m_UIOptions =
    {
        new KeyValuePair<string, object>("enable_shadow", false),
    };
    /// <summary>
    /// Blocks new search requests while one is pending. It is set when a request is sent and
    /// cleared only when a SearchResult event arrives.
    /// </summary>
    private bool m_bIsSearching = false;
    
	/// <summary>
	/// Fade-in/out component created in Awake and hidden at once; its draw callback is
	/// OnGUI_Morale.
	/// </summary>
	private CUIFadeInOut m_uiMorale			= null;
	
	private CUIScrollMenu m_uiTypeScrollMenu		= null;
	private CUIScrollMenu m_uiFriendScrollMenu		= null;
	
	/// <summary>
	/// Page-indicator widget. Update syncs it with the friend menu's row count and current row, and
	/// its up and down callbacks move the menu one row.
	/// </summary>
	private ScrollPoints m_ScrollPoint				= null;
	
	/// <summary>
	/// Active tab: 0 friends, 1 sent invitations, 2 received invitations, 3 search. It selects the
	/// title, the intro text, the confirm action and the row button label.
	/// </summary>
	private int m_iCurrentType;
	/// <summary>
	/// Tab that was active before the last tab click. The search window's cancel button restores
	/// it.
	/// </summary>
	private int m_iPreCurrentType;
	
	/// <summary>
	/// Button styles indexed by tab number; m_sFocusTypeMenuStyle holds the variant used for the
	/// active tab.
	/// </summary>
	string[] m_sTypeMenuStyle = new string[]{"FriendListBtn", "InviteeListBtn", "InviterListBtn", "SearchListBtn"};
	string[] m_sFocusTypeMenuStyle = new string[]{"FocusFriendListBtn", "FocusInviteeListBtn", "FocusInviterListBtn", "FocusSearchListBtn"};
	
	/// <summary>
	/// Character ID of the selected row; empty means no selection. Confirm actions read the name
	/// and ID through it and then reset it to empty.
	/// </summary>
	private string m_sSelectedFriendID = string.Empty;
	private Dictionary<string, Texture> m_mapHeadTextures = new Dictionary<string, Texture>();
	/// <summary>
	/// Returns the cached texture when the file has been loaded before. Otherwise it loads from
	/// Resources and caches only a non-null result, so a missing file is looked up again on every
	/// call and yields null.
	/// </summary>
	private Texture GetHeadTexture( string sFileName ) {
		if( m_mapHeadTextures.ContainsKey( sFileName ) ) {
			return m_mapHeadTextures[ sFileName ];
		}
		Texture tHead = Resources.Load( sFileName, typeof( Texture ) ) as Texture;
		if( tHead != null ) {
			m_mapHeadTextures.Add( sFileName, tHead );
			return tHead;
		}
		return null;
	}
	
	/// <summary>
	/// Alias for the row-to-ID map of the tab on screen. The friend scroll menu's row indices are
	/// looked up here.
	/// </summary>
	private Dictionary<int, string> m_mapContactIdxToID	= new Dictionary<int, string>();
	/// <summary>
	/// Per-tab maps from row index to character ID. Indices are 0-based and follow the enumeration
	/// order of the list they were built from.
	/// </summary>
	private Dictionary<int, string> m_mapFriendIdxToID	= new Dictionary<int, string>();
	private Dictionary<int, string> m_mapInviteeIdxToID	= new Dictionary<int, string>();
	private Dictionary<int, string> m_mapInviterIdxToID	= new Dictionary<int, string>();
	private Dictionary<int, string> m_mapSearchResultIdxToID	= new Dictionary<int, string>();
	/// <summary>
	/// Alias for the ID-to-entry map of the tab on screen. Synced clears and refills the tab maps
	/// in place, so an alias that points at one of them sees the new data without being reassigned.
	/// </summary>
	private Dictionary<string, CContactListEntry> m_mapContactList	= new Dictionary<string, CContactListEntry>();
	private Dictionary<string, CContactListEntry> m_mapFriendList	= new Dictionary<string, CContactListEntry>();
	private Dictionary<string, CContactListEntry> m_mapInviteeList	= new Dictionary<string, CContactListEntry>();
	private Dictionary<string, CContactListEntry> m_mapInviterList	= new Dictionary<string, CContactListEntry>();
	private Dictionary<string, CContactListEntry> m_mapSearchResultList	= new Dictionary<string, CContactListEntry>();
	
	// 敵我士氣設定
	private int[] m_iMoralBonusUIContentIDs = { 1122, 1123, 1125, 1121, 1127, 1128 };
	
	/// <summary>
	/// Persisted friend count; 0 when nothing has been stored yet.
	/// </summary>
	public static int GetFreindCount() {
		return MPlayerPrefab.GetInt( "Friend_Count", 0 );
	}
	/// <summary>
	/// Stores the count and saves the prefs straight away.
	/// </summary>
	private static void SetFreindCount( int iNum ) {
		MPlayerPrefab.SetInt( "Friend_Count", iNum );
		MPlayerPrefab.Save();
	}
	
// ##############################################################
#region Main Function

	static private FriendPage m_Instance;
	/// <summary>
	/// Set in Awake and reset to null in OnDestroy, so it is null whenever no page is alive.
	/// </summary>
	static public FriendPage Instance { get { return m_Instance; } }
	
	void OnDestroy()
	{
		// Also removes the contact-system handler that Awake registered.
		m_Instance	= null;
		MRelease.ClearAllObjectPoint( this );
		CContactSystem.RemoveEventHandler(ContactSystemEventHandler);
	}
	
	// 初始化(Load dataset  & 相關設定)
	void Awake()
	{
		m_Instance = this;
		
		// Spins until CommonData is ready, so nothing after this line runs before then. The page
		// later reads UI text and the item table from CommonData.
		while(!CommonData.ReadyToUse)
		{
		}
		
		if(m_tOpaque == null)
		{
			m_tOpaque = Resources.Load(m_sOpaqueTexture) as Texture;
		}
		
		if(m_tOpaqueButtom == null)
		{
			m_tOpaqueButtom = Resources.Load(m_sOpaqueButtomTexture) as Texture;
		}
		
		// 產生角色(*Debug)
		m_iFriendCount = GetFreindCount();
		// The model that shows both the player's own character and any selected contact;
		// _ShowFriendCharacter overwrites its equipment.
		GameObject pc = new GameObject( "MainPlayer" );
		m_PC = pc.AddComponent<CMainPlayer>();
		
		// Hidden at once; it only draws through OnGUI_Morale.
		m_uiMorale = gameObject.AddComponent<CUIFadeInOut>();
		m_uiMorale.m_fnOnGUI = OnGUI_Morale;
		m_uiMorale.Hide();
		
		// 相關按鈕
		m_uiTypeScrollMenu = (CUIScrollMenu)GameObject.Find("TypeScrollMenu").GetComponent(typeof(CUIScrollMenu));
		// The tab menu is locked, while the friend list below stays vertically draggable even when
		// it holds few rows.
		m_uiTypeScrollMenu.m_fnOnGUI = OnTypeScrollMenuGUI;
		m_uiTypeScrollMenu.bLocked = true;
		
		m_uiFriendScrollMenu = (CUIScrollMenu)GameObject.Find("FriendScrollMenu").GetComponent(typeof(CUIScrollMenu));
		m_uiFriendScrollMenu.m_fnOnGUI = OnFriendScrollMenuGUI;
		m_uiFriendScrollMenu.bAlwaysDraggableY = true;
		
		m_ScrollPoint = GameObject.Find("ScrollPoint").GetComponent<ScrollPoints>();
		
		// Both button rects start at the origin with one grid cell's size; the scroll menus call
		// the row callbacks once per cell.
		m_rTypeBtnRect = new Rect( 0, 0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight );
		m_rFriendEntryBtnRect = new Rect( 0, 0, m_uiFriendScrollMenu.m_fGridWidth, m_uiFriendScrollMenu.m_fGridHeight );
		// The entry texture's size takes precedence over the grid cell size.
		if( m_tFriendEntry )
		{
			m_rFriendEntryBtnRect.width = m_tFriendEntry.width;
			m_rFriendEntryBtnRect.height = m_tFriendEntry.height;
		}
		
		// 向GameCenter API取得遊戲中心好友名單
		if( IGameCenter.IsLoggedInGameCenter )
		{
			// Requests Game Center friends only when the player is logged into Game Center.
			ServerInterface.AuthenticateLocalPlayerWithFriends();
		}
		
		// Add event handler
		CContactSystem.AddEventHandler(ContactSystemEventHandler);
		
		// 向server取得完整聯絡人清單
		CContactSystem.GetContactList();
		
		// 取得協防次數
		CContactSystem.GetAndResetHiredCount();
		
		// These textures are required, since their sizes are read here without a null check. Only
		// the size is taken from them; positions come from the inspector.
		m_rTitleBarRect.width = m_tTitleBarTexture.width;
		m_rTitleBarRect.height = m_tTitleBarTexture.height;
		
		// Only the width is taken from the texture; the height stays as set in the inspector.
		m_rIllustrationBarRect.width = m_tIllustrationBarTexture.width;
		
		m_rFriendIconRect.width = m_tFriendIconTexture.width;
		m_rFriendIconRect.height = m_tFriendIconTexture.height;
		
		m_rButtomLineRect.width = m_tButtomLineTexture.width;
		m_rButtomLineRect.height = m_tButtomLineTexture.height;
		
		m_rSmallWindowRect.width = m_tSmallWindowTexture.width;
		m_rSmallWindowRect.height = m_tSmallWindowTexture.height;
		
		m_rBigWindowRect.width = m_tBigWindowTexture.width;
		m_rBigWindowRect.height = m_tBigWindowTexture.height;
		
		// Each adjustment below is a fixed offset in GUI units, applied once, so Awake must not
		// run twice on one object.
		if(m_bIs960x640)
		{
			m_uiTypeScrollMenu.m_rFrameRect.y += 55;
			m_uiFriendScrollMenu.m_rFrameRect.height -= 100;
			m_uiFriendScrollMenu.m_rFrameRect.y += 55;
			m_rTitleBarRect.y += 55;
			m_rModeTitleRect.y += 55;
			m_rIllustrationBarRect.y += 55;
			m_rIllustrationRect.y += 55;
			m_rButtomLineRect.y -= 30;
			m_rModelChangeBtnRect.x -= 30;
			m_rModelChangeBtnRect.y -= 55;
			m_rNickNameAndID.y -= 20;
			m_rTextFieldRect.y -= 30;
			m_rTextFieldTextRect.y -= 30;
			m_rFriendSearchBtn.y -= 30;
			m_rFriendSearchCancelBtn.y -= 30;
			
			m_vOpaquePos.y += 55;
			m_vOpaqueButtomPos.y -= 30;
		}
	}
	
	/// <summary>
	/// Receives contact-system events. The object o is the list manager for Synced, a dictionary of
	/// entries for SearchResult, and a value that is formatted into the message for TooManyFriends.
	/// </summary>
	void ContactSystemEventHandler(CContactSystem.eEvent e, object o ){
		int idx = 0;
		switch( e )
		{
		// Rebuilds only the three contact tabs; search results are left as they are.
		case CContactSystem.eEvent.Synced:
			m_mapFriendIdxToID.Clear();
			m_mapFriendList.Clear();
			m_mapInviteeIdxToID.Clear();
			m_mapInviteeList.Clear();
			m_mapInviterIdxToID.Clear();
			m_mapInviterList.Clear();
			
			CContactListManager pContactListManager = o as CContactListManager;
			// The BEGIN list is used as the friend list here, and friend deletion in OnGUI also
			// removes from BEGIN.
			Dictionary<string, CContactListEntry> mapFriendList = pContactListManager.GetContactList(App.eContactListType.BEGIN);
			idx = 0;
			foreach( KeyValuePair<string, CContactListEntry> v in mapFriendList )
			{
				CContactListEntry pEntry = v.Value;
				Debug.Log( pEntry.ToString() );
				// Example: three entries yield rows 0, 1 and 2 mapped to their IDs. Dictionary.Add
				// throws if one list contains the same characterID twice.
				m_mapFriendIdxToID.Add( idx, pEntry.characterID );
				m_mapFriendList.Add( pEntry.characterID, pEntry );
				++idx;
			}

			Dictionary<string, CContactListEntry> mapInviteeList = pContactListManager.GetContactList(App.eContactListType.FriendInvitee);
			idx = 0;
			foreach( KeyValuePair<string, CContactListEntry> v in mapInviteeList )
			{
				CContactListEntry pEntry = v.Value;
				Debug.Log( pEntry.ToString() );
				m_mapInviteeIdxToID.Add( idx, pEntry.characterID );
				m_mapInviteeList.Add( pEntry.characterID, pEntry );
				++idx;
			}
			
			Dictionary<string, CContactListEntry> mapInviterList = pContactListManager.GetContactList(App.eContactListType.FriendInviter);
			idx = 0;
			foreach( KeyValuePair<string, CContactListEntry> v in mapInviterList )
			{
				CContactListEntry pEntry = v.Value;
				Debug.Log( pEntry.ToString() );
				m_mapInviterIdxToID.Add( idx, pEntry.characterID );
				m_mapInviterList.Add( pEntry.characterID, pEntry );
				++idx;
			}
			
			// With tab 3 active, no case matches, so the search results stay bound.
			switch(m_iCurrentType)
			{
			case 0:
				m_mapContactList = m_mapFriendList;
				m_mapContactIdxToID = m_mapFriendIdxToID;
				break;
			case 1:
				m_mapContactList = m_mapInviteeList;
				m_mapContactIdxToID = m_mapInviteeIdxToID;
				break;
			case 2:
				m_mapContactList = m_mapInviterList;
				m_mapContactIdxToID = m_mapInviterIdxToID;
				break;
			}
			
			// The menu must be re-initialized after the row count changes for the new rows to
			// appear.
			m_uiFriendScrollMenu.m_iRowCount = m_mapContactList.Count;
			m_uiFriendScrollMenu.Initialize();
			// Example: a stored count of 4 and 5 friends in the sync means 5 is saved and checked.
			// A drop in the count is saved the same way.
			if(m_iFriendCount != m_mapFriendList.Count)
			{
				m_iFriendCount = m_mapFriendList.Count;
				SetFreindCount(m_iFriendCount);
				m_PC.m_AchievementCheck.CheckPlayerFriendAmount(m_iFriendCount);
			}
			
			break;
		case CContactSystem.eEvent.HelperListResult:
			break;
		// Clears the pending flag and rebuilds the search maps. The search results are then bound
		// as the shown list whichever tab is active.
		case CContactSystem.eEvent.SearchResult:
			m_bIsSearching = false;
			m_mapSearchResultIdxToID.Clear();
			m_mapSearchResultList.Clear();
			
			Dictionary<string, CContactListEntry> mapSearchResultList = o as Dictionary<string, CContactListEntry>;
			idx = 0;
			foreach( KeyValuePair<string, CContactListEntry> v in mapSearchResultList )
			{
				CContactListEntry pEntry = v.Value;
				Debug.Log( pEntry.ToString() );
				m_mapSearchResultIdxToID.Add( idx, pEntry.characterID );
				m_mapSearchResultList.Add( pEntry.characterID, pEntry );
				++idx;
			}
			m_mapContactList = m_mapSearchResultList;
			m_mapContactIdxToID = m_mapSearchResultIdxToID;
			
			m_uiFriendScrollMenu.m_iRowCount = m_mapContactList.Count;
			m_uiFriendScrollMenu.Initialize();
			// A result with rows closes the search window and enables dragging so the rows can be
			// browsed. An empty result keeps the window open, shows the not-found label and clears
			// the typed text.
			if (m_uiFriendScrollMenu.m_iRowCount != 0)
	        {
	            m_bAddFriendBox = false;
	            m_uiFriendScrollMenu.bDraggableY = true;
	        }
	        else
	        {
	            m_bFindNobody = true;
	            m_sTextField = string.Empty;
	        }
			break;
		case CContactSystem.eEvent.TooManyFriends:
			// UI text 2235 is used as a format string, with o's text filling its placeholder.
			CUISystemMsg.Popup( string.Format( CommonData.UIContent( 2235 ), o.ToString() ) );
			break;
		case CContactSystem.eEvent.GetHelperReward:
			// Reloads the player's data after a helper reward.
			m_PC.LoadData();
			break;
		}
	}
	
	// Use this for initialization
	void Start () {
		// 檢查登入狀態
		if(!CAccount.isLoggedIn)
		{
			// If the account is not logged in, it logs in and asks for the contact list again once
			// the login succeeds. Awake's earlier request is not withdrawn.
			CWebAPI.Login((bOK)=>{
				if(bOK){
					CContactSystem.GetContactList();
				}
			});
		}
		
		CUICommon.AutoReplaceAllFontsAndTextures (this, "ScenePageData/FriendPage/ENG/");
			
		// PC設定 
		m_PC.LoadData();
		// The model starts as the player's own character, with type 0 and in robot mode.
		m_PC.SetCharacterType(0);  // Just for record , set no more
		m_PC.SwitchRobotMode();
		
		// 玩家跟著背景運動
		m_PC.SetParent(m_PC.transform);
		
		// 相關設定(Finding the objs)
		GameObject viewer = GameObject.Find("PCViewerCamera");
		// Looks up the main viewer camera first and falls back to the second camera name. If
		// neither exists, m_pViewer stays null.
		if( viewer != null ) {
			m_pViewer = viewer.GetComponent<MPlayerViewer>();
			m_pViewer.SetPlayer( m_PC );
		} else { // Non-pro自動替換
			viewer = GameObject.Find("PCViewerCamera_nonpro");
			if( viewer ) {
				m_pViewer = viewer.GetComponent<MPlayerViewer>();
				m_pViewer.SetPlayer( m_PC );
			}
		}
		GameObject GSFXiewer = GameObject.Find("PCSFXViewerCamera");
		if( GSFXiewer ) {
			m_pSFXViewer = GSFXiewer.GetComponent<MPlayerViewer>();
			// The item table is indexed directly, so the equipped weapon's ID must exist in it.
			m_pSFXViewer.SetSFXMaterial( CommonData.m_pItemTable.m_mapEntry[ m_PC.GetEquipCurrentWeapon() ].m_sShopSFX );
		}
		
		// player attribute
		GameObject pHUDObj = GameObject.Find("PlayerHUD");
		if(pHUDObj != null){
			MPlayerHUD pHUD = pHUDObj.GetComponent<MPlayerHUD>();
			
			pHUD.SetPlayer( m_PC );
		}
		else{
			Debug.Log("FriendPage: Have not PlayerHUD!!");
		}
		
		//hide TapjoyAD tool
		ITapjoyAD.HideAD();
		
		//頁面提示
		CUIPrompt.Popup(18);
		
		if(m_bTest)
		{
			CWebAPI.Login( (bool result) => {
				if(result)
				{
					CContactSystem.GetContactList();
				}
			});
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Reloading the model from Update lets the flag be set from the inspector or from code at
		// any time.
		if(m_bLoadFriendModel)
		{
			_ShowFriendCharacter(m_sSelectedFriendID);
			m_bLoadFriendModel = false;
		}
		// Passes the row count for both of the first two arguments, together with the current row.
		if (m_ScrollPoint)
			m_ScrollPoint.Reset( m_uiFriendScrollMenu.m_iRowCount, m_uiFriendScrollMenu.m_iRowCount, m_uiFriendScrollMenu.iRowIdx);
		
		// The up and down callbacks are assigned again every frame.
		m_ScrollPoint.m_fnUp = _UpRow;
		m_ScrollPoint.m_fnDown = _DownRow;
		
	}
	
	/// <summary>
	/// Moves the friend menu one row up or down relative to its current row; the limits are left to
	/// GotoRow.
	/// </summary>
	void _UpRow()
	{
		m_uiFriendScrollMenu.GotoRow( m_uiFriendScrollMenu.iRowIdx - 1);
	}
	
	void _DownRow()
	{
		m_uiFriendScrollMenu.GotoRow( m_uiFriendScrollMenu.iRowIdx + 1);
	}
	
	void OnGUI()
	{
		if(m_bTestLoadTable)
		{
			CContactSystem.GetContactList();
			m_bTestLoadTable = false;
		}
		
		// Draws at depth 0 through the shared scaling matrix; the tab menu callback uses depth 1.
		GUI.depth = 0;
		GUI.matrix = CUICommon.GUIMatrix;
		if( m_Skin ) {
			GUI.skin = m_Skin;
		}
		
		GUI.DrawTexture(m_rTitleBarRect, m_tTitleBarTexture);
		GUI.DrawTexture(m_rIllustrationBarRect, m_tIllustrationBarTexture);
		GUI.DrawTexture(m_rButtomLineRect, m_tButtomLineTexture);
		
		CUICommon.DrawTexture(m_tOpaque, m_vOpaquePos);
		CUICommon.DrawTexture(m_tOpaqueButtom, m_vOpaqueButtomPos);
		
		// Works on a copy so the title is drawn 30 above the inspector rect without changing the
		// field.
		Rect modeTitleRect = new Rect(m_rModeTitleRect);
		modeTitleRect.y -= 30;
		// Title text per tab; any other tab value draws no title.
		if( m_iCurrentType == 0 ) {
			CUICommon.DrawLabel( modeTitleRect, CommonData.UIContent( 2201 ), "Title");
		}
		else if( m_iCurrentType == 1 ) {
			CUICommon.DrawLabel( modeTitleRect, CommonData.UIContent( 2202 ) , "Title");
		}
		else if( m_iCurrentType == 2 ) {
			CUICommon.DrawLabel( modeTitleRect, CommonData.UIContent( 2203 ) , "Title");
		}
		else if( m_iCurrentType == 3 ) {
			CUICommon.DrawLabel( modeTitleRect, CommonData.UIContent( 2127 ) , "Title");
		}
		
		modeTitleRect.y += (30 + m_rFriendEntryBtnRect.height);
		
		// Toggles the shared model between robot and human modes.
		if( GUI.Button(m_rModelChangeBtnRect, CommonData.UIContent( 1007 ), "FriendEntryBtn"))
		{
			if( m_PC.IsRobotMode )
			{
				m_PC.SwitchHumanMode();
				if (m_bHumanReady)
				{
					m_PC.CheckPose();
				}
				m_bHumanReady = true;
			}
			else if( m_PC.IsHumanMode )
			{
				m_PC.SwitchRobotMode();
				// When going back to robot mode, it reapplies the selected contact's equipment.
				// The array is cloned so later changes to m_PC do not alter the entry.
				if( m_mapContactList.ContainsKey(m_sSelectedFriendID) )
				{
					m_PC.m_iEquipID = (int[])m_mapContactList[m_sSelectedFriendID].equipIDs.Clone();
					m_PC.LoadPartColor( m_PC.m_iEquipID, m_mapContactList[m_sSelectedFriendID].equipColors );
				}
				m_PC.CheckPose();
			}
			PlaySound.PlayUIButtonSound();
		}
		
		string sSelectedFriendName = string.Empty;
		string sSelectedFriendID = string.Empty;
		// Name and ID stay empty unless the selection exists in the shown list; the confirm text
		// and actions below use these copies.
		if(m_mapContactList.Count != 0 && m_sSelectedFriendID != string.Empty && m_mapContactList.ContainsKey(m_sSelectedFriendID))
		{
			CContactListEntry entry = m_mapContactList[m_sSelectedFriendID];
			sSelectedFriendName = entry.name;
			sSelectedFriendID = entry.characterID;
		}
		
		// Draw different illustration by each menu
		if( m_iCurrentType == 0 )
		{
			GUI.Label(m_rIllustrationRect, CommonData.UIContent( 2204 ), "Intro");
			
			// draw 'delete confirm' box
			if (m_bConfirmBox)
			{
				GUI.DrawTexture(m_rMaskRect, m_tMaskTexture);
				GUI.DrawTexture(m_rSmallWindowRect, m_tSmallWindowTexture);
				
				GUI.Label(m_rSmallWindowTitleRect, CommonData.UIContent( 2207 ), "WindowTitle");
				GUI.Label(m_rSmallWindowIllustration, CommonData.UIContent( 2210 ).Replace("%NAME", sSelectedFriendName), "WindowIllustration");
				// Both buttons close the window and restore dragging. Confirm also sends the
				// request and clears the selection, while the list itself changes only when the
				// next Synced event arrives.
				if (GUI.Button(m_rConfirmBtn, CommonData.UIContent( 12043 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					CContactSystem.RemoveContact((App.eContactListType.BEGIN),sSelectedFriendID);
					m_sSelectedFriendID = string.Empty;
					PlaySound.PlayUIButtonSound();
				}
				if (GUI.Button(m_rCancelBtn, CommonData.UIContent( 12044 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					PlaySound.PlayUIReturnSound();
				}
			}
		}
		else if( m_iCurrentType == 1 )
		{
			// Tab 1: the confirm window withdraws a sent invitation by removing the contact from
			// the invitee list.
			GUI.Label(m_rIllustrationRect, CommonData.UIContent( 2205 ), "Intro");
			
			// draw 'cancel invitation confirm' box
			if (m_bConfirmBox)
			{
				GUI.DrawTexture(m_rMaskRect, m_tMaskTexture);
				GUI.DrawTexture(m_rSmallWindowRect, m_tSmallWindowTexture);
				
				GUI.Label(m_rSmallWindowTitleRect, CommonData.UIContent( 2224 ), "WindowTitle");
				GUI.Label(m_rSmallWindowIllustration, CommonData.UIContent( 2211 ).Replace("%NAME", sSelectedFriendName), "WindowIllustration");
				if (GUI.Button(m_rConfirmBtn, CommonData.UIContent( 12043 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					CContactSystem.RemoveContact((App.eContactListType.FriendInvitee), sSelectedFriendID);
					m_sSelectedFriendID = string.Empty;
					PlaySound.PlayUIButtonSound();
				}
				if (GUI.Button(m_rCancelBtn, CommonData.UIContent( 12044 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					PlaySound.PlayUIReturnSound();
				}
			}
		}
		else if( m_iCurrentType == 2 )
		{
			// Tab 2: confirming accepts the received invitation.
			GUI.Label(m_rIllustrationRect, CommonData.UIContent( 2206 ), "Intro");
			
			// draw 'confirm' box
			if( m_bConfirmBox )
			{
				GUI.DrawTexture(m_rMaskRect, m_tMaskTexture);
				GUI.DrawTexture(m_rSmallWindowRect, m_tSmallWindowTexture);
				
				GUI.Label(m_rSmallWindowTitleRect, CommonData.UIContent( 2209 ), "WindowTitle");
				GUI.Label(m_rSmallWindowIllustration, CommonData.UIContent( 2212 ).Replace("%NAME", sSelectedFriendName), "WindowIllustration");
				if (GUI.Button(m_rConfirmBtn, CommonData.UIContent( 12043 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					CContactSystem.ReplyFriendInvitation(sSelectedFriendID, true);
					m_sSelectedFriendID = string.Empty;
					PlaySound.PlayUIButtonSound();
				}
				if (GUI.Button(m_rCancelBtn, CommonData.UIContent( 12044 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					PlaySound.PlayUIReturnSound();
				}
			}
		}
		else if( m_iCurrentType == 3 )
		{
			GUI.Label(m_rIllustrationRect, CommonData.UIContent( 2222 ), "Intro");
			
			// draw 'confirm' box
			if( m_bConfirmBox )
			{
				GUI.DrawTexture(m_rMaskRect, m_tMaskTexture);
				GUI.DrawTexture(m_rSmallWindowRect, m_tSmallWindowTexture);
				
				GUI.Label(m_rSmallWindowTitleRect, CommonData.UIContent( 2208 ), "WindowTitle");
				GUI.Label(m_rSmallWindowIllustration, CommonData.UIContent( 2225 ).Replace("%NAME", sSelectedFriendName), "WindowIllustration");
				if (GUI.Button(m_rConfirmBtn, CommonData.UIContent( 12043 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					CContactSystem.InviteFriend(sSelectedFriendID);
					m_sSelectedFriendID = string.Empty;
					PlaySound.PlayUIButtonSound();
				}
				if (GUI.Button(m_rCancelBtn, CommonData.UIContent( 12044 ), "FriendEntryBtn"))
				{
					m_bConfirmBox = false;
					m_uiFriendScrollMenu.bDraggableY = true;
					PlaySound.PlayUIReturnSound();
				}
			}
		}
		
		// draw 'search friend' box
		if( m_bAddFriendBox )
		{
			GUI.DrawTexture(m_rMaskRect, m_tMaskTexture);
			GUI.DrawTexture(m_rBigWindowRect, m_tBigWindowTexture);
			
			GUI.Label(m_rBigWindowTitleRect, CommonData.UIContent( 2127 ), "WindowTitle");
			GUI.Label(m_rSelectMode, CommonData.UIContent( 2220 ), "BigWindowIllustration");
			GUI.Label(m_rNickNameAndID, CommonData.UIContent( 2221 ), "BigWindowIllustration");
			
			if (m_bFindNobody)
			{
				// Spans the not-found label across the big window, reset every frame; only its y
				// and height come from the inspector.
				m_rFindNobodyRect.x = m_rBigWindowRect.x;
				m_rFindNobodyRect.width = m_rBigWindowRect.width;
				GUI.Label(m_rFindNobodyRect, CommonData.UIContent( 2223 ), "SearchFriendError");
				
			}
			// The two mode buttons act as radio buttons: the selected style marks the current
			// m_iAddFriendMode.
			if (GUI.Button(m_rSearchByNicknameBtn, CommonData.UIContent( 2216 ), (m_iAddFriendMode == 1) ? "SearchFriendSelectedBtn" : "SearchFriendBtn"))
			{
				m_iAddFriendMode = 1;
				PlaySound.PlayUIButtonSound();
			}
			if (GUI.Button(m_rSearchByIDBtn, CommonData.UIContent( 2217 ), (m_iAddFriendMode == 2) ? "SearchFriendSelectedBtn" : "SearchFriendBtn"))
			{
				m_iAddFriendMode = 2;
				PlaySound.PlayUIButtonSound();
			}
			// System suggestions need no text; a click while a search is pending is ignored.
			if (GUI.Button(m_rSystemAdviceBtn, CommonData.UIContent( 2218 ), "FriendEntryBtn"))
			{
				if(!m_bIsSearching)
				{
					m_bIsSearching = true;
					CContactSystem.SearchFriendBySystem();
					PlaySound.PlayUIButtonSound();
				}
			}
			// An empty label is drawn as the field's backdrop, then the text is drawn again with
			// the dynamic font.
			m_sTextField = GUI.TextField (m_rTextFieldRect, m_sTextField, 24);
			GUI.Label (m_rTextFieldTextRect, string.Empty, "TextFieldText");
			CUICommon.DrawLabelWithDynamicFont (m_rTextFieldTextRect, m_sTextField, "TextFieldText", m_UIOptions);
			
			// The button is drawn before the pending check, so it stays visible while a search
			// runs. Empty text plays the click sound but sends nothing.
			if (GUI.Button(m_rFriendSearchBtn, CommonData.UIContent( 2219 ), "FriendEntryBtn") && !m_bIsSearching)
			{
				PlaySound.PlayUIButtonSound();
				if( m_sTextField != string.Empty )
				{
					switch( m_iAddFriendMode )
					{
					case 1:
						m_bIsSearching = true;
						CContactSystem.SearchFriendByName( m_sTextField );
						break;
					case 2:
						m_bIsSearching = true;
						CContactSystem.SearchFriendByID( m_sTextField );
						break;
					}
				}
			}
			
			if (GUI.Button(m_rFriendSearchCancelBtn, CommonData.UIContent( 2214 ), "FriendEntryBtn"))
			{
				m_bAddFriendBox = false;
				// Cancelling returns to the tab that was open before search and binds that tab's list
				// again.
				m_iCurrentType = m_iPreCurrentType;
				// If the previous tab was also 3, none of these branches match and the current
				// binding is kept.
				if(m_iCurrentType == 0) { m_mapContactList = m_mapFriendList; m_mapContactIdxToID = m_mapFriendIdxToID; }
				else if(m_iCurrentType == 1) { m_mapContactList = m_mapInviteeList; m_mapContactIdxToID = m_mapInviteeIdxToID; }
				else if(m_iCurrentType == 2) { m_mapContactList = m_mapInviterList; m_mapContactIdxToID = m_mapInviterIdxToID; }
				m_uiFriendScrollMenu.bDraggableY = true;
				m_uiFriendScrollMenu.m_iRowCount = m_mapContactList.Count;
				m_uiFriendScrollMenu.Initialize();
				PlaySound.PlayUIReturnSound();
			}
		}
	}
	
#endregion
// ##############################################################
#region draw active status function
	
	void OnTypeScrollMenuGUI (int iColIdx, int iRowIdx)
	{
		// Draw and click callback for each tab button; iColIdx is the tab number and also indexes
		// the style arrays.
		if( m_Skin ) {
			GUI.skin = m_Skin;
		}
		
		GUI.depth = 1;
		string sTypeMenuStyle = string.Empty;
		if (m_iCurrentType == iColIdx)
		{
			sTypeMenuStyle = m_sFocusTypeMenuStyle[iColIdx];
		}
		else
		{
			sTypeMenuStyle = m_sTypeMenuStyle[iColIdx];
		}
		
		// A click that ends a drag of the tab menu is not taken as a tab selection.
		if( GUI.Button(m_rTypeBtnRect, string.Empty, sTypeMenuStyle) && !m_uiTypeScrollMenu.bDragged)
		{
			
			m_sSelectedFriendID = string.Empty;
			if(iColIdx < 4)
			{
				// Clicking the active tab again makes it both the previous and the current tab.
				m_iPreCurrentType = m_iCurrentType;
				m_iCurrentType = iColIdx;
			}
			
			m_bConfirmBox = false;
			m_bAddFriendBox = false;
			m_uiFriendScrollMenu.bDraggableY = true;
			// Tabs 0 to 2 bind their maps and reset the list to the new row count.
			if(iColIdx == 0)
			{
				m_mapContactList = m_mapFriendList;
				m_mapContactIdxToID = m_mapFriendIdxToID;
				m_uiFriendScrollMenu.m_iRowCount = m_mapContactList.Count;
				m_uiFriendScrollMenu.Initialize();
			}
			else if(iColIdx == 1)
			{
				m_mapContactList = m_mapInviteeList;
				m_mapContactIdxToID = m_mapInviteeIdxToID;
				m_uiFriendScrollMenu.m_iRowCount = m_mapContactList.Count;
				m_uiFriendScrollMenu.Initialize();
			}
			else if(iColIdx == 2)
			{
				m_mapContactList = m_mapInviterList;
				m_mapContactIdxToID = m_mapInviterIdxToID;
				m_uiFriendScrollMenu.m_iRowCount = m_mapContactList.Count;
				m_uiFriendScrollMenu.Initialize();
			}
			else if(iColIdx == 3)
			{
				m_bAddFriendBox = true;
				m_bConfirmBox = false;
				m_uiFriendScrollMenu.bDraggableY = false;
				m_uiFriendScrollMenu.m_iRowCount = 0;
				m_uiFriendScrollMenu.Initialize();
				m_bFindNobody = false;
			}
			
			PlaySound.PlayUIButtonSound();
		}
	}
	
	/// <summary>
	/// Alternative tab callback: only tab 0 gets its normal or selected texture, and every other
	/// tab shows the locked texture.
	/// </summary>
	void OnTypeScrollMenuGUI_lite (int iColIdx, int iRowIdx)
	{
		if( m_Skin ) {
			GUI.skin = m_Skin;
		}
		
		if( iColIdx == 0 ) {
			CUICommon.DrawTexture( m_uiTypeScrollMenu.iColIdx == 0 ? m_tSelectedTypeMenuItems[ 0 ] : m_tTypeMenuItems[ 0 ] );
		}
		else
		{
			CUICommon.DrawTexture( m_tLockedMenuItem );
		}
	}
	
	/// <summary>
	/// Row callback for the friend menu: it draws the row and turns a plain click into a selection.
	/// </summary>
	void OnFriendScrollMenuGUI (int iColIdx, int iRowIdx)
	{
		if( m_Skin ) {
			GUI.skin = m_Skin;
		}
		
		// A row index with no mapped ID draws nothing.
		if(!m_mapContactIdxToID.ContainsKey(iRowIdx))
		{
			return;
		}

		string sFriendID = m_mapContactIdxToID[iRowIdx];
		_DrawFriendEntry(sFriendID);
		// Ignored while a confirm window is open, after a drag, or when the row is already
		// selected, so the model is not rebuilt for nothing.
		if (!m_bConfirmBox && GUI.Button(m_rFriendEntryBtnRect, string.Empty) && !m_uiFriendScrollMenu.bDragged && m_sSelectedFriendID != sFriendID)
		{
			m_sSelectedFriendID = sFriendID;
			_ShowFriendCharacter(m_sSelectedFriendID);
			PlaySound.PlayUIButtonSound();
		}
		
	}
	
	/// <summary>
	/// Alternative row callback that reads the friend map directly, so it requires that index to
	/// exist there.
	/// </summary>
	void OnFriendScrollMenuGUI_lite (int iColIdx, int iRowIdx)
	{
		
		if( m_Skin ) {
			GUI.skin = m_Skin;
		}
		
		string sFriendID = m_mapFriendIdxToID[iRowIdx];
		
		// Draws the chain link below every row except the last; example: with 3 rows, rows 0 and 1
		// get it.
		if( iRowIdx < m_uiFriendScrollMenu.m_iRowCount - 1 )
			CUICommon.DrawTexture( m_tChainsTexture,m_vChainsTexturePos);
		
		_DrawFriendEntry(sFriendID);
	}
	
	/// <summary>
	/// Draws one contact row and its action button. An ID that is not in the shown list gets a
	/// blank entry at half brightness, and the previous GUI color is restored afterwards.
	/// </summary>
	void _DrawFriendEntry(string sFriendID)
	{
		if(!m_mapContactList.ContainsKey(sFriendID))
		{
			// Draw empty friend entry
			Color oGUIColor = GUI.color;
			GUI.color = new Color(0.5f,0.5f,0.5f,1.0f);
			CUICommon.DrawTexture(m_tFriendEntry);
			GUI.color = oGUIColor;
			return;
		}
		
		CContactListEntry pEntry = m_mapContactList[sFriendID];
		
		if(m_sSelectedFriendID == sFriendID)
		{
			CUICommon.DrawTexture(m_tFriendSelected);
		}
		else
		{
			CUICommon.DrawTexture(m_tFriendEntry);
		}
		
		GUI.DrawTexture (m_rFriendIconRect, m_tFriendIconTexture);
		// The head texture may be null when its file cannot be loaded.
		GUI.DrawTexture (m_rFriendPictureRect, GetHeadTexture(pEntry.sHeadTexture));
		CUICommon.DrawLabelWithDynamicFont(m_rFriendNameRect, pEntry.name, "Name");
		CUICommon.DrawLabel(m_rFriendLevelRect, "Lv." + pEntry.level, "Level");
		CUICommon.DrawLabel(m_rFriendLoginTimeLabelRect, CommonData.UIContent( 2231 ), "LoginTime");
		CUICommon.DrawLabel(m_rFriendLoginTimeRect, LastLoginTime(pEntry.loginTime), "LoginTime");
		
		// The action button selects the row, shows its model and opens the confirm window for the
		// current tab. Tabs 2 and 3 share one label, and clicks are ignored while the search
		// window is open.
		if (m_iCurrentType == 0)
		{
			if (GUI.Button(m_rFriendBtnRect, CommonData.UIContent( 2213 ), "FriendEntryBtn") && !m_bAddFriendBox)
			{
				m_sSelectedFriendID = sFriendID;
				_ShowFriendCharacter(m_sSelectedFriendID);
				m_bConfirmBox = true;
				m_uiFriendScrollMenu.bDraggableY = false;
				PlaySound.PlayUIButtonSound();
			}
		}
		else if (m_iCurrentType == 1)
		{
			if (GUI.Button(m_rFriendBtnRect, CommonData.UIContent( 2214 ), "FriendEntryBtn") && !m_bAddFriendBox)
			{
				m_sSelectedFriendID = sFriendID;
				_ShowFriendCharacter(m_sSelectedFriendID);
				m_bConfirmBox = true;
				m_uiFriendScrollMenu.bDraggableY = false;
				PlaySound.PlayUIButtonSound();
			}
		}
		else if (m_iCurrentType == 2 || m_iCurrentType == 3)
		{
			if (GUI.Button(m_rFriendBtnRect, CommonData.UIContent( 2215 ), "FriendEntryBtn") && !m_bAddFriendBox)
			{
				m_sSelectedFriendID = sFriendID;
				_ShowFriendCharacter(m_sSelectedFriendID);
				m_bConfirmBox = true;
				m_uiFriendScrollMenu.bDraggableY = false;
				PlaySound.PlayUIButtonSound();
			}
		}
		
	}
	
	/// <summary>
	/// Draw callback for m_uiMorale; it draws nothing.
	/// </summary>
	void OnGUI_Morale( float fFadeFactor )
	{
		
	}
	
	/// <summary>
	/// An empty ID or an ID not in the shown list hides both viewers. Otherwise it copies the
	/// contact's sex and a clone of its equipment IDs, equips the items in slots 13 and 6 when the
	/// table has them, reloads the avatar and its colors, and shows the main viewer.
	/// </summary>
	void _ShowFriendCharacter(string sFriendID)
	{
		if(sFriendID == string.Empty)
		{
			m_pViewer.gameObject.active = false;
			if(m_pSFXViewer)
				m_pSFXViewer.gameObject.active = false;
			return;
		}
		
		if(!m_mapContactList.ContainsKey(sFriendID))
		{
			m_pViewer.gameObject.active = false;
			if(m_pSFXViewer)
				m_pSFXViewer.gameObject.active = false;
			return;
		}
		
		//顯示玩家
		m_PC.SEX = m_mapContactList[sFriendID].sex;
		m_PC.m_iEquipID = (int[])m_mapContactList[sFriendID].equipIDs.Clone();
		if( CommonData.m_pItemTable.m_mapEntry.ContainsKey( m_PC.m_iEquipID[ 13 ] ) ) {
			m_PC.EquipItem( CommonData.m_pItemTable.m_mapEntry[ m_PC.m_iEquipID[ 13 ] ] );
		}
		if( CommonData.m_pItemTable.m_mapEntry.ContainsKey( m_PC.m_iEquipID[ 6 ] ) ) {
			m_PC.EquipItem( CommonData.m_pItemTable.m_mapEntry[ m_PC.m_iEquipID[ 6 ] ] );
		}
		m_PC.CheckEquipID();
		m_PC.ReLoadAvatarBoth();
		m_PC.LoadPartColor( m_PC.m_iEquipID, m_mapContactList[sFriendID].equipColors );
		m_pViewer.gameObject.active = true;
	}
	
	/// <summary>
	/// Formats the time since the last login, measured against server time. More than 604800
	/// seconds (7 days) gives the date as year-month-day. More than 86400 seconds gives whole days,
	/// so 302400 seconds gives 3. Anything shorter gives hour:minute without zero padding, so 9:05
	/// prints as 9:5.
	/// </summary>
	string LastLoginTime(DateTime loginTime)
	{
		string last = string.Empty;
		DateTime now = CWebService.serverTime;
		TimeSpan time = now - loginTime;
		if(time.TotalSeconds > 604800)
		{
			last = loginTime.Year + "-" + loginTime.Month + "-" + loginTime.Day;
		}
		else if(time.TotalSeconds > 86400)
		{
			int day = (int)(time.TotalSeconds/86400);
			last = CommonData.UIContent( 2232 ).Replace("%DAY", day.ToString());
		}
		else
		{
			last = loginTime.Hour + ":" + loginTime.Minute;
		}
		return last;
	}
#endregion
}
