/*
 * Runs the in-game store screen as a Unity MonoBehaviour, drawn each frame through immediate-mode
 * GUI. Awake builds the player object, lays out the fixed-position rectangles and gives the
 * showcase component its own copy of the store table. Start loads the player, links the viewers,
 * HUD and fight record, pays pending rewards and requests a server price update. From then on,
 * OnGUI switches between the category tabs (shop and bag) and the robot colour-change panel, while
 * purchases flow through StorePageBuyItem and the app-store callbacks. Most state lives in fields
 * shared by OnGUI and the purchase helpers, such as m_iBagIndex, the PartColor slots, TotalCost
 * and the confirmation flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StorePage : MonoBehaviour
{
	public int guiDepth = -1;
	public bool guiLayout = true;
	public GUISkin m_Skin = null;
	
	private MPlayerHUD m_pPlayerHUD = null;
	private MPlayerViewer m_pSFXViewer = null;
	
	private int m_iSelectIcon = 0;
	public Texture toggleBarNewIcon = null;
	/// <summary>
	/// Six category tabs drawn in OnGUI. Each handler clears the other five, so at most one is set
	/// after its frame.
	/// </summary>
	private bool[] toggleBar = { true, false, false, false, false, false };
	private Rect[] toggleBarRect = new Rect[6];
	/// <summary>
	/// Static, so "new" badges for the first four tabs stay set across store page instances for the
	/// rest of the run. _CheckNewIcon sets a badge and opening that tab clears it.
	/// </summary>
	private static bool[] toggleBarNew = {false, false, false, false};
	
	/// <summary>
	/// Five part toggles in the colour panel. Only entries 0 to 4 have rectangles, so entry 5 is
	/// only ever cleared.
	/// </summary>
	private bool[] ColorToggleBar = { true, false, false, false, false, false };
	private Rect[] ColorToggleBarRect = new Rect[5];
	
	private Rect m_rShopBtn;
	private Rect m_rBagBtn;
	private Rect m_rColorChangeBtn;
	public Rect m_rRevertEquipBtn;
	public Rect m_rConfirmColorChangeBtn = new Rect( 15, 550, 180, 40 );
	
	public int m_iBagIndex = 0;
	private bool m_bIsHumanPreviewEquip = false;
	private bool m_bIsRobotPreviewEquip = false;
	private bool m_bModelIsHuman = false;
	
	public Rect m_rFirstColorTicketBtn = new Rect( 225, 120, 68, 70 );
	private Rect m_rColorTicketBtn;
	public Texture NonColorTicketTexture = null;
	public Rect FrameBarTopRect;
	public Rect FrameBarButtomRect;
	public Texture FrameBarTop = null;
	public Texture FrameBarButtom = null;	
	public Texture ColorChangeArrow = null;
	public Rect ColorChangeArrowRect;
	public Texture LockedIcon = null;
	public Rect LockedIconRect;
	public Texture ColorChangeUnable = null;
	public Rect[] ColorChangeUnableRect;
	
	private bool ConfirmBuyAllColor = false;
	public Rect BuyColorLabelRect_1;
	public Rect BuyColorLabelRect_2;
	
	private int lockedColorCount = 0;
	public Rect m_rRevertColorBtn;
	
	/// <summary>
	/// Indexed by money type value. The confirm-all button fills it from the locked parts, and
	/// ExpendAll reads it back.
	/// </summary>
	private int[] TotalCost = new int[6];
	private bool m_bColorChange = false;
	
	public Rect[] CostIconRect;
		
	public Rect CostRect;
	public Texture CostBackGround;
	public Rect CostBackGroundRect = new Rect ( 0, 0, 110, 24 );
	
	/// <summary>
	/// One slot per robot part. The ticket handler's switch maps part ids to slots: head 0, body 1,
	/// hand 2, leg 3, back 4.
	/// </summary>
	private CPartColor[] PartColor = new CPartColor[5];
	
	private bool AskForBuyColor = false;
	
	public Rect ColorChangeMessage;
	public Rect BuyColorCostRect;
	public Rect BuyColorCostIconRect;
	public Rect BuyColorBackGroundRect = new Rect ( 0, 0, 110, 24 );
	public Rect BuyLockedColorBtn = new Rect ( 0, 0, 120, 40 );
	private int BuyColorIndex = 0;
	public Rect BuyColorIconRect;
	public Texture BuyColorConfirm;
	public Texture BuyColorCancel;
	public Rect BuyColorConfirmRect;
	private bool ConfirmBuySingleColor = false;
	public Rect ConfirmBuySingleColorIconRect;
	public Rect ConfirmBuySingleColorCostRect;
	public Rect ConfirmBuySingleColorCostIconRect;
	public Rect ConfirmBuySingleColorMessage;
	public Rect ConfirmBuySingleColorBackGroundRect = new Rect( 0, 0, 110, 24 );
	public Rect ConfirmBuySingleColorConfirmBtn = new Rect( 0, 0, 120, 40 );
	public Rect ConfirmBuySingleColorCancelBtn = new Rect( 0, 0, 120, 40 );
	public Rect ConfirmBuySingleColorConfirmRect;
	public Rect ConfirmBuySingleColorCancelRect;
	
	private Rect ChangeWeaponRect;
	private Rect ExitRect;
	
	/// <summary>
	/// Part id for the robot head, which matches ColorToggleBar starting with the head toggle
	/// selected.
	/// </summary>
	private int iColorChangeSelectedPart = 9;
	private Color[] ColorTicket = {Color.red, Color.green, Color.yellow, Color.blue};
	public Rect SelectedColorRect = new Rect ( 0, 0, 68, 70 );
	
	public Texture ColorChangeLeftFrame;
	public Rect ColorChangeLeftFrameRect;
	public Texture ColorChangeRightFrame;
	public Rect ColorChangeRightFrameRect;
	public Texture ColorChangeButtomFrame_1;
	public Rect ColorChangeButtomFrameRect_1;
	public Texture ColorChangeButtomFrame_2;
	public Rect ColorChangeButtomFrameRect_2;
	public Texture ColorChangeButtomFrame_3;
	public Rect ColorChangeButtomFrameRect_3;
	
	public Texture m_tShowcaseCrossBar = null;
	public Rect m_rShowcaseCrossBar;
	
	/// <summary>
	/// Set while an in-app purchase started from the not-enough-money dialog is pending. Update
	/// clears it after three seconds, and while it is set _BuyNotEnoughMoney does nothing.
	/// </summary>
	private bool m_bWaitIAPResponce = false;
	private float m_fWaitIAPTime = 0.0f;
	
	/// <summary>
	/// Countdown in seconds to the next asset unload and garbage collection in Update. Setting it
	/// to 1 after a purchase or equip makes the cleanup run about a second later.
	/// </summary>
	private float gcTime = 60.0f;	
	
	public CMainPlayer m_PC = null;
	
	public int m_iFocusedCategory = 0;
	public int m_iPreCategory = 0;
	
	public bool m_bResetColorTicket = false;
	
	private AchievementPushToast achievementPushToast = null;

	private GameObject playerRecordObj;
	private MPlayerRecord pPlayerRecord;
	
	private StoreShowcase m_pStoreShowcase = null;
	private StoreTable m_pActiveStoreTable = null;
	
	/// <summary>
	/// Read once when the component is constructed. Every 960x640 layout branch below depends on
	/// this value and not on a live screen query.
	/// </summary>
	private bool m_bIs960x640 = CUICommon.Is960x640;
	
	/// <summary>
	/// Product id chosen by _BuyNotEnoughMoney and kept until the player confirms the dialog in
	/// _CheckUseInGamePurchase.
	/// </summary>
	private string m_sIAPItemName = string.Empty;
	
	/// <summary>
	/// Fetches the StoreShowcase on the same GameObject the first time it is used and caches it.
	/// </summary>
	private StoreShowcase StoreShowcaseMain
	{
		get {
			if( m_pStoreShowcase == null ) {
				m_pStoreShowcase = GetComponent<StoreShowcase>();
			}
			return m_pStoreShowcase;
		}
	}
	
	/// <summary>
	/// Falls back to the shared CommonData table until Awake assigns the private clone. After that,
	/// all enable, price and reward edits go to the clone only.
	/// </summary>
	private StoreTable ActiveStoreTable
	{
		get {
			return (m_pActiveStoreTable == null) ? CommonData.m_pStoreTable : m_pActiveStoreTable;
		}
	}
	
	/// <summary>
	/// Pushes the player data through CWebAPI before dropping references, so this must come before
	/// m_PC is set to null.
	/// </summary>
	void OnDestroy()
	{
		CWebAPI.UpdatePlayerData( m_PC );
		m_PC = null;
		
		m_Skin = null;
		
		m_pPlayerHUD = null;
		
		m_pSFXViewer = null;
		
		m_pActiveStoreTable = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	void Awake()
	{
		// Spins on the main thread until CommonData reports ready, since the table lookups below
		// depend on it.
		while(!CommonData.ReadyToUse) {}
		
		GameObject mainplayerObj = new GameObject("MainPlayer");
		m_PC = mainplayerObj.AddComponent<CMainPlayer>();
		
		// The stored tab is read once and then reset to 0, so a later visit opens on the first tab
		// unless something sets ShopType again.
		m_iFocusedCategory = MPlayerPrefab.GetInt("ShopType", 0);
		m_iPreCategory = m_iFocusedCategory;
		MPlayerPrefab.SetInt("ShopType", 0);
        // Category 4 has its tab preselected in the toggle array. Values above 5 fall back to 0.
        if(m_iFocusedCategory == 4)
        {
			toggleBar[0] = false;
			toggleBar[1] = false;
			toggleBar[2] = false;
			toggleBar[3] = false;
			toggleBar[4] = true;
			toggleBar[5] = false;
		}
		else if(m_iFocusedCategory > 5) {
			m_iFocusedCategory = 0;
		}
		// Positions are offsets from the centre of the CUICommon base resolution. For example the
		// shop, bag and colour buttons sit 470, 270 and 70 units left of centre, each 180 wide.
		Vector2 center = new Vector2( CUICommon.BaseX/2, CUICommon.BaseY/2 );
		m_rShopBtn.x = center.x-470;
		m_rShopBtn.y = center.y-350;
		m_rShopBtn.width = 180;
		m_rShopBtn.height = 40;
		
		m_rBagBtn.x = center.x-270;
		m_rBagBtn.y = center.y-350;
		m_rBagBtn.width = 180;
		m_rBagBtn.height = 40;
		
		m_rColorChangeBtn.x = center.x-70;
		m_rColorChangeBtn.y = center.y-350;
		m_rColorChangeBtn.width = 180;
		m_rColorChangeBtn.height = 40;
		
		if(m_bIs960x640) {
			m_rShopBtn.y += 40;
			m_rBagBtn.y += 40;
			m_rColorChangeBtn.y += 40;
		}
		
		m_rRevertEquipBtn.width = 180;
		m_rRevertEquipBtn.height = 40;
		
		// Frame, bar, cross-bar, locked-icon and confirm/cancel rectangles take their sizes from
		// their textures. All of these textures must be assigned in the inspector or these reads
		// throw.
		ColorChangeLeftFrameRect.height = ColorChangeLeftFrame.height;
		ColorChangeRightFrameRect.height = ColorChangeRightFrame.height;
		ColorChangeButtomFrameRect_1.height = ColorChangeButtomFrame_1.height;
		ColorChangeButtomFrameRect_2.height = ColorChangeButtomFrame_2.height;
		ColorChangeButtomFrameRect_3.height = ColorChangeButtomFrame_3.height;
		
		// Tabs step 100 units to the right. Tab 5 starts at centre.x - 468 + 500, and the whole
		// row sits 30 units lower on 960x640.
		for (int i = 0; i != toggleBarRect.Length; i++) {	
			toggleBarRect[i].x = center.x-468 + (i*100);
			if(!m_bIs960x640) {
				toggleBarRect[i].y = center.y-288;
			}
			else {
				toggleBarRect[i].y = center.y-258;
			}
			toggleBarRect[i].width = 86;
			toggleBarRect[i].height = 88;
		}
		
		// Part toggles are stacked vertically 98.5 units apart. The fifth (i = 4) lands at
		// centre.y - 266 + 394 on the default layout.
		for (int i = 0; i != ColorToggleBarRect.Length; i++) {
			ColorToggleBarRect[i].x = center.x-450;
			if(!m_bIs960x640) {
				ColorToggleBarRect[i].y = center.y-266 + (i*98.5f);
			}
			else {
				ColorToggleBarRect[i].y = center.y-236 + (i*98.5f);
			}
			ColorToggleBarRect[i].width = 84;
			ColorToggleBarRect[i].height = 86;
		}
		
		ChangeWeaponRect.x = center.x+34;
		ChangeWeaponRect.y = center.y-200;
		ChangeWeaponRect.width = 94;
		ChangeWeaponRect.height = 94;
		
		m_rRevertColorBtn.width = 180;
		m_rRevertColorBtn.height = 40;
		
		FrameBarTopRect.height = FrameBarTop.height;
		FrameBarButtomRect.height = FrameBarButtom.height;
		
		m_rShowcaseCrossBar.height = m_tShowcaseCrossBar.height;
		m_rShowcaseCrossBar.width = m_tShowcaseCrossBar.width;
		
		LockedIconRect.width = LockedIcon.width;
		LockedIconRect.height = LockedIcon.height;
		
		BuyColorConfirmRect.width = BuyColorConfirm.width;
		BuyColorConfirmRect.height = BuyColorConfirm.height;
		
		ConfirmBuySingleColorConfirmRect.width = BuyColorConfirm.width;
		ConfirmBuySingleColorConfirmRect.height = BuyColorConfirm.height;
		ConfirmBuySingleColorCancelRect.width = BuyColorCancel.width;
		ConfirmBuySingleColorCancelRect.height = BuyColorCancel.height;
		
		// On 960x640 every colour panel element moves down 30 units and the showcase cross-bar
		// moves down 20, matching the lower tab row.
		if(m_bIs960x640) {
			ColorChangeLeftFrameRect.y += 30;
			ColorChangeRightFrameRect.y += 30;
			ColorChangeButtomFrameRect_1.y += 30;
			ColorChangeButtomFrameRect_2.y += 30;
			ColorChangeButtomFrameRect_3.y += 30;
			m_rConfirmColorChangeBtn.y += 30;
			m_rFirstColorTicketBtn.y += 30;
			BuyColorLabelRect_1.y += 30;
			BuyColorLabelRect_2.y += 30;
			ColorChangeMessage.y += 30;
			BuyLockedColorBtn.y += 30;
			BuyColorCostRect.y += 30;
			BuyColorCostIconRect.y += 30;
			BuyColorBackGroundRect.y += 30;
			BuyColorIconRect.y += 30;
			BuyColorConfirmRect.y += 30;
			ConfirmBuySingleColorIconRect.y += 30;
			ConfirmBuySingleColorCostRect.y += 30;
			ConfirmBuySingleColorCostIconRect.y += 30;
			ConfirmBuySingleColorMessage.y += 30;
			ConfirmBuySingleColorBackGroundRect.y += 30;
			ConfirmBuySingleColorConfirmBtn.y += 30;
			ConfirmBuySingleColorCancelBtn.y += 30;
			ConfirmBuySingleColorConfirmRect.y += 30;
			ConfirmBuySingleColorCancelRect.y += 30;
			for( int i=0; i<CostIconRect.Length; i++ ) {
				CostIconRect[i].y += 30;
			}
			m_rShowcaseCrossBar.y += 20;
		}
		
		// Prefs are initialised before the showcase gets its table, and the table is cloned so
		// server updates and reward toggles never change CommonData.m_pStoreTable.
		MPlayerPrefab.CheckInit();
		
		m_pActiveStoreTable = CommonData.m_pStoreTable.Clone();
		StoreShowcaseMain.InitializeStoreTable(m_pActiveStoreTable);
	}
	
	void Start()
	{		
		CUICommon.Scale( this.guiTexture );
		
		// Gender has to be set before LoadData. The player then starts in human mode, parented to
		// its own transform, at full HP.
		m_PC.SEX = MPlayerPrefab.GetInt("PC_Gender", 0);
		m_PC.LoadData();
		m_PC.CheckEquipedExist();
		m_PC.SwitchHumanMode();
		m_PC.SetParent( m_PC.transform );
		m_PC.AddHP( m_PC.MaxHP );
		
		string achievement_check_version = MPlayerPrefab.GetString("Achievement_Check_Version");
		// Title-suit achievements are rechecked only when the stored check version differs from
		// the server version. The version is written afterwards, so this runs once per version.
		if( achievement_check_version != ServerInterface.Version() ) {
			foreach( AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values )
			{
				if( entry.m_iType == (int)AchievementType.TitleSuit ) {
					if( m_PC.m_pItemBag.HaveHumanTitleSet(entry.m_iArg1, entry.m_iArg2) ||
						m_PC.m_pItemBag.HaveRobotTitleSet(entry.m_iArg1, entry.m_iArg2) ) {
						m_PC.m_AchievementCheck.CheckTitleSuit(entry.m_iArg1, entry.m_iArg2);
					}
				}
				else if( entry.m_iType == (int)AchievementType.TitleSuitAmount ) {
					// Misc entry 10201 supplies inclusive id ranges: params 1 to 2 for human title
					// sets, params 3 to 4 for robot ones. Each owned set in the range adds one to
					// the count passed to the achievement check.
					if( CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201) ) {
						int suit_amount = 0;
						for( int i=CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[1];
							i<=CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[2];
							i++ ) {
							if( m_PC.m_pItemBag.HaveHumanTitleSet(i, entry.m_iArg2) ) {
								suit_amount++;
							}
						}
						m_PC.m_AchievementCheck.CheckPlayerTitleSuitAmount(suit_amount, entry.m_iArg2);
					}
				}
				else if( entry.m_iType == (int)AchievementType.RobotTitleSuitAmount ) {
					if( CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201) ) {
						int suit_amount = 0;
						for( int i=CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[3];
							i<=CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[4];
							i++ ) {
							if( m_PC.m_pItemBag.HaveRobotTitleSet(i, entry.m_iArg2) ) {
								suit_amount++;
							}
						}
						m_PC.m_AchievementCheck.CheckRobotTitleSuitAmount(suit_amount, entry.m_iArg2);
					}
				}
			}
			MPlayerPrefab.SetString("Achievement_Check_Version", ServerInterface.Version());
		}
		
		// PartColor slots are created here, not in Awake. ResetSelectedColor checks for null
		// because OnGUI can call it before this runs.
		for( int i=0; i<PartColor.Length; i++ ) {
			PartColor[i] = new CPartColor();
		}
				
		// The app store object, if present, gets a reference back to this page so it can call
		// BuyMoneyItemSuccess and BuyMoneyItemFailed.
		GameObject appStore = GameObject.Find("AppStore");
		if( appStore ) {
			IAppStore pAppStore = appStore.GetComponent<IAppStore>();
			pAppStore.SetStorePage( this );
		}
		
		SendMessage( "ChangedCategory", 1 );
		
		// The normal viewer camera is used first and the "_nonpro" camera only when the normal one
		// is missing.
		GameObject pc_viewer_objref = GameObject.Find("PCViewerCamera");
		if( pc_viewer_objref ) {
			MPlayerViewer pPCViewer = pc_viewer_objref.GetComponent<MPlayerViewer>();
 			pPCViewer.SetPlayer( m_PC );
		}
		else
		{
			pc_viewer_objref = GameObject.Find("PCViewerCamera_nonpro");
			if( pc_viewer_objref ) {
				MPlayerViewer pPCViewer = pc_viewer_objref.GetComponent<MPlayerViewer>();
 				pPCViewer.SetPlayer( m_PC );
			}
		}
		
		// The effect viewer shows the shop effect of the equipped weapon. The equipped weapon id
		// must exist in the item table.
		GameObject pc_sfxviewer_objref = GameObject.Find("PCSFXViewerCamera");
		if( pc_sfxviewer_objref ) {		
			m_pSFXViewer = pc_sfxviewer_objref.GetComponent<MPlayerViewer>();
			m_pSFXViewer.SetSFXMaterial( CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX );
		}
		
		GameObject record_objref = GameObject.Find("FightingRecord");
		FightingRecord pFightingRecord = null;
		if(record_objref) {
			pFightingRecord = record_objref.GetComponent<FightingRecord>();
		}
		
		GameObject HUD_objref = GameObject.Find("PlayerHUD");
		if( HUD_objref != null ) {
			m_pPlayerHUD = HUD_objref.GetComponent<MPlayerHUD>();
			m_pPlayerHUD.SetPlayer( m_PC );
			
			if(pFightingRecord) {
				// With a fight record present, the last stage is encoded as level*10000 +
				// round*100 + log, where log = (wave-1)/10 + 1. For example level 1, round 3, wave
				// 15 gives log 2 and Selected_Last 10302, and the next wave becomes 25.
				int iLevel = MPlayerPrefab.GetInt("Selected_Level");
				int iRound = MPlayerPrefab.GetInt("Selected_Onslaught");
				int iWave = MPlayerPrefab.GetInt("Selected_Wave");
				
				int iLog = (iWave-1)/10 + 1;
				MPlayerPrefab.SetInt("Selected_Last", iLevel*10000+iRound*100+iLog);
				
				// After log 3 (wave 21 or later) the round advances and the wave restarts at 1.
				// Otherwise the wave moves on by 10.
				iLog += 1;
				if(iLog > 3) {
					iRound += 1;
					iWave = 1;
				}
				else {
					iWave += 10;
				}
					
				// The back scene is set only for a positive level. A logged-in player goes through
				// the help page, with the fight scene stored for later.
				if(iLevel > 0) {
					MPlayerPrefab.SetInt("Selected_Level", iLevel);
					MPlayerPrefab.SetInt("Selected_Onslaught", iRound);
					MPlayerPrefab.SetInt("Selected_Wave", iWave);
					
					if(CAccount.isLoggedIn) {
						m_pPlayerHUD.BackScene = "HelpPage";
						MPlayerPrefab.SetString("NextFightingScene", CommonData.FightingScene(iLevel, iWave));
					}
					else {
						m_pPlayerHUD.BackScene = CommonData.FightingScene(iLevel, iWave);
					}
				}
			}
		}
		else
			Debug.Log("StorePage: Have not PlayerHUD!!");
		
		// A single PlayerRecord object is reused across scenes: it is created with the bag logged
		// on the first visit, or restarted and relogged on later ones. DontDestroyOnLoad keeps it
		// alive after this scene unloads.
		playerRecordObj = GameObject.Find("PlayerRecord");
		if( playerRecordObj == null ) {
			playerRecordObj = new GameObject("PlayerRecord");
			pPlayerRecord = playerRecordObj.AddComponent<MPlayerRecord>();
			pPlayerRecord.ExpendLogAddBag( m_PC );
		}
		else {
			pPlayerRecord = playerRecordObj.GetComponent<MPlayerRecord>();
			pPlayerRecord.Restart();
			pPlayerRecord.ExpendLogAddBag( m_PC );
		}
		
		DontDestroyOnLoad(playerRecordObj);
		
		// The server reply arrives in _OnLoadedShopData and overwrites prices and enable states in
		// the cloned table.
		MNetDelegate.DownloadShopData("_OnLoadedShopData");
		
		// Store items are hidden before rewards are paid. _CheckReward then calls _StoreUnlock for
		// stage unlock items.
		_CheckRewardSotreItem();
		_CheckNewIcon();
		_CheckNewCompletedAchievement();
		_CheckReward();
					
		CUIPrompt.Popup( (int)CUIPrompt.EType.LevelHint );
		
		GameObject objAchievement = GameObject.Find("AchievementPushToast");
		if( objAchievement != null )
		{
			achievementPushToast = objAchievement.GetComponent<AchievementPushToast>();
			if( achievementPushToast != null )
			{
				achievementPushToast.SetPlayer(m_PC);
			}
		}
		
		// Ads are hidden on the 960x640 layout and shown bottom-left on all others. The tab
		// buttons in OnGUI follow the same rule.
		if( m_bIs960x640 )
		{
			ITapjoyAD.HideAD();
		}
		else
		{
			ITapjoyAD.DisplayAD( ITapjoyAD.EAlign.LEFT_BOTTM );
		}
	}
	
	/// <summary>
	/// Sets the revert-equip flag for whichever mode the player is in. OnGUI shows the revert
	/// button only while the matching flag and mode both hold.
	/// </summary>
	private void ShowPreviewEquipButton()
	{
		if( m_PC.IsHumanMode ) {
			m_bIsHumanPreviewEquip = true;
		}
		else if( m_PC.IsRobotMode ) {
			m_bIsRobotPreviewEquip = true;
		}
	}
	
	/// <summary>
	/// Hides reward store rows (30000 to 30003) by setting m_iEnable to 0 once their reward has
	/// been taken. The social rows stay visible per language: TW keeps 30002 and CN keeps 30003,
	/// each with its current enable value.
	/// </summary>
	private void _CheckRewardSotreItem()
	{
		if( MPlayerPrefab.HasKey("GotRateReward") ) {
			_SetEnableStoreTableItem(30000,0);
		}
		
		if( MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_"+ServerInterface.VersionForReward()) ) {
			_SetEnableStoreTableItem(30001, 0);
		}
		
		if( MPlayerPrefab.HasKey("GotSocialReward") ) {
			_SetEnableStoreTableItem(30002, 0);
			_SetEnableStoreTableItem(30003, 0);
		}
		else {
			if( MutiLanguage.GetCurLanguage() == "TW") {
				// Both rows are read straight from the map, so this branch requires ids 30002 and
				// 30003 to exist in the table.
				_SetEnableStoreTableItem(30002, ActiveStoreTable.m_mapEntry[30002].m_iEnable);
				_SetEnableStoreTableItem(30003, 0);
			}
			else if( MutiLanguage.GetCurLanguage() == "CN") {
				_SetEnableStoreTableItem(30002, 0);
				_SetEnableStoreTableItem(30003, ActiveStoreTable.m_mapEntry[30003].m_iEnable);
			}
			else {
				_SetEnableStoreTableItem(30002, 0);
				_SetEnableStoreTableItem(30003, 0);
			}
		}
		
		SendMessage( "ChangedCategory", 1 );
	}
	
	/// <summary>
	/// Ids not in the active table are ignored. The entry is changed in place, so the showcase sees
	/// the change after the next ChangedCategory message.
	/// </summary>
	private void _SetEnableStoreTableItem(int store_id, int enable)
	{
		if( ActiveStoreTable.m_mapEntry.ContainsKey(store_id) ) {
			StoreTableEntry entry = ActiveStoreTable.m_mapEntry[store_id];
			entry.m_iEnable = enable;
		}
	}
	
	/// <summary>
	/// Each one-time reward follows the same pattern: a pending flag with no matching "Got" key
	/// pays diamonds, records the "Got" key, clears the pending flag, shows a popup and saves. A
	/// second call therefore pays nothing.
	/// </summary>
	private void _CheckReward()
	{
		if( MPlayerPrefab.HasKey("GotRateReward") == false &&
			MPlayerPrefab.GetIntUnique("RateReward") == 1 ) {
			string add_message = CUIPrompt.GetHTML(4002).Replace("%DIAMOND", "10");
			m_PC.AddDiamond(10);
			MPlayerPrefab.SetInt("GotRateReward", 1);
			MPlayerPrefab.SetIntUnique("RateReward", 0);
			CUIPrompt.Popup(add_message);
			m_PC.SaveData();
		}
		
		// version reward
		string curr_version = ServerInterface.VersionForReward();
		// The version reward is keyed by the reward version string, so each new version string can
		// pay out once.
		if(MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_"+curr_version) == false &&
			MPlayerPrefab.GetIntUnique("UpdateVersionReward_"+curr_version) == 1) {
			string add_message = CUIPrompt.GetHTML(4005).Replace("%DIAMOND", "6");
			m_PC.AddDiamond(6);
			MPlayerPrefab.SetIntUnique("GotUpdateVersionReward_"+curr_version, 1);
			MPlayerPrefab.SetIntUnique("UpdateVersionReward_"+curr_version, 0);
			CUIPrompt.Popup(add_message);
			m_PC.SaveData();
		}
		
		// sosial reward
		if( MPlayerPrefab.HasKey("GotSocialReward") == false &&
			MPlayerPrefab.GetIntUnique("SocialReward") == 1 ) {
			string add_message = CUIPrompt.GetHTML(4006).Replace("%DIAMOND", "10");
			m_PC.AddDiamond(10);
			MPlayerPrefab.SetInt("GotSocialReward", 1);
			MPlayerPrefab.SetIntUnique("SocialReward", 0);
			CUIPrompt.Popup(add_message);
			m_PC.SaveData();
		}
		
		// level reward
		int iReward = 0;
		// Clear rewards: level 1 pays 3 per checkpoint and 5 for wave 25, level 2 pays 6 and 10.
		// All are paid in one popup.
		iReward += _ClearReward(1, 3, 5);
		iReward += _ClearReward(2, 6, 10);
		if(iReward > 0) {
			string add_message = CUIPrompt.GetHTML(4003).Replace("%DIAMOND", iReward.ToString());
			m_PC.AddDiamond(iReward);
			CUIPrompt.Popup(add_message);
			m_PC.SaveData();
		}
		
		_StoreUnlock();
	}
	
	/// <summary>
	/// Works only when a fight record exists. It compares the encoded last stage (see Start) with
	/// the highest stage recorded for the level, which defaults to 100.
	/// </summary>
	private void _StoreUnlock()
	{
		GameObject record_objref = GameObject.Find("FightingRecord");
		
		if(record_objref) {
			int iLevel = MPlayerPrefab.GetInt("Selected_Level", 1);
			int iRound = MPlayerPrefab.GetInt("Selected_Last", 1);
			
			int iUnlocked = MPlayerPrefab.GetInt("UnlockShopLevel"+iLevel, 100);
				
			// When progress beats the record, the new code is saved and every store entry whose
			// m_iEnable equals that code (above 100) is gathered once per item id. For example
			// Selected_Last 10302 gathers entries enabled as 10302.
			if(iRound > iUnlocked && iRound > 10000) {
				MPlayerPrefab.SetInt("UnlockShopLevel"+iLevel, iRound);
				
				Dictionary<int,int> reward = new Dictionary<int, int>();
				foreach(StoreTableEntry it in ActiveStoreTable.m_mapEntry.Values) {
					if(it.m_iEnable == iRound && it.m_iEnable > 100 && reward.ContainsKey(it.m_iItemID) == false) {
						reward.Add(it.m_iItemID, 0);
					}
				}
				if(reward.Count > 0) {
					CUIPrompt.PopMultiItem(m_PC, reward, 16027);
				}
			}
		}
	}
	
	/// <summary>
	/// Counts unpaid checkpoints at waves 5, 15 and 25 for each reached onslaught and marks each
	/// one paid. For onslaught 2 at wave 16: round 1 pays all three and round 2 pays waves 5 and
	/// 15, so with (3, 5) the result is 3+3+5+3+3 = 17.
	/// </summary>
	private int _ClearReward(int iLevel, int iReward, int i30WaveReward)
	{
		int result = 0;
		
		int iCurrOnslaughtForLevel = MPlayerPrefab.GetInt("Level_"+iLevel+"_Onslaught", 1);
		int iCurrWaveForLevel = MPlayerPrefab.GetInt("Level_"+iLevel+"_Wave", 1);
		for(int j=1; j<=iCurrOnslaughtForLevel; j++) {
			for(int i=5; i<=25; i+=10) {
				// A checkpoint counts when the round is already past it, or when the current
				// round's wave is beyond it. Onslaught 10 at wave 25 counts every checkpoint of
				// that round as well.
				if( iCurrOnslaughtForLevel > j ||
					(iCurrOnslaughtForLevel == j &&	iCurrWaveForLevel > i) || 
					(iCurrOnslaughtForLevel == 10 && iCurrWaveForLevel == 25)) {
					if(!MPlayerPrefab.HasKey("GotClearReward_"+iLevel+"_"+j+"_"+i)) {
						if(i == 25) {
							result += i30WaveReward;
						}
						else {
							result += iReward;
						}
						MPlayerPrefab.SetInt("GotClearReward_"+iLevel+"_"+j+"_"+i, 1);
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Same counting and marking as _ClearReward. Both write the same "GotClearReward" keys, so a
	/// checkpoint paid by one is skipped by the other.
	/// </summary>
	private int _StoreReward(int iLevel, int iReward, int i30WaveReward)
	{
		int result = 0;
		
		int iCurrOnslaughtForLevel = MPlayerPrefab.GetInt("Level_"+iLevel+"_Onslaught", 1);
		int iCurrWaveForLevel = MPlayerPrefab.GetInt("Level_"+iLevel+"_Wave", 1);
		for(int j=1; j<=iCurrOnslaughtForLevel; j++) {
			for(int i=5; i<=25; i+=10) {
				if( iCurrOnslaughtForLevel > j ||
					(iCurrOnslaughtForLevel == j &&	iCurrWaveForLevel > i) || 
					(iCurrOnslaughtForLevel == 10 && iCurrWaveForLevel == 25)) {
					if(!MPlayerPrefab.HasKey("GotClearReward_"+iLevel+"_"+j+"_"+i)) {
						if(i == 25) {
							result += i30WaveReward;
						}
						else {
							result += iReward;
						}
						MPlayerPrefab.SetInt("GotClearReward_"+iLevel+"_"+j+"_"+i, 1);
					}
				}
			}
		}
		return result;
	}
	
	// 更新商品訊息
	private void _OnLoadedShopData(DBResultSet rs)
	{
		Debug.Log("_OnLoadedShopData(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
		// Column 0 holds the store id. Rows with ids missing from the active table are skipped.
		while(rs.FetchRow())
		{
			int store_id = rs.GetField<int>(0);
			if( ActiveStoreTable.m_mapEntry.ContainsKey(store_id) )
			{
				Debug.Log("Update Store ID = " + store_id);
				StoreTableEntry entry = ActiveStoreTable.m_mapEntry[store_id];
				{
					// For type 6 entries only the amount, state and enable are taken, and only
					// when the amount lies between the original and 1.25 times it. For example an
					// original of 100 accepts 100 to 125 and ignores 130.
					if( entry.m_iType == 6 )
					{
						int iMoney = rs.GetField<int>(2);
						if( iMoney >= entry.m_iOrginalNums &&
							iMoney <= entry.m_iOrginalNums*1.25f )
						{
							entry.m_iNums = iMoney;
							entry.m_iState = rs.GetField<int>(3);
							entry.m_iEnable = rs.GetField<int>(4);
						}
					}
					else
					{
						// Other types take money type, cost, state and enable straight from the
						// row, with the integer cost stored in the float field.
						entry.m_iMoneyType = rs.GetField<int>(1);
						entry.m_fCost = rs.GetField<int>(2);
						entry.m_iState = rs.GetField<int>(3);
						entry.m_iEnable = rs.GetField<int>(4);
					}
				}
			}
		}
		
		SendMessage( "ChangedCategory", 1 );
	}
	
	private void _CheckNewIcon()
	{
		// A tab gets a badge when the player has levelled past the level stored when the tab was
		// last opened and the table has items for tab i+1 in that level span.
		for( int i=0; i<toggleBarNew.Length; i++ )	{
			int iLevel = MPlayerPrefab.GetInt("ShopTypeShowedPlayerLevel"+i, 1);
			if( iLevel < m_PC.LV
				&& ActiveStoreTable.IsItemContainLevel(i+1,iLevel,m_PC.LV) )
			{
				toggleBarNew[i] = true;
			}
		}
	}
	
	private void _CheckNewCompletedAchievement()
	{
		// Reads each newly completed entry from the achievement table and then empties the list,
		// so later checks start clean.
		for( int i=0; i!=m_PC.m_AchievementCheck.m_NewCompletedAchieventment.Count; i++ )
		{
			int achievement_id = m_PC.m_AchievementCheck.m_NewCompletedAchieventment[i].m_iKey;
			AchievementTableEntry entry = CommonData.m_pAchievementTable.m_mapEntry[ achievement_id ];
		}
		m_PC.m_AchievementCheck.m_NewCompletedAchieventment.Clear();
	}
	
	/// <summary>
	/// Polls once a second until no dialog of this kind is showing, then opens one with the
	/// achievement icon and name.
	/// </summary>
	private System.Collections.IEnumerator _PopFacebookAchievementDialog(
		string icon, string achievement_name)
	{
		while( true )
		{
			if( !CUICheckDialogFacebookAchievement.IsPoping() ) {
				break;
			}
			yield return new WaitForSeconds(1.0f);
		}
		
		CUICheckDialogFacebookAchievement.Popup(
			"AchievementIcon/" + icon, achievement_name,
			CommonData.UIContent(207002), CommonData.UIContent(207003),
			CommonData.UIContent(207004), _OnClickFacebookAchievementDialog );
	}
	
	/// <summary>
	/// When the player accepts, the achievement title is put into the text template and posted
	/// through ServerInterface.
	/// </summary>
	void _OnClickFacebookAchievementDialog(bool result)
	{
		if( result ) {
			string content = CommonData.UIContent(207001).Replace(
				"%ACHIEVEMENT", CUICheckDialogFacebookAchievement.GetTitleText());
			ServerInterface.FacebookPostAchievementToWall(content);
		}
	}
	
	/// <summary>
	/// Unknown ids are ignored. A null group from OpenPresent means nothing opened, so no popup,
	/// data sync or showcase message happens.
	/// </summary>
	public void StorePageOpenPresent(int item_id)
	{
		if( CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) ) {
			Dictionary<int,int> item_group = m_PC.OpenPresent(item_id);
			if(item_group != null) {
				CUIPrompt.PopMultiReward(m_PC, item_group, CommonData.ItemName(item_id));
				gcTime = 1;
				CWebAPI.IsPlayerDataDirty = true;
				SendMessage("ReducePopShowcaseCount", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// The item is equipped and saved, the weapon effect is refreshed, and a sync plus cleanup are
	/// scheduled.
	/// </summary>
	public void StorePageEquip(int item_id)
	{
		if( CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) ) {
			m_PC.EquipItem( CommonData.m_pItemTable.m_mapEntry[item_id] );
			m_PC.SaveData();
			
			if( m_pSFXViewer ) {
				m_pSFXViewer.SetSFXMaterial( CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX );
			}
			
			gcTime = 1;
			CWebAPI.IsPlayerDataDirty = true;
		}
	}
	
	/// <summary>
	/// Preview changes only the shown avatar. Nothing is saved and the data is not marked dirty.
	/// </summary>
	public void StorePagePreview(int item_id)
	{
		if( CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) ) {
			m_PC.PreviewItem( CommonData.m_pItemTable.m_mapEntry[item_id] );
			if( m_pSFXViewer ) {
				m_pSFXViewer.SetSFXMaterial( CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX );
			}
		}
	}
	
	/// <summary>
	/// Gate order: the store row must exist, the player level must reach the row's limit (otherwise
	/// message 100002), and the item must exist. Money is checked last.
	/// </summary>
	public void StorePageBuyItem(int store_item_id)
	{
		if( !ActiveStoreTable.m_mapEntry.ContainsKey(store_item_id) ) {
			return;
		}
		StoreTableEntry store_item = ActiveStoreTable.m_mapEntry[store_item_id];
		
		if( m_PC.LV < store_item.m_iLvLimit ) {
			CUISystemMsg.Popup( 100002 );
			return;
		}
		
		if( !CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID) ) {
			return;
		}
		
		bool canBuy = false;
		
		ItemTableEntry pItem = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
		//Expend money
		if  		 (store_item.m_iMoneyType == 1)  {
			if(m_PC.Silver >= store_item.m_fCost) {
				m_PC.ExpendSilver((int)store_item.m_fCost);
				canBuy = true;
			}
			else {
				_BuyNotEnoughMoney(store_item.m_fCost - m_PC.Silver, store_item.m_iMoneyType);
			}
		}
		else if (store_item.m_iMoneyType == 2)  {
			if(m_PC.Gold >= store_item.m_fCost) {
				m_PC.ExpendGold((int)store_item.m_fCost);
				canBuy = true;
			}
			else {
				_BuyNotEnoughMoney(store_item.m_fCost - m_PC.Gold, store_item.m_iMoneyType);
			}
		}
		else if (store_item.m_iMoneyType == 3)  {
			if(m_PC.Money >= store_item.m_fCost) {
				m_PC.ExpendMoney((int)store_item.m_fCost);
				canBuy = true;
			}
			else {
				_BuyNotEnoughMoney(store_item.m_fCost - m_PC.Money, store_item.m_iMoneyType);
			}
		}
		else if (store_item.m_iMoneyType == 4) {
			if(m_PC.FriendPoint >= store_item.m_fCost) {
				m_PC.ExpendFrinedPoint((int)store_item.m_fCost);
				canBuy = true;
			}
			else {
				_BuyNotEnoughMoney(store_item.m_fCost - m_PC.FriendPoint, store_item.m_iMoneyType);
			}
		}
		else if (store_item.m_iMoneyType == 5) {
			// Type 5 starts a platform purchase and blocks HUD exit. canBuy stays false here, and
			// the item is credited later by BuyMoneyItemSuccess.
			m_pPlayerHUD.m_bStopExit = true;
			ServerInterface.PurchaseItem( store_item.m_iID.ToString() );
		}
		else if (store_item.m_iMoneyType == 11) {
			// Type 11 scales the cost by player level, so cost 20 at level 7 needs 140 Silver.
			if (m_PC.Silver >= store_item.m_fCost*m_PC.LV) {
				// For type 5, part 0 items at the potion cap, the player is offered a cap raise
				// for diamonds when one has a cost, or a plain notice when it does not. Either way
				// nothing is bought.
				if( store_item.m_iType == 5 && store_item.m_iPartID == 0 ) {
					if( m_PC.GetItemCount(store_item.m_iItemID) >= m_PC.GetMaxPotion() ) {
						if( m_PC.GetMaxPotionNextCost() > 0 ) {
							CUICheckDialog.PopupRelive( CommonData.UIContent(5003).Replace("%COST", m_PC.GetMaxPotionNextCost().ToString()), CUICommon.MoneyIcon(3), m_PC.Money, CheckMoneyRelive );
							CUICheckDialog.SetButtonPosType( 1 );
						}
						else {
							CUICheckDialog.Popup( null, CommonData.m_pUIContentTable.m_mapEntry[5004].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, null);
						}
						canBuy = false;
					}
					else {
						m_PC.ExpendSilver((int)(store_item.m_fCost*m_PC.LV));
						canBuy = true;
					}
				}
				else {
					m_PC.ExpendSilver((int)(store_item.m_fCost*m_PC.LV));
					canBuy = true;
				}
			}
			else {
				_BuyNotEnoughMoney(store_item.m_fCost*m_PC.LV - m_PC.Silver, store_item.m_iMoneyType);
			}
		}
		
		// After payment, money items go through BuyMoney and all others through AddItem. The item
		// is then equipped, saved, logged, achievement-checked and marked for sync.
		if( canBuy )
		{
			if( pItem.m_iType == 6 ) {
				m_PC.BuyMoneyAndCheckAchievement(pItem.m_iID, store_item.m_iNums);
			}
			else {
				m_PC.AddItemAndCheckAchievement(pItem.m_iID, store_item.m_iNums);
			}
			
			m_PC.EquipItem( pItem );
			
			m_PC.SaveData();
			
			if( m_pSFXViewer ) {
				m_pSFXViewer.SetSFXMaterial( CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX );
			}
			
			gcTime = 1;
						
			_ExpendRecord(store_item);
			_CheckNewCompletedAchievement();
			CWebAPI.IsPlayerDataDirty = true;
			PlaySound.PlayGlobalSound("ui_shop_buy");
		}
		else {
			PlaySound.PlayGlobalSound("ui_shop_fail");
		}
	}
	
	/// <summary>
	/// Offers the smallest bank pack that covers the shortfall. The search looks only at
	/// platform-purchase rows whose item part equals the money type, and it stops at the first
	/// match in m_vBank order.
	/// </summary>
	private void _BuyNotEnoughMoney(float need_money, int money_type)
	{
		if( m_bWaitIAPResponce ) {
			return;
		}
		
		StoreTableEntry buy_item = null;
		foreach( StoreTableEntry entry in ActiveStoreTable.m_vBank )
		{
			if( entry.m_iMoneyType != 5 ) {
				continue;
			}
			
			if( CommonData.m_pItemTable.m_mapEntry.ContainsKey(entry.m_iItemID) ) {
				ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[entry.m_iItemID];
				if( item.m_iPartID == money_type &&
					entry.m_iNums >= need_money ) {
					if( buy_item == null ||
						entry.m_iNums < buy_item.m_iNums ) {
						buy_item = entry;
						break; // because of the bank list has been sorted
					}
				}
			}
		}
		
		// With a match, the product id is kept and a confirm dialog opens. Without one, only
		// message 100001 is shown.
		if( buy_item != null ) {
			m_sIAPItemName = buy_item.m_iID.ToString();
			CUICheckDialog.Popup(string.Empty, CommonData.UIContent(100200),
				TextAnchor.UpperCenter,
				CommonData.UIContent(4101), CommonData.UIContent(4102),
				_CheckUseInGamePurchase );
		}
		else {
			CUISystemMsg.Popup( CommonData.UIContent(100001) );
		}
	}
	
	/// <summary>
	/// Dialog callback for the potion cap offer. Only when the diamond spend succeeds is the cap
	/// raised by one and the showcase refreshed with category 4.
	/// </summary>
	public void CheckMoneyRelive( bool bResult )
	{
		if( bResult == true ) {
			if( m_PC.ExpendMoney( m_PC.GetMaxPotionNextCost() ) ) {
				int iMaxPotion = m_PC.GetMaxPotion();
				m_PC.AddMaxPotion( iMaxPotion + 1 );	
				SendMessage( "ChangedCategory", 4, SendMessageOptions.DontRequireReceiver );
			}
			else {
				CUISystemMsg.Popup( 100001 );
			}
		}
	}
	
	/// <summary>
	/// Starts the remembered purchase, arms the three-second wait flag and blocks HUD exit until
	/// the app store callback arrives.
	/// </summary>
	void _CheckUseInGamePurchase( bool bResult )
	{
		if( bResult ) {
			m_bWaitIAPResponce = true;
			m_fWaitIAPTime = 0.0f;
			m_pPlayerHUD.m_bStopExit = true;
			ServerInterface.PurchaseItem(m_sIAPItemName);
		}
	}
	
	/// <summary>
	/// Only store types 4 and above are logged. Without the record object the count goes into a
	/// per-store-id pref counter.
	/// </summary>
	private void _ExpendRecord(StoreTableEntry pStoreItem)
	{
		if( pStoreItem.m_iType >= 4 ) {
			if( playerRecordObj ) {
				pPlayerRecord.ExpendLog(pStoreItem);
			}
			else {
				string key = "Expend_"+pStoreItem.m_iID;
				MPlayerPrefab.SetInt(key, MPlayerPrefab.GetInt(key) + 1);
				
			}
		}
	}

	// called from AppStore.cs
	public void BuyMoneyItemSuccess( string productID )
	{
		Debug.Log( string.Format("BuyMoneyItemSuccess(). ProductID: {0}", productID) );
		
		m_pPlayerHUD.m_bStopExit= false;
		
		int storeID = 0;
		string gameProductID;
		// Ids starting with "INT" are resolved through the app store component. Other ids keep
		// only the text after the CommonData.GameCenterTitle prefix.
		if( productID.StartsWith("INT") )
		{
			GameObject appStore = GameObject.Find("AppStore");
			IAppStore pAppStore = appStore.GetComponent<IAppStore>();
			gameProductID = pAppStore.GetGameProductIDForQUASANIA( productID );
		}
		else
		{
			gameProductID = productID.Substring(productID.IndexOf(CommonData.GameCenterTitle) + CommonData.GameCenterTitle.Length);
		}
		
		// Whatever remains must parse as an integer store id that exists in the active table,
		// otherwise the callback only logs a warning.
		if( int.TryParse(gameProductID, out storeID) == false ) {
			Debug.LogWarning( string.Format("BuyMoneyItemSuccess(). ProductID: {0}, GameProductID: {1}", productID, gameProductID) );
			return;
		}
	
		if( ActiveStoreTable.m_mapEntry.ContainsKey(storeID) == false ) {
			Debug.LogWarning( string.Format("BuyMoneyItemSuccess(). ActiveStoreTable.ContainsKey({0}) = false", storeID) );
			return;
		}
		
		StoreTableEntry store_item = ActiveStoreTable.m_mapEntry[storeID];
		// Credits the row's amount and saves. Type 6 items then show a popup that uses the silver
		// text for part 1 and the diamond text for every other part.
		m_PC.BuyMoneyAndCheckAchievement(store_item.m_iItemID, store_item.m_iNums);
		m_PC.SaveData();
		if( CommonData.m_pItemTable.m_mapEntry.ContainsKey( store_item.m_iItemID ) ) {
			ItemTableEntry pItem = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
			if( pItem.m_iType == 6 ) {
				int iReward = pItem.m_iPartID == 1 ? 5002 : 5001;
				
				string sReward = pItem.m_iPartID == 1 ? "%SILVER" : "%DIAMOND";
				string add_message = CUIPrompt.GetHTML(iReward).Replace(sReward, store_item.m_iNums.ToString());
				CUIPrompt.Popup(add_message);
			}
		}
	}
	
	/// <summary>
	/// Failure only lifts the exit block. m_bWaitIAPResponce is left for Update to time out.
	/// </summary>
	public void BuyMoneyItemFailed()	{
		m_pPlayerHUD.m_bStopExit = false;
	}
	
	/// <summary>
	/// Opening the rating page marks the rate reward pending unless it was already taken. The
	/// reward is paid and the store rows are refreshed right away.
	/// </summary>
	public void StorePageRateAction()
	{		
		ServerInterface.RateApp();
		if( MPlayerPrefab.HasKey("GotRateReward") == false ) {
			MPlayerPrefab.SetIntUnique("RateReward", 1);
		}
		
		_CheckReward();
		_CheckRewardSotreItem();
	}
	
	/// <summary>
	/// The version check runs only while this version's reward is still unpaid.
	/// </summary>
	public void StorePageUpdateVersionAction()
	{
		if( MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_"+ServerInterface.VersionForReward()) == false ) {
			IGameCenter.DoExecuteCheckVersion();
		}
	}
	
	/// <summary>
	/// Opens the social page and marks the social reward pending only until it is taken, then pays
	/// and refreshes as for rating.
	/// </summary>
	public void StorePageFaceBookAction()
	{
		if( MPlayerPrefab.HasKey("GotSocialReward") == false ) {
			ServerInterface.OpenURL(CommonData.sFacebook);
			MPlayerPrefab.SetIntUnique("SocialReward", 1);
			_CheckReward();
			_CheckRewardSotreItem();
		}
	}
	
	/// <summary>
	/// Same flow as the previous action with the other social link, gated by HasKeyUnique instead
	/// of HasKey.
	/// </summary>
	public void StorePageWeiboAction()
	{
		if( MPlayerPrefab.HasKeyUnique("GotSocialReward") == false ) {
			ServerInterface.OpenURL(CommonData.sWeibo);
			MPlayerPrefab.SetIntUnique("SocialReward", 1);
			_CheckReward();
			_CheckRewardSotreItem();
		}
	}
	
	public void StorePageTapjoyAction()
	{
		ITapjoyAD.ShowOffers();
	}
	
	/// <summary>
	/// The serial number dialog opens only when CWebService.CheckVersion passes. Its confirm button
	/// leads to _OnClickSerialNumber.
	/// </summary>
	public void StorePageSerialNumberAction()
	{
		if( CWebService.CheckVersion() ) {
			CUICheckDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[204001].m_Text, string.Empty, CommonData.m_pUIContentTable.m_mapEntry[204003].m_Text, CommonData.m_pUIContentTable.m_mapEntry[204004].m_Text, true, _OnClickSerialNumber );
		}
	}
	
	/// <summary>
	/// Sends the typed code and shows a waiting dialog. HUD exit stays blocked until
	/// _OnSerialNumberDBResponse runs.
	/// </summary>
	void _OnClickSerialNumber(bool state)
	{
		if( state ) {
			m_pPlayerHUD.m_bStopExit = true;
			CWebAPI.RedeemPromoCode( CUICheckDialog.GetTextFeildString(), _OnSerialNumberDBResponse );
			CUICheckDialog.Popup( CommonData.UIContent(100101), CommonData.UIContent(100102),
				TextAnchor.MiddleCenter, null, null, null );
		}
	}
	
	/// <summary>
	/// The waiting dialog is closed and exit unblocked before the null player check, so both happen
	/// even if the page is already gone.
	/// </summary>
	private void _OnSerialNumberDBResponse(DBResultSet rs)
	{
		Debug.Log("_OnSerialNumberDBResponse(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
		
		m_pPlayerHUD.m_bStopExit = false;
		CUICheckDialog.Close();
		
		if(m_PC == null) {
			return;
		}
		
		// No rows means the code was rejected. Otherwise all rows are merged into one reward
		// popup.
		if( rs.RowCount() == 0 ) {
			CUICheckDialog.Popup(CommonData.UIContent(10106), CommonData.UIContent(204005), TextAnchor.MiddleCenter, null, CommonData.UIContent(204006), null);
		} else {
			Dictionary<int,int> reward_setting = new Dictionary<int, int>();
			while(rs.FetchRow()) {
				// Action 0 rows map type 1, 3 and 4 to silver, diamond and friend rewards, and
				// other types are dropped. Action 1 rows use the type value itself as the key.
				// Dictionary.Add throws if two rows produce the same key.
				int action = rs.GetField<int>("action");
				if(action == 0) {
					int reward_type = rs.GetField<int>("type");
					int reward = rs.GetField<int>("value");
					if(reward_type == 1) {
						reward_setting.Add((int)RewardType.eSilver, reward);
					}
					else if(reward_type == 3) {
						reward_setting.Add((int)RewardType.eDiamond, reward);
					}
					else if(reward_type == 4) {
						reward_setting.Add((int)RewardType.eFriend, reward);
					}
				}
				else if(action == 1) {
					int reward_type = rs.GetField<int>("type");
					int reward = rs.GetField<int>("value");
					reward_setting.Add(reward_type, reward);
				}
			}
			
			CUIPrompt.PopMultiReward( m_PC, reward_setting, 10106 );
		}
	}
	
	/// <summary>
	/// The IAP wait flag is dropped after more than three seconds of frame time.
	/// </summary>
	void Update()
	{
		if( m_bWaitIAPResponce == true ) {
			m_fWaitIAPTime += Time.deltaTime;
			if( m_fWaitIAPTime > 3.0f ) {
				m_bWaitIAPResponce = false;
			}
		}
		
		// Cleanup runs when the countdown drops below zero and then repeats every 30 seconds. A
		// value of exactly 0 stops the countdown.
		if( gcTime > 0 ) {
			gcTime -= Time.deltaTime;
			if( gcTime < 0 ) {
				gcTime = 30;
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
			}
		}
	}
		
	void OnGUI()
	{
		// While this inspector flag is set, tickets 100000 to 100029 are marked unowned and the
		// panel selection is cleared on every GUI event.
		if( m_bResetColorTicket ) {
			for( int i=100000; i<100030; i++ ) {
				MPlayerPrefab.SetInt( "ColorTicket" + i, 0 );
			}
			MPlayerPrefab.Save();
			ResetSelectedColor();
		}
			
		GUI.depth = guiDepth;

		if( m_Skin )
			GUI.skin = m_Skin;
		GUI.matrix = CUICommon.GUIMatrix;
		
		#region Shop Body
		MProfile.Begin("ShopPage:OnGUI");
		
		// m_iBagIndex chooses between the tab view (shop or bag) and the colour-change panel. Both
		// views share the three mode buttons drawn after this branch.
		STORE_BAGINDEX iCategory = (STORE_BAGINDEX)m_iBagIndex;
		if(iCategory != STORE_BAGINDEX.eColorChange)
		{
			// Leaving the colour panel drops any pending colour choice or purchase dialog on every
			// GUI pass.
			ResetSelectedColor();
			GUI.DrawTexture( m_rShowcaseCrossBar, m_tShowcaseCrossBar );
			// Each tab click sets the tab and clears the others. The showcase filter is reset and
			// a sound played only when the selected icon actually changes.
			if( GUI.Toggle(toggleBarRect[0], toggleBar[0], string.Empty, "ToggleHumanWeapon") )
			{
				toggleBar[1] = false;
				toggleBar[2] = false;
				toggleBar[3] = false;
				toggleBar[4] = false;
				toggleBar[5] = false;
				toggleBar[0] = true;
				if(m_iSelectIcon != 0) {
					m_iSelectIcon = 0;
					StoreShowcaseMain.ResetTypeToggleBar(1);
					PlaySound.PlayUIButtonSound();
				}
			}
			
			if( GUI.Toggle(toggleBarRect[1], toggleBar[1], string.Empty, "ToggleHumanArmor") )
			{
				toggleBar[0] = false;
				toggleBar[2] = false;
				toggleBar[3] = false;
				toggleBar[4] = false;
				toggleBar[5] = false;
				toggleBar[1] = true;
				if(m_iSelectIcon != 1) {
					m_iSelectIcon = 1;
					StoreShowcaseMain.ResetTypeToggleBar(1);
					PlaySound.PlayUIButtonSound();
				}
			}
			
			if( GUI.Toggle(toggleBarRect[2], toggleBar[2], string.Empty, "ToggleRobotWeapon") )
			{
				toggleBar[0] = false;
				toggleBar[1] = false;
				toggleBar[3] = false;
				toggleBar[4] = false;
				toggleBar[5] = false;
				toggleBar[2] = true;
				if(m_iSelectIcon != 2) {
					m_iSelectIcon = 2;
					StoreShowcaseMain.ResetTypeToggleBar(1);
					PlaySound.PlayUIButtonSound();
				}
			}
			
			if( GUI.Toggle(toggleBarRect[3], toggleBar[3], string.Empty, "ToggleRobotArmor") )
			{
				toggleBar[0] = false;
				toggleBar[1] = false;
				toggleBar[2] = false;
				toggleBar[4] = false;
				toggleBar[5] = false;
				toggleBar[3] = true;
				if(m_iSelectIcon != 3) {
					m_iSelectIcon = 3;
					StoreShowcaseMain.ResetTypeToggleBar(1);
					PlaySound.PlayUIButtonSound();
				}
			}
			
			if( GUI.Toggle(toggleBarRect[4], toggleBar[4], string.Empty, "ToggleK2Item") )
			{
				toggleBar[0] = false;
				toggleBar[1] = false;
				toggleBar[2] = false;
				toggleBar[3] = false;
				toggleBar[5] = false;
				toggleBar[4] = true;
				if(m_iSelectIcon != 4) {
					m_iSelectIcon = 4;
					StoreShowcaseMain.ResetTypeToggleBar(1);
					PlaySound.PlayUIButtonSound();
				}
			}
			
			// The bank tab (index 5) is drawn only in the shop, not the bag.
			if( iCategory == STORE_BAGINDEX.eShop ) {
				if( GUI.Toggle(toggleBarRect[5], toggleBar[5], string.Empty, "ToggleK2Bank") )
				{
					toggleBar[0] = false;
					toggleBar[1] = false;
					toggleBar[2] = false;
					toggleBar[3] = false;
					toggleBar[4] = false;
					toggleBar[5] = true;
					if(m_iSelectIcon != 5) {
						m_iSelectIcon = 5;
						StoreShowcaseMain.ResetTypeToggleBar(1);
						PlaySound.PlayUIButtonSound();
					}
				}
			}
			
			// A tab change saves the previous category, schedules cleanup in 3 seconds, and
			// switches the avatar to human for tabs 0 and 1 or robot for tabs 2 and 3 before
			// telling the showcase.
			if(m_iFocusedCategory != m_iSelectIcon)
			{
				m_iPreCategory = m_iFocusedCategory;
				m_iFocusedCategory = m_iSelectIcon;
				gcTime = 3;
				
// Focus Model Shape
				if(m_iFocusedCategory == 0 || m_iFocusedCategory == 1)
				{
					// For Viewer
					if( m_PC.IsRobotMode ) {
						m_PC.SwitchHumanMode();
					}
				}
				else if(m_iFocusedCategory == 2 || m_iFocusedCategory == 3) {
					// For Viewer
					if( m_PC.IsHumanMode ) {
						m_PC.SwitchRobotMode();
					}
				}
				SendMessage("ChangedCategory", 2);
				
				// Opening a badged tab clears its badge and stores the current level, so
				// _CheckNewIcon badges it again only after a later level-up.
				if(m_iSelectIcon < toggleBarNew.Length && toggleBarNew[m_iSelectIcon]) {
					toggleBarNew[m_iSelectIcon] = false;
					MPlayerPrefab.SetInt("ShopTypeShowedPlayerLevel"+m_iSelectIcon, m_PC.LV);
					MPlayerPrefab.Save();
				}
			}
			
			// Badges are drawn at half the icon size, 55 units right and 2 down from the tab's
			// corner, and only in the shop.
			if( iCategory == STORE_BAGINDEX.eShop ) {
				for (int i = 0; i != toggleBarNew.Length; i++) {
					if( toggleBarNew[i] ) {
						Rect rNewIconPos = toggleBarRect[i];
						rNewIconPos.x = toggleBarRect[i].x + 55;
						rNewIconPos.y = toggleBarRect[i].y + 2;
						rNewIconPos.width = toggleBarNewIcon.width/2;
						rNewIconPos.height = toggleBarNewIcon.height/2;
						
						GUI.DrawTexture( rNewIconPos, toggleBarNewIcon );
					}
				}
			}
	
		}
		else 
		{
			GUI.DrawTexture( ColorChangeLeftFrameRect, ColorChangeLeftFrame );
			GUI.DrawTexture( ColorChangeRightFrameRect, ColorChangeRightFrame );
			GUI.DrawTexture( ColorChangeButtomFrameRect_1, ColorChangeButtomFrame_1 );
			
			if( !m_bIs960x640 ) {
				GUI.DrawTexture( FrameBarTopRect, FrameBarTop );
				GUI.DrawTexture( FrameBarButtomRect, FrameBarButtom );
			}
			
			// Parts with a pending change to a still-locked colour get the unable overlay, placed
			// relative to their toggle.
			Rect locked = new Rect( 0, 0, 0, 0 );
			for( int i=0; i<ColorToggleBarRect.Length; i++ )
			{
				if( PartColor[i].m_bChange && PartColor[i].m_bLock )
				{
					locked.x = ColorChangeUnableRect[i].x + ColorToggleBarRect[i].x;
					locked.y = ColorChangeUnableRect[i].y + ColorToggleBarRect[i].y;
					locked.width = ColorChangeUnableRect[i].width;
					locked.height = ColorChangeUnableRect[i].height;
					
					GUI.DrawTexture( locked, ColorChangeUnable );
				}
			}
			
			// Each part toggle stores its GUI state and, when on, clears the others and picks the
			// part id the ticket buttons will recolour: head 9, body 8, hand 11, leg 10, back 12.
			if( ColorToggleBar[0] = GUI.Toggle( ColorToggleBarRect[0],ColorToggleBar[0], string.Empty, "ToggleRobotHead") )
			{
				ColorToggleBar[1] = false;
				ColorToggleBar[2] = false;
				ColorToggleBar[3] = false;
				ColorToggleBar[4] = false;
				ColorToggleBar[5] = false;
				iColorChangeSelectedPart = 9;
			}
			
			if( ColorToggleBar[1] = GUI.Toggle( ColorToggleBarRect[1],ColorToggleBar[1], string.Empty, "ToggleRobotBody") )
			{
				ColorToggleBar[0] = false;
				ColorToggleBar[2] = false;
				ColorToggleBar[3] = false;
				ColorToggleBar[4] = false;
				ColorToggleBar[5] = false;
				iColorChangeSelectedPart = 8;
			}
			
			if( ColorToggleBar[2] = GUI.Toggle( ColorToggleBarRect[2],ColorToggleBar[2], string.Empty, "ToggleRobotHand") )
			{
				ColorToggleBar[0] = false;
				ColorToggleBar[1] = false;
				ColorToggleBar[3] = false;
				ColorToggleBar[4] = false;
				ColorToggleBar[5] = false;
				iColorChangeSelectedPart = 11;
			}
			
			if( ColorToggleBar[3] = GUI.Toggle( ColorToggleBarRect[3],ColorToggleBar[3], string.Empty, "ToggleRobotLeg") )
			{
				ColorToggleBar[0] = false;
				ColorToggleBar[1] = false;
				ColorToggleBar[2] = false;
				ColorToggleBar[4] = false;
				ColorToggleBar[5] = false;
				iColorChangeSelectedPart = 10;
			}
			
			if( ColorToggleBar[4] = GUI.Toggle( ColorToggleBarRect[4],ColorToggleBar[4], string.Empty, "ToggleRobotBack") )
			{
				ColorToggleBar[0] = false;
				ColorToggleBar[1] = false;
				ColorToggleBar[2] = false;
				ColorToggleBar[3] = false;
				ColorToggleBar[5] = false;
				iColorChangeSelectedPart = 12;
			}
			
			// Confirming totals what it costs to unlock the chosen locked colours. With none
			// locked the colours are saved directly. Otherwise the confirm-all dialog opens.
			if(GUI.Button(m_rConfirmColorChangeBtn, CommonData.UIContent(1209), "NormalBtn"))
			{
				AskForBuyColor = false;
				lockedColorCount = 0;
				ResetTotalCost();
				for( int i=0; i<PartColor.Length; i++ )
				{
					if( PartColor[i].m_bLock )
					{
						if( i==0 ) {
							TotalCost[PartColor[i].m_iMoneyType] += PartColor[i].m_iCost;
							lockedColorCount += 1;
						}
						else {
							// A locked colour costs once even if several parts chose it. The part
							// is counted only if no earlier part has the same icon. For example
							// head and body picking the same locked ticket give lockedColorCount
							// 1.
							for( int j=i; j>0; j-- )
							{
								if( PartColor[i].m_sIcon == PartColor[j-1].m_sIcon ) {
									j = 0;
								} else {
									if( j==1 ) {
										TotalCost[PartColor[i].m_iMoneyType] += PartColor[i].m_iCost;
										lockedColorCount += 1;
									}
								}
							}
						}
					}
				}
				if( lockedColorCount == 0 )	{
					m_PC.SavePartColor();
					m_bColorChange = false;
					ResetSelectedColor();
					PlaySound.PlayGlobalSound("ui_shop_color");
				} else {
					ConfirmBuyAllColor = true;
					PlaySound.PlayUIButtonSound();
				}
			}
			
			Rect ColorChangeArrowRect_0 = new Rect( 0, 0, 0, 0 );
			Rect SelectedColorRect_0 = new Rect( 0, 0, 0, 0 );
			ColorChangeArrowRect_0.width = ColorChangeArrowRect.width;
			ColorChangeArrowRect_0.height = ColorChangeArrowRect.height;
			// Each changed part shows an arrow and its chosen ticket icon, both placed relative to
			// the part toggle.
			for( int i=0; i<ColorToggleBarRect.Length; i++ )
			{
				if( PartColor[i].m_bChange )
				{
					ColorChangeArrowRect_0.x = ColorChangeArrowRect.x+ColorToggleBarRect[i].x;
					ColorChangeArrowRect_0.y = ColorChangeArrowRect.y+ColorToggleBarRect[i].y;
					GUI.DrawTexture( ColorChangeArrowRect_0, ColorChangeArrow );
					
					SelectedColorRect_0.width = SelectedColorRect.width;
					SelectedColorRect_0.height = SelectedColorRect.height;
					SelectedColorRect_0.x = SelectedColorRect.x+ColorToggleBarRect[i].x;
					SelectedColorRect_0.y = SelectedColorRect.y+ColorToggleBarRect[i].y;
					GUI.DrawTexture( SelectedColorRect_0, (Texture2D)Resources.Load( "GUI/Resources/" + PartColor[i].m_sIcon, typeof(Texture2D) ) );
				}
			}
			
			Rect LockedIconRect_0 = LockedIconRect;
			// The ticket grid is 6 rows of 4 with id = row*4 + column + 100000, stepping 79 units
			// across and 75 down. For example row 2, column 1 is id 100009, at first.x + 79 and
			// first.y + 150.
			m_rColorTicketBtn = m_rFirstColorTicketBtn;
			for(int i=0; i<6; i++) {
				for(int j=0; j<4; j++) {
					// Ids missing from the ticket table get the empty-slot texture and no button.
					int iColorTicket = i*4+j+100000;
					if( CommonData.m_pColorTicketTable.m_mapEntry.ContainsKey(iColorTicket) ) {
						ColorTicketEntry pColorTicket = CommonData.m_pColorTicketTable.m_mapEntry[iColorTicket];
						GUI.DrawTexture(m_rColorTicketBtn, (Texture2D)Resources.Load( "GUI/Resources/" + pColorTicket.m_sIconName, typeof(Texture2D) ));
						if(GUI.Button(m_rColorTicketBtn, string.Empty) && !ConfirmBuyAllColor && !ConfirmBuySingleColor)
						{
							// Clicks are ignored while a purchase confirmation is open. The ticket
							// with that icon name reverts the part, and any other applies its
							// 0-255 colour scaled to 0-1.
							if( pColorTicket.m_sIconName == "200000" ) {
								
								m_PC.RevertPartColor(iColorChangeSelectedPart);
								PlaySound.PlayGlobalSound("ui_shop_color");
							}
							else {
								m_PC.ChangePartColor(iColorChangeSelectedPart, new Color(pColorTicket.m_fColorR/255.0f, pColorTicket.m_fColorG/255.0f, pColorTicket.m_fColorB/255.0f, 1));
								PlaySound.PlayGlobalSound("ui_shop_color");
							}
							m_bColorChange = true;
							ConfirmBuyAllColor = false;
							
							// Maps the selected part id back to its PartColor slot. An unknown id
							// falls back to slot 1.
							int index = 1;
							switch( iColorChangeSelectedPart ) {
							case 8:	index = 1;	break; // body
							case 9: index = 0;	break; // head
							case 10:index = 3;	break;	// leg
							case 11:index = 2;	break;	// hand
							case 12:index = 4;	break;	// back
							default: break;
							}
							
							PartColor[index].m_bChange = true;
							PartColor[index].m_sIcon = pColorTicket.m_sIconName;
							// If Locked
							if(pColorTicket.m_iLocked == 1 && MPlayerPrefab.GetInt("ColorTicket"+pColorTicket.m_iColorID, -1) != 1)
							{
								// A locked colour the player has not bought records what it costs
								// and opens the single-buy prompt for this slot. An owned or free
								// colour clears the slot's lock and the prompt.
								PartColor[index].m_bLock = true;
								PartColor[index].m_iColorID = pColorTicket.m_iColorID;
								PartColor[index].m_iMoneyType = pColorTicket.m_iMoneyType;
								PartColor[index].m_iCost = pColorTicket.m_iCost;
								BuyColorIndex = index;
								
								AskForBuyColor = true;
							}
							else
							{
								PartColor[index].m_bLock = false;
								AskForBuyColor = false;
							}
						}
						// Only unowned locked tickets get the lock overlay. Ownership is a
						// "ColorTicket<id>" pref equal to 1.
						if(pColorTicket.m_iLocked == 1 && MPlayerPrefab.GetInt("ColorTicket"+pColorTicket.m_iColorID, -1) != 1)
						{
							LockedIconRect_0.x = LockedIconRect.x + m_rColorTicketBtn.x;
							LockedIconRect_0.y = LockedIconRect.y + m_rColorTicketBtn.y;
							GUI.DrawTexture(LockedIconRect_0, LockedIcon);
						}
					} else {
						GUI.DrawTexture(m_rColorTicketBtn, NonColorTicketTexture);	
					}
					// Moves to the next column, then back to the first column on the next row.
					m_rColorTicketBtn.x += 79;
				}
				m_rColorTicketBtn.x = m_rFirstColorTicketBtn.x;
				m_rColorTicketBtn.y += 75;	// 70+5
			}
			
			// Revert reloads the saved part colours and clears all pending choices.
			if( m_bColorChange ) {
				if(GUI.Button(m_rRevertColorBtn, CommonData.UIContent(1006), "NormalBtn")) {
					m_PC.LoadPartColor();
					m_bColorChange = false;
					ResetSelectedColor();
					PlaySound.PlayGlobalSound("ui_shop_color");
				}
			}
			
			// The confirm-all dialog shows the count of locked colours and a cost label for each
			// non-zero money type. The Gold total is paid but has no label here.
			if( ConfirmBuyAllColor )
			{
				GUI.DrawTexture(ColorChangeButtomFrameRect_3, ColorChangeButtomFrame_3);
				CUICommon.DrawLabel( BuyColorLabelRect_1, CommonData.UIContent(1214).Replace("%LOCKEDCOLORCOUNT", lockedColorCount.ToString()), "ShowcaseTip" );
				CUICommon.DrawLabel( BuyColorLabelRect_2, CommonData.UIContent(1215), "ShowcaseTip" );
				if(GUI.Button(ConfirmBuySingleColorConfirmBtn, string.Empty, "NormalSmallBtn"))
				{
					// ExpendAll receives all four totals. A result other than 6 is treated as the
					// money type that fell short, and that total is passed to the top-up offer.
					int index = m_PC.ExpendAll(TotalCost[(int)MoneyType.eSilver],
						TotalCost[(int)MoneyType.eGold],
						TotalCost[(int)MoneyType.eDiamond],
						TotalCost[(int)MoneyType.eRewardPoint]);
					if( index != 6 ) {
						_BuyNotEnoughMoney(TotalCost[index], index);
						PlaySound.PlayGlobalSound("ui_shop_fail");
					}
					else {
						m_PC.SaveExpMoneyData();
						// On success every slot's colour id is marked owned, including slots whose
						// id was never set, and then the part colours are saved.
						for( int i=0; i<PartColor.Length; i++ ) {
							MPlayerPrefab.SetInt( "ColorTicket" + PartColor[i].m_iColorID, 1 );
							MPlayerPrefab.Save();
						}
						m_PC.SavePartColor();
						ResetSelectedColor();
						m_PC.m_AchievementCheck.CheckPlayerColorAmount( CalculateOwnColors() );
						PlaySound.PlayGlobalSound("ui_shop_color");
					}
					ConfirmBuyAllColor = false;
				}
				
				if(GUI.Button(ConfirmBuySingleColorCancelBtn, string.Empty, "NormalSmallBtn"))
				{
					ConfirmBuyAllColor = false;
					PlaySound.PlayUIReturnSound();
				}
				GUI.DrawTexture(ConfirmBuySingleColorConfirmRect, BuyColorConfirm);
				GUI.DrawTexture(ConfirmBuySingleColorCancelRect, BuyColorCancel);
				
				// Each cost label sits at an offset from its icon rectangle, so the four
				// CostIconRect entries (0 to 3) decide where the labels go.
				if(TotalCost[(int)MoneyType.eSilver] != 0) {
					CUICommon.DrawMoneyIcon( CostIconRect[0], (int)MoneyType.eSilver );
					Rect costRect = CostIconRect[0];
					costRect.x += CostBackGroundRect.x;
					costRect.y += CostBackGroundRect.y;
					costRect.width = CostBackGroundRect.width;
					costRect.height = CostBackGroundRect.height;
					GUI.DrawTexture( costRect, CostBackGround );
					
					costRect = CostIconRect[0];
					costRect.x += CostRect.x;
					costRect.y += CostRect.y;
					CUICommon.DrawLabel( costRect, TotalCost[(int)MoneyType.eSilver].ToString(), "SmallcaseCost" );
				}
				if(TotalCost[(int)MoneyType.eDiamond] != 0) {
					CUICommon.DrawMoneyIcon( CostIconRect[2], (int)MoneyType.eDiamond );
					Rect costRect = CostIconRect[2];
					costRect.x += CostBackGroundRect.x;
					costRect.y += CostBackGroundRect.y;
					costRect.width = CostBackGroundRect.width;
					costRect.height = CostBackGroundRect.height;
					GUI.DrawTexture( costRect, CostBackGround );
					
					costRect = CostIconRect[2];
					costRect.x += CostRect.x;
					costRect.y += CostRect.y;
					CUICommon.DrawLabel( costRect, TotalCost[(int)MoneyType.eDiamond].ToString(), "SmallcaseCost" );
				}
				if(TotalCost[(int)MoneyType.eRewardPoint] != 0) {
					CUICommon.DrawMoneyIcon( CostIconRect[3], (int)MoneyType.eRewardPoint );
					Rect costRect = CostIconRect[3];
					costRect.x += CostBackGroundRect.x;
					costRect.y += CostBackGroundRect.y;
					costRect.width = CostBackGroundRect.width;
					costRect.height = CostBackGroundRect.height;
					GUI.DrawTexture( costRect, CostBackGround );
					
					costRect = CostIconRect[3];
					costRect.x += CostRect.x;
					costRect.y += CostRect.y;
					CUICommon.DrawLabel( costRect, TotalCost[(int)MoneyType.eRewardPoint].ToString(), "SmallcaseCost" );
				}
			}
			
			// Display if Locked
			// Not Done buying & Not Done Confirming
			if(AskForBuyColor && !ConfirmBuyAllColor && !ConfirmBuySingleColor)
			{
				// The single-buy prompt shows the last locked colour picked, tracked by
				// BuyColorIndex, with its price. The button opens the confirm step.
				GUI.DrawTexture(BuyColorIconRect, (Texture2D)Resources.Load( "GUI/Resources/" + PartColor[BuyColorIndex].m_sIcon, typeof(Texture2D) ));
				CUICommon.DrawLabel( ColorChangeMessage, CommonData.UIContent(1212), "ShowcaseTip" );
				
				CUICommon.DrawMoneyIcon( BuyColorCostIconRect, PartColor[BuyColorIndex].m_iMoneyType );
				
				GUI.DrawTexture( BuyColorBackGroundRect, CostBackGround );
				CUICommon.DrawLabel( BuyColorCostRect, PartColor[BuyColorIndex].m_iCost.ToString(), "SmallcaseCost" );
				
				if(GUI.Button(BuyLockedColorBtn, string.Empty, "NormalSmallBtn"))
				{
					ConfirmBuySingleColor = true;
					PlaySound.PlayUIButtonSound();
				}
				GUI.DrawTexture(BuyColorConfirmRect, BuyColorConfirm);
			}
			else if( ConfirmBuySingleColor && !ConfirmBuyAllColor ) {
				GUI.DrawTexture(ColorChangeButtomFrameRect_2, ColorChangeButtomFrame_2);
				GUI.DrawTexture(ConfirmBuySingleColorIconRect, (Texture2D)Resources.Load( "GUI/Resources/" + PartColor[BuyColorIndex].m_sIcon, typeof(Texture2D) ));
				CUICommon.DrawLabel( ConfirmBuySingleColorMessage, CommonData.UIContent(1213), "ShowcaseTip" );
				CUICommon.DrawMoneyIcon( ConfirmBuySingleColorCostIconRect, PartColor[BuyColorIndex].m_iMoneyType );
				
				GUI.DrawTexture( ConfirmBuySingleColorBackGroundRect, CostBackGround );
				CUICommon.DrawLabel( ConfirmBuySingleColorCostRect, PartColor[BuyColorIndex].m_iCost.ToString(), "SmallcaseCost" );
				
				if(GUI.Button(ConfirmBuySingleColorConfirmBtn, string.Empty, "NormalSmallBtn"))
				{
					bool isBuy = false;
					switch(PartColor[BuyColorIndex].m_iMoneyType)
					{
					case (int)MoneyType.eSilver:
						if(m_PC.ExpendSilver(PartColor[BuyColorIndex].m_iCost)) {
							isBuy = true;
						}
						break;
					case (int)MoneyType.eGold:
						if(m_PC.ExpendGold(PartColor[BuyColorIndex].m_iCost)) {
							isBuy = true;
						}
						break;
					case (int)MoneyType.eDiamond:
						if(m_PC.ExpendMoney(PartColor[BuyColorIndex].m_iCost)) {
							isBuy = true;
						}
						break;
					case (int)MoneyType.eRewardPoint:
						if(m_PC.ExpendFrinedPoint(PartColor[BuyColorIndex].m_iCost)) {
							isBuy = true;
						}
						break;
					default:
						break;
					}
					// After Buying
					if(isBuy) {
						// After a purchase the ticket is marked owned, then CheckPartLocked
						// unlocks every slot using that colour and the owned-colour achievement is
						// updated.
						m_PC.SaveExpMoneyData();
						MPlayerPrefab.SetInt("ColorTicket"+PartColor[BuyColorIndex].m_iColorID, 1);
						MPlayerPrefab.Save();
						AskForBuyColor = false;
						CheckPartLocked();
						m_PC.m_AchievementCheck.CheckPlayerColorAmount( CalculateOwnColors() );
						PlaySound.PlayGlobalSound("ui_shop_buy");
					}
					else
					{
						_BuyNotEnoughMoney(PartColor[BuyColorIndex].m_iCost, PartColor[BuyColorIndex].m_iMoneyType);
						PlaySound.PlayGlobalSound("ui_shop_fail");
					}
					ConfirmBuySingleColor = false;
				}
				if(GUI.Button(ConfirmBuySingleColorCancelBtn, string.Empty, "NormalSmallBtn"))
				{
					ConfirmBuySingleColor = false;
					PlaySound.PlayUIReturnSound();
				}
				GUI.DrawTexture(ConfirmBuySingleColorConfirmRect, BuyColorConfirm);
				GUI.DrawTexture(ConfirmBuySingleColorCancelRect, BuyColorCancel);
			}
			else if( !ConfirmBuyAllColor )
			{
				CUICommon.DrawLabel( ColorChangeMessage, CommonData.UIContent(1208), "ShowcaseTip" );
			}
		}
		
		// The three mode buttons use the focused style for the active mode. Switching reloads both
		// avatars and hides the revert-equip button.
		string strBtnFocusedTexture = (m_iBagIndex==(int)STORE_BAGINDEX.eShop) ? "FocusedBtn" : "NormalBtn";
		if(GUI.Button(m_rShopBtn, CommonData.UIContent(1041), strBtnFocusedTexture))
		{
			if( m_PC.ReadyUse ) {
				m_PC.ReLoadAvatarBoth();
				m_bIsHumanPreviewEquip = false;
				m_bIsRobotPreviewEquip = false;
				// Leaving the colour panel restores human mode when the colour button forced robot
				// mode, and brings the ad back outside 960x640.
				if( m_iBagIndex == (int)STORE_BAGINDEX.eColorChange ) {
					if( m_bModelIsHuman ) {
						m_PC.SwitchHumanMode();
						m_bModelIsHuman = false;
					}
					
					if( !m_bIs960x640 ) {
						ITapjoyAD.DisplayAD( ITapjoyAD.EAlign.LEFT_BOTTM );
					}
				}
			}
			
			m_iBagIndex = (int)STORE_BAGINDEX.eShop;
			SendMessage("ChangedCategory", (int)STORE_BAGINDEX.eShop, SendMessageOptions.DontRequireReceiver);
			PlaySound.PlayUIButtonSound();
		}
		
		strBtnFocusedTexture = (m_iBagIndex==(int)STORE_BAGINDEX.eOwned) ? "FocusedBtn" : "NormalBtn";
		if(GUI.Button(m_rBagBtn, CommonData.UIContent(1042), strBtnFocusedTexture))
		{
			if( m_PC.ReadyUse ) {
				m_PC.ReLoadAvatarBoth();
				m_bIsHumanPreviewEquip = false;
				m_bIsRobotPreviewEquip = false;
				if( m_iBagIndex == (int)STORE_BAGINDEX.eColorChange ) {
					if( m_bModelIsHuman ) {
						m_PC.SwitchHumanMode();
						m_bModelIsHuman = false;
					}
					
					if( !m_bIs960x640 ) {
						ITapjoyAD.DisplayAD( ITapjoyAD.EAlign.LEFT_BOTTM );
					}
				}
			}
			
			// The bag has no bank tab, so a bank focus is moved to tab 4. Every mode button sends
			// the shop value to ChangedCategory.
			m_iBagIndex = (int)STORE_BAGINDEX.eOwned;
			if(m_iFocusedCategory == 5)
			{
				m_iSelectIcon = 4;
				toggleBar[4] = true;
			}
			SendMessage("ChangedCategory", (int)STORE_BAGINDEX.eShop, SendMessageOptions.DontRequireReceiver);
			PlaySound.PlayUIButtonSound();
		}
		
		strBtnFocusedTexture = (m_iBagIndex==(int)STORE_BAGINDEX.eColorChange) ? "FocusedBtn" : "NormalBtn";
		if(GUI.Button(m_rColorChangeBtn, CommonData.UIContent(1043), strBtnFocusedTexture))
		{
			if( m_PC.ReadyUse == true ) {
				m_PC.ReLoadAvatarBoth();
				m_bIsHumanPreviewEquip = false;
				m_bIsRobotPreviewEquip = false;
				
				// The colour panel always shows the robot. A human avatar is switched over and
				// remembered so a later mode button can restore it.
				if( m_PC.IsHumanMode ) {
					m_bModelIsHuman = true;
					m_PC.SwitchRobotMode();
				}
			}
			
			m_iBagIndex = (int)STORE_BAGINDEX.eColorChange;
			SendMessage("ChangedCategory", (int)STORE_BAGINDEX.eShop, SendMessageOptions.DontRequireReceiver);
			ITapjoyAD.HideAD();
			PlaySound.PlayUIButtonSound();
		}
		
		// Revert-equip reloads only the current avatar, and only when the player is ready. The
		// sound plays on every click.
		if(m_PC.IsHumanMode)
		{
			if(m_bIsHumanPreviewEquip)
			{
				if(GUI.Button(m_rRevertEquipBtn, CommonData.UIContent(1006), "NormalBtn") && m_bIsHumanPreviewEquip)
				{
					if( m_PC.ReadyUse == true ) {
						m_PC.ReLoadAvatar();
						m_bIsHumanPreviewEquip = false;
					}
					PlaySound.PlayUIButtonSound();
				}
			}
		}
		if(m_PC.IsRobotMode)
		{
			if(m_bIsRobotPreviewEquip)
			{
				if(GUI.Button(m_rRevertEquipBtn, CommonData.UIContent(1006), "NormalBtn") && m_bIsRobotPreviewEquip)
				{
					if( m_PC.ReadyUse == true ) {
						m_PC.ReLoadAvatar();
						m_bIsRobotPreviewEquip = false;
					}
					PlaySound.PlayUIButtonSound();
				}
			}
		}
		MProfile.End("ShopPage:OnGUI");
		#endregion
		
		// Achievement
		MProfile.Begin("ShopPage:Achievement.OnGUI");
		if( achievementPushToast != null ) {
			achievementPushToast.GUIDraw();
		}
		MProfile.End("ShopPage:Achievement.OnGUI");
	}
	
	/// <summary>
	/// Resets every part slot, the totals and all colour dialog flags. Null slots are skipped
	/// because OnGUI can run before Start creates them.
	/// </summary>
	private void ResetSelectedColor()
	{
		for( int i=0; i<PartColor.Length; i++ ) {
			if( PartColor[i] != null ) {
				PartColor[i].Reset();
			}
		}
		ResetTotalCost();
		
		AskForBuyColor = false;
		ConfirmBuyAllColor = false;
		ConfirmBuySingleColor = false;
		m_bColorChange = false;
	}
	
	private void ResetTotalCost()
	{
		for( int i=0; i<TotalCost.Length; i++ ) {
			TotalCost[i] = 0;
		}
	}
	
	/// <summary>
	/// Clears the lock on every slot whose colour id is now owned. Slots with other ids keep their
	/// lock.
	/// </summary>
	private void CheckPartLocked()
	{
		for( int i=0; i<PartColor.Length; i++ ) {
			if( MPlayerPrefab.GetInt( "ColorTicket" + PartColor[i].m_iColorID, -1 ) == 1 ) {
				PartColor[i].m_bLock = false;
			}
		}
	}
	
	/// <summary>
	/// Counts table colours that are free or bought. The total is passed to the colour amount
	/// achievement check.
	/// </summary>
	private int CalculateOwnColors()
	{
		int iAmount = 0;
		
		foreach( ColorTicketEntry entry in CommonData.m_pColorTicketTable.m_mapEntry.Values ) {
			if( entry.m_iLocked == 0 ) {
				iAmount++;
			}
			else if( MPlayerPrefab.GetInt( "ColorTicket" + entry.m_iColorID, -1 ) == 1 ) {
				iAmount++;
			}
		}
		return iAmount;
	}
	
}
