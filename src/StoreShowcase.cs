/*
 * Drives the store's item showcase in Unity's immediate-mode GUI. It shows a strip of category
 * tabs and two parallel scrolling item lists, a regular list and a Market list, which draw
 * themselves through callbacks that Awake hooks back into this component. ChangedCategory rebuilds
 * the per-column entry lists from the active store table, filtered by page type and player state,
 * and sizes the three scroll menus to match. Tapping a cell sets m_pPopShowcase, which one of two
 * detail boards then draws with equip, buy or action buttons. The resulting purchases, equips and
 * previews are sent to sibling components with SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects a StorePage on the same GameObject, which supplies the player, the focused category and
/// the page type. Awake and Start find scene objects by name: TypeScrollMenu, ShopScrollMenu,
/// ShopScrollMenuMarket, ScrollPoint, ScrollPointMarket, the four board objects and the viewer
/// camera. All of them must exist in the scene.
/// </summary>
public class StoreShowcase : MonoBehaviour {
	public		GUISkin			m_Skin;
	public		int				guiDepth;
	public		bool			guiLayout;
	private		MPlayerViewer	m_pPlayerView;
	/// <summary>
	/// Entry whose detail board is open, shared by both lists; null means no board is open.
	/// m_bShowcaseBoard and m_bShowcaseBoardMarket choose which board draws it. While it is set,
	/// the icon-dropping pass in the list end callbacks is skipped, so this entry's icon stays
	/// loaded for the board.
	/// </summary>
	private		CShowcaseEntry	m_pPopShowcase;
	private		StorePage		m_pStorePage;

	public		Texture[]		m_Arrow;
	private		Rect			m_TypeArrowLeft;
	private		Rect			m_TypeArrowRight;
	private		Rect			m_rShowcaseArrowUp;
	private		Rect			m_rShowcaseArrowDown;
	public		int				guiDepthArrow			= -1;
	/// <summary>
	/// Offsets measured back from the centre of the base resolution. Awake sets each arrow rect to
	/// half of CUICommon.BaseX/BaseY minus the offset; for the down arrow's y the offset is added
	/// instead. The zero width and height here are replaced by the arrow texture sizes.
	/// </summary>
	public		Rect			m_rTypeArrowLeft		= new Rect(479.8f, 178.3f, 0f, 0f);
	public		Rect			m_rTypeArrowRight		= new Rect(88.0f, 178.3f, 0f, 0f);
	public		Rect			m_rTypeArrowUp			= new Rect(276.0f, 1108.0f, 0f, 0f);
	public		Rect			m_rTypeArrowDown		= new Rect(276.0f, 244.0f, 0f, 0f);

	/// <summary>
	/// Selection state of the tab strip, one flag per column, with a fixed size of seven.
	/// OnTypeScrollMenuGUI indexes it by column index, so a category must not build more than seven
	/// tab columns. Column 0 starts out selected.
	/// </summary>
	private		bool[]			typeToggleBar			= new bool[7]{true, false,false,false,false,false,false};
	private		List<Texture>	m_vTypeMenuItem			= new List<Texture>();
	private		List<Texture>	m_vSelectedTypeMenuItem	= new List<Texture>();
	/// <summary>
	/// Content IDs for the tab columns, in order. OnTypeScrollMenuGUI passes
	/// m_iTypeMenuItem[iColIdx] to CommonData.UIContent for the tab label. ChangedCategory takes
	/// its column count from the number of IDs added here.
	/// </summary>
	private		List<int>		m_iTypeMenuItem			= new List<int>();
	/// <summary>
	/// Entries of the regular list: the outer index is the column (tab) and the inner index is the
	/// row. Columns may differ in length. The shop menu's row count is set to the longest column,
	/// so the draw code bounds-checks every cell. ChangedCategory rebuilds the whole structure.
	/// </summary>
	private		List<List<CShowcaseEntry>> m_vShowcase	= new List<List<CShowcaseEntry>>();
	/// <summary>
	/// Same layout for the Market list, built from the Market tables. ChangedCategory adds one
	/// column to each list for every tab, so both lists always have the same column count.
	/// </summary>
	private		List<List<CShowcaseEntry>> m_vShowcaseMarket	= new List<List<CShowcaseEntry>>();
	private		CUIScrollMenu	m_uiTypeScrollMenu;
	private		CUIScrollMenu	m_uiShopScrollMenu;
	private		CUIScrollMenu	m_uiShopScrollMenuMarket;
	private		ScrollPoints	m_pScrollPoint;
	private		ScrollPoints	m_pScrollPointMarket;
	private		ScrollPoints	m_pScrollPoints;
	private		Vector2			m_vChainsTexturePos		= new Vector2(112f, 130f);
	//ShowcaseIcon按鈕的位置
	private		Rect			m_rTypeBtnRect;
	public		Rect			m_rShopEntryBtnRect;
	/// <summary>
	/// Scratch rect reused by _DrawTexture and by the comparison labels on the detail boards, so no
	/// new Rect is built for each draw. Its contents are only meaningful inside the call that set
	/// them.
	/// </summary>
	private		Rect			m_rTempRect;
	public		Texture			m_tShopEntry;
	public		Texture			m_tShopEntryGold;
	public		Texture			m_tShopEntryMarket;
	public		Texture			m_tShopEntryMarketGold;
	public		Texture			m_tShopIconCover;
	public		Texture			m_tAttrUpTexture;
	public		Texture			m_tAttrDownTexture;
	public		Rect[]			m_rParams;
	public		Rect			m_rItemName				= new Rect(98, 9, 370, 26);
	public		Rect			m_rItemNameMarket		= new Rect(98, 9, 370, 26);
	public		Rect			m_rIconRect				= new Rect(18, 13, 80, 80);
	public		Rect			m_rIconRectMarket		= new Rect(18, 13, 80, 80);
	public		Rect			m_rStateRect			= new Rect(99, 68, 120, 42);
	public		Rect			m_rStateRectMarket		= new Rect(99, 68, 120, 42);
	public		Rect			m_rLvLimit				= new Rect(100, 34, 0, 0);
	public		Rect			m_rLvLimitMarket		= new Rect(100, 34, 0, 0);
	public		Rect			m_rCostIcon				= new Rect(171, 30, 36, 30);
	public		Rect			m_rCostIconMarket		= new Rect(171, 30, 36, 30);
	public		Rect			m_rCost					= new Rect(210, 34, 0, 0);
	public		Rect			m_rCostMarket			= new Rect(210, 34, 0, 0);
	public		Rect			m_rAttrUpRect			= new Rect(0f, 0f, 0f, 0f);
	public		Rect			m_rAttrUpRectMarket		= new Rect(0f, 0f, 0f, 0f);
	public		Rect			m_rAttrDownRect			= new Rect(0f, 0f, 0f, 0f);
	public		Rect			m_rAttrDownRectMarket	= new Rect(0f, 0f, 0f, 0f);
	public		Rect			m_rItemTip				= new Rect(130, 58, 260, 60);
	public		Rect			m_rItemTipMarket		= new Rect(130, 58, 260, 60);
	public		Rect			m_rItemNums				= new Rect(91, -9, 58, 58);
	public		Rect			m_rItemNumsMarket		= new Rect(91, -9, 58, 58);
	public		Rect			m_rLocked				= new Rect(99, 68, 100, 30);
	public		Rect			m_rLockedMarket			= new Rect(99, 68, 100, 30);
	
	
	//SHOWCASE UI格線位置Array
	public		Texture[] 		m_TypeAll;
	public		Texture[]		m_TypeCommon;
	public		Texture[] 		m_TypeHumanWeapons;
	public		Texture[] 		m_TypeHumanEquips;
	public		Texture[] 		m_TypeRobotWeapons;
	public		Texture[] 		m_TypeRobotEquips;
	public		Texture[] 		m_TypeItems;
	public		Texture[] 		m_TypeBanks;
	public		int[]			m_iTypeAll;
	public		int[] 			m_iTypeHumanWeapons;
	public		int[] 			m_iTypeHumanEquips;
	public		int[] 			m_iTypeRobotWeapons;
	public		int[] 			m_iTypeRobotEquips;
	public		int[] 			m_iTypeItems;
	public		int[]			m_iTypeBanks;
	
	//SHOWCASE目標物貼圖
	public		Texture			m_ShowcaseBoard;
	public		Texture			m_ShowcaseBoardGold;
	public		Texture			m_ShowcaseBoardMarket;
	public		Texture			m_ShowcaseBoardMarketGold;
	public		Texture			m_ShowcaseChain;
	public		Texture			m_ShowcaseSkillIconCover;
	public		Texture[]		m_ShowcaseEquipSet;
	public		Texture			m_ShowcaseTapjoyBtn;
	public		Texture			m_ShowcaseDeleteLine;
	public		Texture			m_ShowcaseIconCover2;
	
	//SHOWCASE格線位置
	public		Rect			m_rShowcaseBoard;
	public		Rect			m_rShowcaseBoardMarket;
	private		StoreShowcaseBoard m_pShowcaseBoard;
	private		StoreShowcaseBoard m_pShowcaseBoardMarket;
	
	//BUY ITEM窗格位置
	public		Rect			m_rShowcaseBuyItemPos;
	public		Rect			m_rShowcaseBuyItemPosMarket;
	private		StoreShowcaseBoard m_pShowcaseBuyItem;
	private		StoreShowcaseBoard m_pShowcaseBuyItemMarket;
	/// <summary>
	/// Choose which detail board shows m_pPopShowcase. Tapping a regular cell sets the first flag
	/// and clears the second; tapping a Market cell does the reverse, so at most one board draws at
	/// a time. The BuyItem flags open the confirmation panels drawn by OnShowcaseBuyItem and
	/// OnShowcaseBuyItemMarket.
	/// </summary>
	private		bool			m_bShowcaseBoard		= false;
	private		bool			m_bShowcaseBoardMarket	= false;
	private		bool			m_bShowcaseBuyItem		= false;
	private		bool			m_bShowcaseBuyItemMarket= false;
	
	//SHOWCASE文字位置
	public		Rect[]			m_rShowcaseParams;
	public		Rect[]			m_rShowcaseParamsMarket;
	/// <summary>
	/// Group origins for the two detail boards; the rects drawn inside their GUI.BeginGroup calls
	/// are relative to these. _CheckClosePopShowcase adds these origins itself to hit-test the
	/// board buttons in screen space. Awake moves both boards down 20 on 960x640.
	/// </summary>
	public		Rect			m_rShowcasePos			= new Rect(338, 295, 305, 345);
	public		Rect			m_rShowcasePosMarket	= new Rect(28, 295, 305, 345);
	public		Rect			m_rShowcaseItemName		= new Rect( 30, 12, 370, 40);
	public		Rect			m_rShowcaseLvLimit		= new Rect(430, 20, 0, 0);
	public		Rect			m_rShowcaseIcon			= new Rect( 21, 48, 170, 170);
	public		Rect			m_rShowcaseItemCount	= new Rect(360, 160, 64, 64);
	public		Rect			m_rShowcaseState		= new Rect( 30, 175, 114, 38);
	public		Rect			m_rShowcaseCostIcon		= new Rect(215, 45, 40, 34);
	public		Rect			m_rShowcaseCost			= new Rect(0, 50, 0, 0);
	public		Rect			m_rShowcaseCostBack		= new Rect(0, 0, 0, 0);
	public		Rect			m_rShowcaseTip			= new Rect( 30, 220, 380, 60);
	public		Rect			m_rShowcaseBuy			= new Rect( 80, 285, 160, 60);
	public		Rect			m_rShowcaseEquip		= new Rect( 55, 285, 160, 60);
	public		Rect			m_rShowcaseLocked		= new Rect( 90, 52, 200, 60);
	public		Rect			m_rShowcaseTapjoy		= new Rect( 120, 265, 200, 70);
	public		Rect			m_rShowcaseItemNameMarket= new Rect( 30, 12, 370, 40);
	public		Rect			m_rShowcaseLvLimitMarket = new Rect(430, 20, 0, 0);
	public		Rect			m_rShowcaseIconMarket	= new Rect( 21, 48, 170, 170);
	public		Rect			m_rShowcaseItemCountMarket= new Rect(360, 160, 64, 64);
	public		Rect			m_rShowcaseStateMarket	= new Rect( 30, 175, 114, 38);
	public		Rect			m_rShowcaseCostIconMarket= new Rect(215, 45, 40, 34);
	public		Rect			m_rShowcaseCostMarket	= new Rect(0, 50, 0, 0);
	public		Rect			m_rShowcaseCostBackMarket = new Rect(0, 0, 0, 0);
	public		Rect			m_rShowcaseTipMarket	= new Rect( 30, 220, 380, 60);
	public		Rect			m_rShowcaseBuyMarket	= new Rect( 80, 285, 160, 60);
	public		Rect			m_rShowcaseEquipMarket	= new Rect( 55, 285, 160, 60);
	public		Rect			m_rShowcaseLockedMarket	= new Rect( 90, 52, 200, 60);
	public		Rect			m_rShowcaseTapjoyMarket	= new Rect( 120, 265, 200, 70);
	public		Rect			m_rShowcaseIconCover2	= new Rect( 7, 38, 180, 180);
	public		Rect			m_rShowcaseIconCover2Market	= new Rect( 7, 38, 180, 180);

	public		Rect			m_rBuyItemTip1			= new Rect(500, 500, 0, 0);
	public		Rect			m_rBuyItemTip2			= new Rect(500, 500, 0, 0);
	public		Rect			m_rBuyItemCostIcon		= new Rect(0, 0, 40, 34);
	public		Rect			m_rBuyItemCost			= new Rect(0, 50, 0, 0);
	public		Rect			m_rBuyItemConfirmBtn	= new Rect(0, 0, 90, 40);
	public		Rect			m_rBuyItemCancelBtn		= new Rect(0, 0, 90, 40);
	public		Rect			m_rBuyItemTip1Market	= new Rect(500, 500, 0, 0);
	public		Rect			m_rBuyItemTip2Market	= new Rect(500, 500, 0, 0);
	public		Rect			m_rBuyItemCostIconMarket= new Rect(0, 0, 40, 34);
	public		Rect			m_rBuyItemCostMarket	= new Rect(0, 50, 0, 0);
	public		Rect			m_rBuyItemConfirmBtnMarket	= new Rect(0, 0, 90, 40);
	public		Rect			m_rBuyItemCancelBtnMarket	= new Rect(0, 0, 90, 40);

	public		Texture			m_CostBackGround;
	public		Rect			m_rCostBackGround		= new Rect(0f, 0f, 0f, 0f);
	public		Rect			m_rCostBackGroundMarket	= new Rect(0f, 0f, 0f, 0f);

	public		Texture			m_ShowcaseLine;
	public		Rect			m_rShowcaseLine1;
	public		Rect			m_rShowcaseLine2;
	public		Rect			m_rShowcaseLine1Market;
	public		Rect			m_rShowcaseLine2Market;

	public		Texture			m_ShowcaseBuyItem;
	public		Texture			m_ShowcaseBuyItemMarket;

	public		Texture			m_BuyItemConfirm;
	public		Texture			m_BuyItemCancel;
	public		Rect			m_rShowcaseBuyItem;
	public		Rect			m_rBuyItemConfirm;
	public		Rect			m_rBuyItemCancel;
	public		Rect			m_rBuyItemCostBack;
	public		Rect			m_rShowcaseBuyItemMarket;
	public		Rect			m_rBuyItemConfirmMarket;
	public		Rect			m_rBuyItemCancelMarket;
	public		Rect			m_rBuyItemCostBackMarket;

	/// <summary>
	/// Read once, when the component's fields are initialised. Awake also tests CUICommon.Is960x640
	/// directly when laying out the scroll bars.
	/// </summary>
	private		bool			m_bIs960x640			= CUICommon.Is960x640;
	
	private CMainPlayer m_PC;
	/// <summary>
	/// Fetches the player from StorePage on first use and keeps it. _AddShowcaseItem also fills
	/// m_PC. The preview and equip paths read m_PC directly, after an entry list has been built.
	/// </summary>
	private CMainPlayer PC
	{
		get{
			if(m_PC == null)
			{
				m_PC = StoreMain.m_PC;
			}
			return m_PC;
		}
	}
	/// <summary>
	/// Fetches the StorePage on this GameObject on first use and stores it in m_pStorePage. OnGUI
	/// and _AddShowcaseItem read m_pStorePage directly. They rely on this getter having run first,
	/// which ChangedCategory ensures when it reads PreCategory.
	/// </summary>
	private StorePage StoreMain 
	{
		get
		{
			if(m_pStorePage == null) 
			{
				m_pStorePage = GetComponent<StorePage>();
			}
			return m_pStorePage;
		}
	}	
	/// <summary>
	/// Shortcuts into StorePage state. The focused category picks which tables ChangedCategory
	/// loads, and PreCategory remembers the last item category through its setter. PageType is
	/// StorePage.m_iBagIndex: 0 lists all products, 1 lists only products the player holds, and 2
	/// hides the tab arrows and scroll bars.
	/// </summary>
	private int FocusedCategory { get { return StoreMain.m_iFocusedCategory; } }
	private int PreCategory { get { return StoreMain.m_iPreCategory; } set { StoreMain.m_iPreCategory = value; } }
	private int PageType { get { return StoreMain.m_iBagIndex; } }	
	
	/// <summary>
	/// Drops the player reference and both entry lists before the remaining object references are
	/// released, so the showcase data can be collected.
	/// </summary>
	void OnDestroy()
	{
		m_PC = null;
		m_vShowcase.Clear( );
		m_vShowcaseMarket.Clear( );
		MRelease.ClearAllObjectPoint( this );	/**< 清除所有操作型別中的物件來加速Garbage Collector */
	}
	void Awake () {
		// Waits until CommonData.ReadyToUse is true. The tables and UI content that Start and
		// ChangedCategory read all come from CommonData.
		while(!CommonData.ReadyToUse) {}
		
		// Centre of the base GUI resolution; the arrow rects below are offsets from it. For
		// example, with a base of 960x640, vTemp is (480, 320). The left arrow then lands at x =
		// 480 - 479.8 = 0.2 and y = 320 - 178.3 = 141.7.
		Vector2 vTemp = new Vector2( CUICommon.BaseX / 2f, CUICommon.BaseY / 2f );
		// Hooks this component's handlers into the tab strip. m_fnOnGUI receives a column and row
		// index, which the handlers use to index the tab IDs and the toggle flags.
		m_uiTypeScrollMenu = (CUIScrollMenu)GameObject.Find("TypeScrollMenu").GetComponent("CUIScrollMenu");
		m_uiTypeScrollMenu.m_fnOnGUI  = this.OnTypeScrollMenuGUI;
		m_uiTypeScrollMenu.m_fnOnMoved = this.OnTypeScrollMenuMove;
		m_uiShopScrollMenu = (CUIScrollMenu)GameObject.Find("ShopScrollMenu").GetComponent("CUIScrollMenu");
		// The shop list gets begin, cell and end callbacks. Begin clears every entry's visible
		// flag, the cell callback draws an entry and marks it visible, and End drops the icons of
		// entries that were not drawn. Vertical drag is always allowed and horizontal drag is
		// turned off here.
		m_uiShopScrollMenu.m_fnOnGUIBegin = this.OnShopScrollMenuGUIBegin;
		m_uiShopScrollMenu.m_fnOnGUI = this.OnShopScrollMenuGUI;
		m_uiShopScrollMenu.m_fnOnGUIEnd = this.OnShopScrollMenuGUIEnd;
		m_uiShopScrollMenu.m_fnOnMoved= this.OnShopScrollMenuMove;
		m_uiShopScrollMenu.bAlwaysDraggableY = true;
		m_uiShopScrollMenu.bDraggableX = false;	// 關閉 彈跳的效果

		// Wired the same way as the regular list, but to the Market handlers, which read
		// m_vShowcaseMarket.
		m_uiShopScrollMenuMarket = (CUIScrollMenu)GameObject.Find("ShopScrollMenuMarket").GetComponent("CUIScrollMenu");
		m_uiShopScrollMenuMarket.m_fnOnGUIBegin = this.OnShopScrollMenuGUIBeginMarket;
		m_uiShopScrollMenuMarket.m_fnOnGUI = this.OnShopScrollMenuGUIMarket;
		m_uiShopScrollMenuMarket.m_fnOnGUIEnd = this.OnShopScrollMenuGUIEndMarket;
		m_uiShopScrollMenuMarket.m_fnOnMoved= this.OnShopScrollMenuMoveMarket;
		m_uiShopScrollMenuMarket.bAlwaysDraggableY = true;
		m_uiShopScrollMenuMarket.bDraggableX = false;

		m_pScrollPoint = GameObject.Find("ScrollPoint").GetComponent<ScrollPoints>();
		m_pScrollPointMarket = GameObject.Find("ScrollPointMarket").GetComponent<ScrollPoints>();

		// On 960x640 the two scroll bars are laid out here with fixed rects, and the up and down
		// buttons use their normal style for hover and active. On other resolutions the layout is
		// left to the components, and only the up and down buttons are bound to step each list by
		// one row.
		if( CUICommon.Is960x640 )
		{
			m_pScrollPoint.m_Position = new Vector2(36, 312);
			m_pScrollPoint.m_rBackground = new Rect(36, 312, 7, 373);
			m_pScrollPoint.m_rPointRect = new Rect(0, 0, 13, 14);
			m_pScrollPoint.m_iLength = 373;
			m_pScrollPoint.m_rUpRect = new Rect(0, 0, 23, 23);
			m_pScrollPoint.m_rDownRect = new Rect(0, 0, 23, 23);
			m_pScrollPoint.m_fPointX = -3.0f;
			m_pScrollPoint.m_fUpX = -3.0f;
			m_pScrollPoint.m_fUpY = 7.0f;
			m_pScrollPoint.m_fDownX = -3.0f;
			m_pScrollPoint.m_fDownY = -3.0f;
			m_pScrollPoint.m_Up.hover = m_pScrollPoint.m_Up.normal;
			m_pScrollPoint.m_Up.active = m_pScrollPoint.m_Up.normal;
			m_pScrollPoint.m_Down.hover = m_pScrollPoint.m_Down.normal;
			m_pScrollPoint.m_Down.active = m_pScrollPoint.m_Down.normal;

			m_pScrollPointMarket.m_Position = new Vector2(636, 312);
			m_pScrollPointMarket.m_rBackground = new Rect(636, 312, 7, 373);
			m_pScrollPointMarket.m_rPointRect = new Rect(0, 0, 13, 14);
			m_pScrollPointMarket.m_iLength = 373;
			m_pScrollPointMarket.m_rUpRect = new Rect(0, 0, 23, 23);
			m_pScrollPointMarket.m_rDownRect = new Rect(0, 0, 23, 23);
			m_pScrollPointMarket.m_fPointX = -3.0f;
			m_pScrollPointMarket.m_fUpX = -3.0f;
			m_pScrollPointMarket.m_fUpY = 7.0f;
			m_pScrollPointMarket.m_fDownX = -3.0f;
			m_pScrollPointMarket.m_fDownY = -3.0f;
			m_pScrollPointMarket.m_Up.hover = m_pScrollPointMarket.m_Up.normal;
			m_pScrollPointMarket.m_Up.active = m_pScrollPointMarket.m_Up.normal;
			m_pScrollPointMarket.m_Down.hover = m_pScrollPointMarket.m_Down.normal;
			m_pScrollPointMarket.m_Down.active = m_pScrollPointMarket.m_Down.normal;
		}
		else
		{
			m_pScrollPoint.m_fnUp = this._UpRow;
			m_pScrollPoint.m_fnDown = this._DownRow;
			m_pScrollPointMarket.m_fnUp = this._UpMarketRow;
			m_pScrollPointMarket.m_fnDown = this._DownMarketRow;
		}

		// Each board component only hosts a draw callback. Every handler returns at once unless
		// m_pPopShowcase and its own flag are set, so all four can run on every GUI pass.
		m_pShowcaseBoard = GameObject.Find("ShowcaseBoard").GetComponent<StoreShowcaseBoard>();
		m_pShowcaseBoard.m_fnOnGUI = this.OnShowcaseBoardGUI;

		m_pShowcaseBoardMarket = GameObject.Find("ShowcaseBoardMarket").GetComponent<StoreShowcaseBoard>();
		m_pShowcaseBoardMarket.m_fnOnGUI = this.OnShowcaseBoardGUIMarket;

		m_pShowcaseBuyItem = GameObject.Find("ShowcaseBuyItem").GetComponent<StoreShowcaseBoard>();
		m_pShowcaseBuyItem.m_fnOnGUI = this.OnShowcaseBuyItem;

		m_pShowcaseBuyItemMarket = GameObject.Find("ShowcaseBuyItemMarket").GetComponent<StoreShowcaseBoard>();
		m_pShowcaseBuyItemMarket.m_fnOnGUI = this.OnShowcaseBuyItemMarket;
		
		m_rTypeBtnRect= new Rect(0, 0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight);
		// 左鍵箭頭
		m_TypeArrowLeft.x = vTemp.x - m_rTypeArrowLeft.x;
		m_TypeArrowLeft.y = vTemp.y - m_rTypeArrowLeft.y;
		m_TypeArrowLeft.width = m_Arrow[0].width;
		m_TypeArrowLeft.height = m_Arrow[0].height;
		// 右鍵箭頭
		m_TypeArrowRight.x = vTemp.x - m_rTypeArrowRight.x;
		m_TypeArrowRight.y = vTemp.y - m_rTypeArrowRight.y;
		m_TypeArrowRight.width = m_Arrow[1].width;
		m_TypeArrowRight.height =m_Arrow[1].height;
		// 上鍵箭頭
		m_rShowcaseArrowUp.x = vTemp.x - m_rTypeArrowUp.x;
		m_rShowcaseArrowUp.y = vTemp.y - m_rTypeArrowUp.y;
		m_rShowcaseArrowUp.width = m_Arrow[2].width;
		m_rShowcaseArrowUp.height= m_Arrow[2].height;
		// 下鍵箭頭
		m_rShowcaseArrowDown.x = vTemp.x - m_rTypeArrowDown.x;
		// The down arrow adds its y offset to the centre, where the other three arrows subtract
		// theirs. With m_rTypeArrowDown.y of 244 it sits 244 below the centre.
		m_rShowcaseArrowDown.y = vTemp.y + m_rTypeArrowDown.y;
		m_rShowcaseArrowDown.width = m_Arrow[3].width;
		m_rShowcaseArrowDown.height= m_Arrow[3].height;

		// Only width and height are taken from the textures here; x and y come from the inspector.
		// Every texture read here must be assigned or Awake throws: m_Arrow[0..3], m_ShowcaseLine,
		// the confirm and cancel textures, and the two attribute textures.
		m_rShowcaseLine1.width = m_ShowcaseLine.width;
		m_rShowcaseLine1.height = m_ShowcaseLine.height;
		m_rShowcaseLine2.width = m_ShowcaseLine.width;
		m_rShowcaseLine2.height = m_ShowcaseLine.height;
		m_rShowcaseLine1Market.width = m_ShowcaseLine.width;
		m_rShowcaseLine1Market.height = m_ShowcaseLine.height;
		m_rShowcaseLine2Market.width = m_ShowcaseLine.width;
		m_rShowcaseLine2Market.height = m_ShowcaseLine.height;
		m_rBuyItemConfirm.width = m_BuyItemConfirm.width;
		m_rBuyItemConfirm.height = m_BuyItemConfirm.height;
		m_rBuyItemCancel.width = m_BuyItemCancel.width;
		m_rBuyItemCancel.height = m_BuyItemCancel.height;
		m_rBuyItemConfirmMarket.width = m_BuyItemConfirm.width;
		m_rBuyItemConfirmMarket.height = m_BuyItemConfirm.height;
		m_rBuyItemCancelMarket.width = m_BuyItemCancel.width;
		m_rBuyItemCancelMarket.height = m_BuyItemCancel.height;
		m_rAttrUpRect.width = m_tAttrUpTexture.width;
		m_rAttrUpRect.height = m_tAttrUpTexture.height;
		m_rAttrDownRect.width = m_tAttrDownTexture.width;
		m_rAttrDownRect.height = m_tAttrDownTexture.height;
		m_rAttrUpRectMarket.width = m_tAttrUpTexture.width;
		m_rAttrUpRectMarket.height = m_tAttrUpTexture.height;
		m_rAttrDownRectMarket.width = m_tAttrDownTexture.width;
		m_rAttrDownRectMarket.height = m_tAttrDownTexture.height;

		// Moves the tab strip, its left and right arrows, both lists and all four board groups
		// down for the 960x640 layout. The up and down arrow rects keep their positions.
		if( m_bIs960x640 )	// iPhone 4 專屬修改
		{
			m_uiTypeScrollMenu.m_rFrameRect.y		+= 30.0f;

			m_TypeArrowLeft.y						+= 30.0f;
			m_TypeArrowRight.y						+= 30.0f;
			
			m_uiShopScrollMenu.m_rFrameRect.y		+= 20f;
			m_uiShopScrollMenuMarket.m_rFrameRect.y	+= 20f;
			

			m_rShowcasePos.y						+= 20.0f;
			m_rShowcasePosMarket.y					+= 20.0f;
			m_rShowcaseBuyItemPos.y					+= 20.0f;
			m_rShowcaseBuyItemPosMarket.y			+= 20.0f;
		}
		
	}
	
	/// <summary>
	/// Bound to the regular scroll bar's up button outside 960x640. It passes the current row minus
	/// one to GotoRow as is; any clamping happens in GotoRow.
	/// </summary>
	void _UpRow()
	{
		m_uiShopScrollMenu.GotoRow( m_uiShopScrollMenu.iRowIdx - 1 );
	}

	void _DownRow()
	{
		m_uiShopScrollMenu.GotoRow( m_uiShopScrollMenu.iRowIdx + 1 );
	}

	void _UpMarketRow()
	{
		m_uiShopScrollMenuMarket.GotoRow( m_uiShopScrollMenuMarket.iRowIdx - 1 );
	}

	void _DownMarketRow()
	{
		m_uiShopScrollMenuMarket.GotoRow( m_uiShopScrollMenuMarket.iRowIdx + 1 );
	}
	
	/// <summary>
	/// Swaps fonts and textures for the localized ShopPage resource folder and finds the player
	/// viewer, trying a second camera name if the first is absent. It then builds the lists with
	/// back = 2, so each list opens on the first item the player does not own.
	/// </summary>
	void Start () 
	{
		CUICommon.AutoReplaceAllFontsAndTextures( this, "ScenePageData/ShopPage/ENG/" );

		GameObject viewerCam = GameObject.Find("PCViewerCamera");
		if (viewerCam) {
			m_pPlayerView = viewerCam.GetComponent<MPlayerViewer>();
		} else {
			viewerCam = GameObject.Find("PCViewerCamera_nonpro");
			m_pPlayerView = viewerCam.GetComponent<MPlayerViewer>();
		}

		ChangedCategory(2);
	}
	
	
	void Update () 
	{

		// While a board is open, any new touch is passed to _CheckClosePopShowcase, which decides
		// from the touch position whether the board closes.
		if( m_pPopShowcase != null && MGameInput.IsTouchBegan() )
		{
			_CheckClosePopShowcase();
		}

		// Re-syncs both scroll bars every frame from their menu's row count and current row. The
		// same row count is passed as both the visible count and the total count.
		m_pScrollPoint.Reset( m_uiShopScrollMenu.m_iRowCount, m_uiShopScrollMenu.m_iRowCount, m_uiShopScrollMenu.iRowIdx );
		m_pScrollPointMarket.Reset( m_uiShopScrollMenuMarket.m_iRowCount, m_uiShopScrollMenuMarket.m_iRowCount, m_uiShopScrollMenuMarket.iRowIdx );
		
	}

	/// <summary>
	/// Closes the open board on a touch inside that board's own area. It first returns for touches
	/// that belong to something else: the 3D viewer area, any touch while the small check dialog is
	/// up, and the buy or equip buttons of either board. The buttons are tested in screen space by
	/// adding the board origin and then scaling. A touch outside both boards leaves the board open.
	/// The viewer test uses MGameInput.Position; the other tests use PositionFromLeftTop.
	/// </summary>
	private void _CheckClosePopShowcase()
	{
		if( CUICommon.Scale( m_pPlayerView.AreaRect ).Contains( MGameInput.Position ) || 
			CUICheckDialogSmall.IsVisible() )
			return;

		Rect tempRect = m_rShowcaseBuy;
		tempRect.x += m_rShowcasePos.x;
		tempRect.y += m_rShowcasePos.y;
		if( CUICommon.Scale( tempRect ).Contains( MGameInput.PositionFromLeftTop ) )
			return;

		tempRect = m_rShowcaseEquip;
		tempRect.x += m_rShowcasePos.x;
		tempRect.y += m_rShowcasePos.y;
		if( CUICommon.Scale( tempRect ).Contains( MGameInput.PositionFromLeftTop ) )
			return;

		tempRect = m_rShowcaseBuyMarket;
		tempRect.x += m_rShowcasePosMarket.x;
		tempRect.y += m_rShowcasePosMarket.y;
		if( CUICommon.Scale( tempRect ).Contains( MGameInput.PositionFromLeftTop ) )
			return;

		tempRect = m_rShowcaseEquipMarket;
		tempRect.x += m_rShowcasePosMarket.x;
		tempRect.y += m_rShowcasePosMarket.y;
		if( CUICommon.Scale( tempRect ).Contains( MGameInput.PositionFromLeftTop ) )
			return;

		// Closing also clears both confirmation flags, so a confirmation panel cannot stay up once
		// its entry is gone.
		if( CUICommon.Scale( m_rShowcasePos ).Contains( MGameInput.PositionFromLeftTop ) && m_bShowcaseBoard )
		{
			m_pPopShowcase = null;
			m_bShowcaseBuyItem = false;
			m_bShowcaseBuyItemMarket = false;
			
			PlaySound.PlayUIReturnSound();
		}

		if( CUICommon.Scale( m_rShowcasePosMarket ).Contains( MGameInput.PositionFromLeftTop ) && m_bShowcaseBoardMarket )
		{
			m_pPopShowcase = null;
			m_bShowcaseBuyItem = false;
			m_bShowcaseBuyItemMarket = false;
			
			PlaySound.PlayUIReturnSound();
		}
	}

	/// <summary>
	/// Draws only the two tab arrows; the lists and boards draw through their own components'
	/// callbacks. GUI.depth is assigned twice, so guiDepthArrow is the value in effect when this
	/// method returns.
	/// </summary>
	void OnGUI () 
	{
		if( m_Skin ){
			GUI.skin = m_Skin;	
		}
		GUI.depth = guiDepth;
		GUI.matrix = CUICommon.GUIMatrix;
		{
			MProfile.Begin( "Showcase:OnGUI" );

			GUI.depth = guiDepthArrow;
			
			// Both scroll bars are disabled on page type 2, the same page on which the tab arrows
			// are not drawn.
			m_pScrollPoint.UIEnable = !(m_pStorePage.m_iBagIndex == 2);
			m_pScrollPointMarket.UIEnable = !(m_pStorePage.m_iBagIndex == 2);

			if( PageType != 2 )
			{
				GUI.DrawTexture( m_TypeArrowLeft, m_Arrow[0] );
				// The arrow texture is drawn first, and an invisible StealthBtn button over the
				// same rect takes the tap. Each tap moves the tab strip one column.
				if( GUI.Button(m_TypeArrowLeft, string.Empty, "StealthBtn") )
				{
					m_uiTypeScrollMenu.GotoCol( m_uiTypeScrollMenu.iColIdx - 1 );
					PlaySound.PlayUIButtonSound();
				}
				
				GUI.DrawTexture( m_TypeArrowRight, m_Arrow[1] );
				if( GUI.Button(m_TypeArrowRight, string.Empty, "StealthBtn") )
				{
					m_uiTypeScrollMenu.GotoCol( m_uiTypeScrollMenu.iColIdx + 1 );
					PlaySound.PlayUIButtonSound();
				}
			}
			
			MProfile.End( "Showcase:OnGUI" );
		}
	}

	/// <summary>
	/// Draws one tab cell; the two branches differ only in button style, selected or plain. A tap
	/// that does not end a drag does four things. It selects this column alone, moves the tab strip
	/// and both lists to it, resizes both lists to this column's row counts, and plays the button
	/// sound.
	/// </summary>
	private void OnTypeScrollMenuGUI( int iColIdx, int iRowIdx )
	{
		MProfile.Begin( "Showcase:OnTypeScrollMenuGUI" );
		if( m_Skin ){
			GUI.skin = m_Skin;	
		}
		GUI.depth = guiDepth;
		if( typeToggleBar[iColIdx] ){
			if( GUI.Button(new Rect(0, 0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight), CommonData.UIContent( m_iTypeMenuItem[iColIdx] ), "SelectedTypeBtn") && !m_uiTypeScrollMenu.bDragged)
				
			{
				ResetTypeToggleBar(0);
				typeToggleBar[iColIdx] = true;
				m_uiTypeScrollMenu.GotoCol( iColIdx );
				m_uiShopScrollMenu.GotoCol( iColIdx );
				m_uiShopScrollMenuMarket.GotoCol( iColIdx );
				this._UpdateShopScrollRow( iColIdx );
				PlaySound.PlayUIButtonSound();
			}
		} else {
			if( GUI.Button(new Rect(0, 0, m_uiTypeScrollMenu.m_fGridWidth, m_uiTypeScrollMenu.m_fGridHeight), CommonData.UIContent( m_iTypeMenuItem[iColIdx] ), "TypeBtn") && !m_uiTypeScrollMenu.bDragged)
			{
				ResetTypeToggleBar(0);
				typeToggleBar[iColIdx] = true;
				m_uiTypeScrollMenu.GotoCol( iColIdx );
				m_uiShopScrollMenu.GotoCol( iColIdx );
				m_uiShopScrollMenuMarket.GotoCol( iColIdx );
				this._UpdateShopScrollRow( iColIdx );
				PlaySound.PlayUIButtonSound();
			}
			
		}

		MProfile.End( "Showcase:OnTypeScrollMenuGUI" );
	}	

	private void OnTypeScrollMenuMove( float x, float y )
	{
		float shopX = x * m_uiShopScrollMenu.m_fGridWidth / m_uiTypeScrollMenu.m_fGridWidth;
	}
	
	/// <summary>
	/// First of the three per-pass list callbacks. It marks every regular entry as not visible, so
	/// after the pass only the cells that were drawn are visible for OnShopScrollMenuGUIEnd.
	/// </summary>
	private void OnShopScrollMenuGUIBegin()
	{
		for( int col = 0; col != m_vShowcase.Count; ++col )
		{
			for( int row = 0; row != m_vShowcase[col].Count; ++row )
			{
				m_vShowcase[col][row].m_bVisible = false;
			}
		}
	}
	
	private void OnShopScrollMenuGUIBeginMarket()
	{
		for( int col = 0; col != m_vShowcaseMarket.Count; ++col )
		{
			for( int row = 0; row != m_vShowcaseMarket[col].Count; ++row )
			{
				m_vShowcaseMarket[col][row].m_bVisible = false;
			}
		}
	}
	
	/// <summary>
	/// Draws one regular cell and handles a tap on it, but the whole cell is skipped while a Market
	/// board is open. A tap is ignored if it ends a drag or lands on a row past the end of the
	/// column. Tapping the entry that is already open closes it; entries are matched by item ID.
	/// Otherwise the entry opens on the regular board, and the Market board is closed.
	/// </summary>
	private void OnShopScrollMenuGUI( int iColIdx, int iRowIdx )
	{
		if( m_pPopShowcase != null && m_bShowcaseBoardMarket)
			return;
		MProfile.Begin( "Showcase:OnShopScrollMenuGUI" );
		if( m_Skin ){
			GUI.skin = m_Skin;	
		}
		GUI.depth = guiDepth;
		_DrawShopEntry( iColIdx, iRowIdx );
		if( GUI.Button(m_rShopEntryBtnRect, string.Empty) && !m_uiShopScrollMenu.bDragged )
		{
			if( iColIdx < m_vShowcase.Count && iRowIdx < m_vShowcase[iColIdx].Count)
			{
				bool launch = true;
				if( m_pPopShowcase != null && m_pPopShowcase.m_iItemID == m_vShowcase[iColIdx][iRowIdx].m_iItemID )
				{
					m_pPopShowcase = null;
					m_bShowcaseBuyItem = false;
					launch = false;
					PlaySound.PlayUIReturnSound();
				}
				if( launch ) {
					m_pPopShowcase = m_vShowcase[iColIdx][iRowIdx];
					m_bShowcaseBoard = true;
					m_bShowcaseBoardMarket = false;
					m_bShowcaseBuyItem = false;

					// In the four equipment categories, opening an entry also previews it on the
					// player and asks sibling components to show the preview-equip button. Robot
					// equipment also loads the part colour for that item ID.
					STORE_CATEGORY storeCate = (STORE_CATEGORY)this.FocusedCategory;
					if( storeCate == STORE_CATEGORY.eHumanWeapon || 
					    storeCate == STORE_CATEGORY.eHumanEquip || 
					    storeCate == STORE_CATEGORY.eRobotWeapon || 
					    storeCate == STORE_CATEGORY.eRobotEquip )
					{
						this.PreviewItem( m_pPopShowcase.m_iItemID );
						SendMessage("ShowPreviewEquipButton",SendMessageOptions.DontRequireReceiver);
						if( storeCate == STORE_CATEGORY.eRobotEquip ) {
							m_PC.LoadPartColor (m_pPopShowcase.m_iItemID);
						}
					}
					
					PlaySound.PlayUIButtonSound();
				}
			}
		}
		
		MProfile.End( "Showcase:OnShopScrollMenuGUI" );
		
	}
	
	/// <summary>
	/// Market counterpart of OnShopScrollMenuGUI. It is skipped while a regular board is open,
	/// opens entries on the Market board, and clears only the Market confirmation flag.
	/// </summary>
	private void OnShopScrollMenuGUIMarket( int iColIdx, int iRowIdx )
	{
		if( m_pPopShowcase != null && m_bShowcaseBoard)
			return;
		MProfile.Begin( "Showcase:OnShopScrollMenuGUI" );
		if( m_Skin ){
			GUI.skin = m_Skin;	
		}
		GUI.depth = guiDepth;
		_DrawShopEntryMarket( iColIdx, iRowIdx );
		if( GUI.Button(m_rShopEntryBtnRect, string.Empty) && !m_uiShopScrollMenuMarket.bDragged)
		{
			if( iColIdx < m_vShowcaseMarket.Count && iRowIdx < m_vShowcaseMarket[iColIdx].Count)
			{
				bool launch = true;
				if( m_pPopShowcase != null && m_pPopShowcase.m_iItemID == m_vShowcaseMarket[iColIdx][iRowIdx].m_iItemID )
				{
					m_pPopShowcase = null;
					m_bShowcaseBuyItemMarket = false;
					launch = false;
					PlaySound.PlayUIReturnSound();
				}
				if( launch ) {
					m_pPopShowcase = m_vShowcaseMarket[iColIdx][iRowIdx];
					m_bShowcaseBoard = false;
					m_bShowcaseBoardMarket = true;
					m_bShowcaseBuyItemMarket = false;

					STORE_CATEGORY storeCate = (STORE_CATEGORY)this.FocusedCategory;
					if( storeCate == STORE_CATEGORY.eHumanWeapon || 
					    storeCate == STORE_CATEGORY.eHumanEquip || 
					    storeCate == STORE_CATEGORY.eRobotWeapon || 
					    storeCate == STORE_CATEGORY.eRobotEquip )
					{
						this.PreviewItem( m_pPopShowcase.m_iItemID );
						SendMessage("ShowPreviewEquipButton",SendMessageOptions.DontRequireReceiver);
						if( storeCate == STORE_CATEGORY.eRobotEquip ) {
							m_PC.LoadPartColor (m_pPopShowcase.m_iItemID);
						}
					}
					
					PlaySound.PlayUIButtonSound();
				}
			}
		}
		
		MProfile.End( "Showcase:OnShopScrollMenuGUI" );
		
	}
	/// <summary>
	/// Drops the icon reference of every entry that was not drawn this pass, so only on-screen
	/// cells keep textures; _DrawShopEntry reloads an icon when its cell scrolls back into view.
	/// The method does nothing while any board is open, because the board draws
	/// m_pPopShowcase.m_tIcon.
	/// </summary>
	private void OnShopScrollMenuGUIEnd()
	{
		if( m_pPopShowcase != null )
			return;

		for( int col = 0; col != m_vShowcase.Count; ++col )
		{
			for( int row = 0; row != m_vShowcase[col].Count; ++row )
			{
				if( m_vShowcase[col][row].m_bVisible == false && m_vShowcase[col][row].m_tIcon )
				{
					m_vShowcase[col][row].m_tIcon = null;
				}
			}
		}
	}
	/// <summary>
	/// Same icon-dropping pass as OnShopScrollMenuGUIEnd, applied to the Market entries.
	/// </summary>
	private void OnShopScrollMenuGUIEndMarket()
	{
		if( m_pPopShowcase != null )
			return;
		
		for( int col = 0; col != m_vShowcaseMarket.Count; ++col )
		{
			for( int row = 0; row != m_vShowcaseMarket[col].Count; ++row )
			{
				if( m_vShowcaseMarket[col][row].m_bVisible == false && m_vShowcaseMarket[col][row].m_tIcon )
				{
					m_vShowcaseMarket[col][row].m_tIcon = null;
				}
			}
		}
	}

	/// <summary>
	/// Keeps the other two menus in step with a horizontal move of the shop list. The Market list
	/// moves by the same x. The tab strip moves by x times the ratio of the grid widths: for
	/// example, x = 60 with a tab grid of 150 and a shop grid of 600 moves the tabs 15. If the tab
	/// column still differs afterwards, the tab strip snaps to the shop column.
	/// </summary>
	private void OnShopScrollMenuMove( float x, float y )
	{
		float menuX = x * m_uiTypeScrollMenu.m_fGridWidth / m_uiShopScrollMenu.m_fGridWidth;
		m_uiShopScrollMenuMarket.UserMoveX( x );
		m_uiTypeScrollMenu.UserMoveX( menuX );
		if( m_uiTypeScrollMenu.iColIdx != m_uiShopScrollMenu.iColIdx )
		{
			m_uiTypeScrollMenu.GotoCol( m_uiShopScrollMenu.iColIdx );
		}
	}
	
	/// <summary>
	/// Mirror of OnShopScrollMenuMove for a move of the Market list: the regular list gets the same
	/// x and the tab strip gets the scaled x.
	/// </summary>
	private void OnShopScrollMenuMoveMarket( float x, float y )
	{
		float menuX = x * m_uiTypeScrollMenu.m_fGridWidth / m_uiShopScrollMenuMarket.m_fGridWidth;
		m_uiShopScrollMenu.UserMoveX( x );
		m_uiTypeScrollMenu.UserMoveX( menuX );
		if( m_uiTypeScrollMenu.iColIdx != m_uiShopScrollMenuMarket.iColIdx )
		{
			m_uiTypeScrollMenu.GotoCol( m_uiShopScrollMenuMarket.iColIdx );
		}
	}
	private void _DrawTexture( Texture tex )
	{
		_DrawTexture( tex, Vector2.zero );
	}
	
	/// <summary>
	/// Draws the texture at its native size at pos, reusing m_rTempRect. A null texture draws
	/// nothing.
	/// </summary>
	private void _DrawTexture( Texture tex, Vector2 pos )
	{
		if( tex )
		{
			m_rTempRect.x = pos.x;
			m_rTempRect.y = pos.y;
			m_rTempRect.width = tex.width;
			m_rTempRect.height = tex.height;
			GUI.DrawTexture( m_rTempRect, tex );
		}
	}
	
	/// <summary>
	/// Draws one regular cell in cell-local coordinates, in this order: the frame (gold variant
	/// when _IsItemStateGold), icon, quantity tag, lock text, name, state label, sale price,
	/// attribute arrows, level limit and cost. A cell past the end of its column draws nothing,
	/// which lets the menu ask for rows beyond a short column.
	/// </summary>
	private void _DrawShopEntry( int iColIdx, int iRowIdx )
	{
		if( iColIdx >= m_vShowcase.Count || iRowIdx >= m_vShowcase[iColIdx].Count )
			return;
		
		CShowcaseEntry store = m_vShowcase[iColIdx][iRowIdx];
		// Marks the entry as drawn for OnShopScrollMenuGUIEnd, then loads its icon from Resources
		// if needed. If m_sIcon names no Texture2D, a fixed fallback resource is loaded instead.
		store.m_bVisible = true;
		if( store.m_tIcon == null )
		{
			store.m_tIcon = (Texture2D) Resources.Load( store.m_sIcon, typeof(Texture2D) );
			if( store.m_tIcon == null )
			{
				store.m_tIcon = (Texture2D) Resources.Load( "B0008", typeof(Texture2D) );
			}				
		}
		
		if(_IsItemStateGold(store.m_iState))
		{
			GUI.DrawTexture(m_rShopEntryBtnRect, m_tShopEntryGold);
		}else{
			GUI.DrawTexture(m_rShopEntryBtnRect, m_tShopEntry);	
		}
		
		if( store.m_tIcon )
		{
			// Types 5 and 6 draw their icon through CUICommon.DrawIcon; all other types stretch it
			// into the rect with GUI.DrawTexture.
			if(store.m_iType == 5||store.m_iType == 6){
				CUICommon.DrawIcon( m_rIconRect, store.m_tIcon );
			}
			else
			{
				GUI.DrawTexture(m_rIconRect, store.m_tIcon);
			}
		}

		// For entries other than type 6 whose number is set and is not "1", a " X n" tag follows
		// the name. Its x is estimated at 20 units per character of the name, so a 6-character
		// name puts the tag 120 to the right of m_rItemName.x.
		if( store.m_sItemNumber != string.Empty && store.m_iType != 6 && store.m_sItemNumber != "1" && store.m_sName != null){
			CUICommon.DrawLabel( new Rect(m_rItemName.x+(store.m_sName.Length*20), -9, 58, 58), " X " + store.m_sItemNumber, "SmallcaseName" );
		}
		if( store.m_bLocked ){
			CUICommon.DrawLabel( m_rLocked, CommonData.m_pUIContentTable.m_mapEntry[1206].m_Text, "SmallLocked" );
		}
		
		Rect rTextArea = _DrawShopEntryLabel( m_rItemName, store.m_sName, "SmallcaseName", store.m_iType );
		// A state label is drawn for any state above zero, except for limited-time type-5 entries.
		// Its text key is 1200 + state - 1, so state 3 reads key 1202; if the key is missing, the
		// label is skipped.
		if( store.m_iState > 0 && ( store.m_iType != 5 || store.m_iState != (int)STORE_ITEM_STATE.eLimitedTime ) )
		{
			if( CommonData.m_pUIContentTable.m_mapEntry.ContainsKey( 1200 + store.m_iState - 1) )
			{
				CUICommon.DrawLabel( m_rStateRect, CommonData.m_pUIContentTable.m_mapEntry[1200 + store.m_iState - 1].m_Text, "SmallcaseState" );
			}
			// For type 6 with a new price, the price is drawn 10 past the end of the measured
			// name. The delete-line texture then goes at the price's x minus 16 per character, 14
			// per character wide: a 3-character price gives x - 48 and a width of 42. In English
			// it moves a further 60 left and 4 down.
			if( store.m_iType==6 && store.m_sNewPrice != string.Empty )
			{
				rTextArea.x = rTextArea.xMax + 10f;
				CUICommon.DrawLabel( rTextArea, store.m_sNewPrice, "SmallcaseName" );
				Rect tempLine=new Rect(rTextArea.x - (store.m_sNewPrice.Length*16), rTextArea.y + 8, store.m_sNewPrice.Length * 14, 10);
				if( MutiLanguage.GetCurLanguage() == "ENG")
				{
					tempLine.x -= 60;
					tempLine.y += 4;
				}
				GUI.DrawTexture(tempLine, m_ShowcaseDeleteLine);
			}

		}
		
		// Summarises the comparison with the equipped item. m_vEqual and m_vPlus are index-aligned
		// with m_vParams, because _SetEquipParamsInfo fills all three together. An up or down
		// arrow is drawn if any attribute differs in that direction.
		bool hasPlus = false;
		bool hasMinus = false;
		for( int i = 0; i != store.m_vParams.Count; ++i )
		{
			if( store.m_vEqual[i] == false )
			{
				if( store.m_vPlus[i] )
					hasPlus = true;
				else
					hasMinus = true;
			}
		}
		if( hasPlus )
		{
			GUI.DrawTexture( m_rAttrUpRect, m_tAttrUpTexture );
		}
		
		if( hasMinus )
		{
			GUI.DrawTexture( m_rAttrDownRect, m_tAttrDownTexture );
		}
		
		_DrawShopEntryLabel( m_rLvLimit, store.m_sLvLimit, "SmallcaseLvLimit", store.m_iType );
		// The cost background, money icon and cost text are drawn whenever the entry has a
		// non-zero money type.
		if( store.m_iMoneyType != 0 ) 
		{
			GUI.DrawTexture( m_rCostBackGround, m_CostBackGround );
			CUICommon.DrawMoneyIcon( m_rCostIcon, store.m_iMoneyType);
			CUICommon.DrawFlexibleLabel( m_rCost, store.m_sCost, "SmallcaseCost" );
		}
		else if( store.m_iMoneyType == 5 )
		{
			CUICommon.DrawFlexibleLabel( m_rCost, store.m_sCost, "SmallcaseCost" );
		}
		
		
	}
	
	/// <summary>
	/// Market counterpart of _DrawShopEntry. It draws the same parts for entries of
	/// m_vShowcaseMarket, using the Market rects and frame textures.
	/// </summary>
	private void _DrawShopEntryMarket( int iColIdx, int iRowIdx )
	{
		if( iColIdx >= m_vShowcaseMarket.Count || iRowIdx >= m_vShowcaseMarket[iColIdx].Count )
			return;
		
		CShowcaseEntry store = m_vShowcaseMarket[iColIdx][iRowIdx];
		store.m_bVisible = true;
		if( store.m_tIcon == null )
		{
			store.m_tIcon = (Texture2D) Resources.Load( store.m_sIcon, typeof(Texture2D) );
			if( store.m_tIcon == null )
			{
				store.m_tIcon = (Texture2D) Resources.Load( "B0008", typeof(Texture2D) );
			}				
		}
		
		if(_IsItemStateGold(store.m_iState))
		{
			GUI.DrawTexture(m_rShopEntryBtnRect, m_tShopEntryMarketGold);
		}else{
			GUI.DrawTexture(m_rShopEntryBtnRect, m_tShopEntryMarket);	
		}
		
		if( store.m_tIcon )
		{
			if(store.m_iType == 5||store.m_iType == 6){
				CUICommon.DrawIcon( m_rIconRectMarket, store.m_tIcon );
			}
			else
			{
				GUI.DrawTexture(m_rIconRectMarket, store.m_tIcon);
			}
		}

		if( store.m_sItemNumber != string.Empty && store.m_iType != 6 && store.m_sItemNumber != "1" && store.m_sName != null){
			CUICommon.DrawLabel( new Rect(m_rItemNameMarket.x+(store.m_sName.Length*20), -9, 58, 58), " X " + store.m_sItemNumber, "SmallcaseName" );
		}
		if( store.m_bLocked ){
			CUICommon.DrawLabel( m_rLockedMarket, CommonData.m_pUIContentTable.m_mapEntry[1206].m_Text, "SmallLocked" );
		}
		
		Rect rTextArea = _DrawShopEntryLabel( m_rItemNameMarket, store.m_sName, "SmallcaseName", store.m_iType );
		if( store.m_iState > 0 && ( store.m_iType != 5 || store.m_iState != (int)STORE_ITEM_STATE.eLimitedTime ) )
		{
			if( CommonData.m_pUIContentTable.m_mapEntry.ContainsKey( 1200 + store.m_iState - 1) )
			{
				CUICommon.DrawLabel( m_rStateRectMarket, CommonData.m_pUIContentTable.m_mapEntry[1200 + store.m_iState - 1].m_Text, "SmallcaseState" );
			}
			if( store.m_iType==6 && store.m_sNewPrice != string.Empty )
			{
				rTextArea.x = rTextArea.xMax + 10f;
				CUICommon.DrawLabel( rTextArea, store.m_sNewPrice, "SmallcaseName" );
				Rect tempLine=new Rect(rTextArea.x - (store.m_sNewPrice.Length*16), rTextArea.y + 8, store.m_sNewPrice.Length * 14, 10);
				if( MutiLanguage.GetCurLanguage() == "ENG")
				{
					tempLine.x -= 60;
					tempLine.y += 4;
				}
				GUI.DrawTexture(tempLine, m_ShowcaseDeleteLine);
			}

		}
		
		bool hasPlus = false;
		bool hasMinus = false;
		for( int i = 0; i != store.m_vParams.Count; ++i )
		{
			if( store.m_vEqual[i] == false )
			{
				if( store.m_vPlus[i] )
					hasPlus = true;
				else
					hasMinus = true;
			}
		}
		if( hasPlus )
		{
			GUI.DrawTexture( m_rAttrUpRectMarket, m_tAttrUpTexture );
		}
		
		if( hasMinus )
		{
			GUI.DrawTexture( m_rAttrDownRectMarket, m_tAttrDownTexture );
		}
		
		_DrawShopEntryLabel( m_rLvLimitMarket, store.m_sLvLimit, "SmallcaseLvLimit", store.m_iType );
		if( store.m_iMoneyType != 0 ) 
		{
			GUI.DrawTexture( m_rCostBackGroundMarket, m_CostBackGround );
			CUICommon.DrawMoneyIcon( m_rCostIconMarket, store.m_iMoneyType);
			CUICommon.DrawFlexibleLabel( m_rCostMarket, store.m_sCost, "SmallcaseCost" );
		}
		else if( store.m_iMoneyType == 5 )
		{
			CUICommon.DrawFlexibleLabel( m_rCost, store.m_sCost, "SmallcaseCost" );
		}
		
		
	}
	
	/// <summary>
	/// Draws a flexible label from a copy of rect and returns that copy after DrawFlexibleLabel has
	/// adjusted it by ref. Callers use the returned rect to place more text after the label, as
	/// rTextArea.xMax + 10 does.
	/// </summary>
	private Rect _DrawShopEntryLabel( Rect rect, string str, string style, int type )
	{
		Rect tempRect = rect;
		
		CUICommon.DrawFlexibleLabel(ref tempRect, str, style);
		return tempRect;
	}
	private void _DrawShopEntryTip( Rect rect, string str, string style, int type ){
		CUICommon.DrawLabel( rect, str, style );
	}
	
	
	// 內容Board
	private void OnShowcaseBoardGUI()
	{
		// Detail board for the regular list, drawn in a group at m_rShowcasePos only while
		// m_pPopShowcase is set and this board is the active one. The GUI matrix is set here
		// because the callback is called from the board component. The lower half picks buttons by
		// entry type: equipment (type below 5), type-5 items, store IDs 30000-30005 that run
		// action handlers, and everything else, which buys.
		if( m_pPopShowcase == null || !m_bShowcaseBoard)
			return;
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		MProfile.Begin( "Showcase:OnShowcaseBoardGUI" );		
		GUI.BeginGroup( m_rShowcasePos );
		if(_IsItemStateGold(m_pPopShowcase.m_iState))
		{
			GUI.DrawTexture( m_rShowcaseBoard, m_ShowcaseBoardGold );
		}else{
			GUI.DrawTexture( m_rShowcaseBoard, m_ShowcaseBoard );
		}
		
		GUI.DrawTexture( m_rShowcaseLine1, m_ShowcaseLine );
		GUI.DrawTexture( m_rShowcaseLine2, m_ShowcaseLine );
		Rect tempRect = m_rShowcaseItemName;
		
		
		CUICommon.DrawFlexibleLabel(ref tempRect, m_pPopShowcase.m_sName, "ShowcaseName");
		
		CUICommon.DrawLabel( m_rShowcaseLvLimit, m_pPopShowcase.m_sLvLimit, "ShowcaseLvLimit" );
		
		GUI.DrawTexture( m_rShowcaseIconCover2, m_ShowcaseIconCover2 );
		
		if(m_pPopShowcase.m_iType == 5||m_pPopShowcase.m_iType == 6){
			CUICommon.DrawIcon( m_rShowcaseIcon, m_pPopShowcase.m_tIcon );
		}
		else
		{
			GUI.DrawTexture(m_rShowcaseIcon, m_pPopShowcase.m_tIcon);
		}
		
		if( m_pPopShowcase.m_iType == 5 && m_pPopShowcase.m_sItemCount != "0" ){
			CUICommon.DrawLabel( m_rShowcaseItemCount, "x" + m_pPopShowcase.m_sItemCount, "ShowcaseItemCount" );
		}
		
		if( m_pPopShowcase.m_sItemNumber != string.Empty && m_pPopShowcase.m_sItemNumber != "1" && m_pPopShowcase.m_iType != 6 ){
			// Measures the name with m_Skin's ShowcaseName style to place the " X n" tag, so this
			// line needs m_Skin to be assigned.
			CUICommon.DrawLabel( new Rect(m_rShowcaseItemName.x+(m_Skin.GetStyle("ShowcaseName").CalcSize(new GUIContent(m_pPopShowcase.m_sName)).x), m_rShowcaseItemName.y - 16, 64, 64), " X " + m_pPopShowcase.m_sItemNumber, "ShowcaseName" );
		}
		if( m_pPopShowcase.m_iState > 0 && ( m_pPopShowcase.m_iType != 5 || m_pPopShowcase.m_iState != (int)STORE_ITEM_STATE.eLimitedTime ) )
		{
			if( m_pPopShowcase.m_iType != 5 && CommonData.m_pUIContentTable.m_mapEntry.ContainsKey( 1200 + m_pPopShowcase.m_iState - 1 ))
			{
				CUICommon.DrawLabel( m_rShowcaseState, CommonData.m_pUIContentTable.m_mapEntry[1200 + m_pPopShowcase.m_iState - 1].m_Text, "ShowcaseState" );
			}
			if( m_pPopShowcase.m_iType==6 && m_pPopShowcase.m_sNewPrice != string.Empty && m_pPopShowcase.m_iType != 5)
			{
				// Places the new price 10 past the end of the name label measured above. The
				// delete line starts 20 units per character to the left, plus 2, and is 18 units
				// per character wide. A 4-character price starts 78 left of the label's x and is
				// 72 wide; English shifts it a further 80 left and 6 down.
				tempRect.x = tempRect.xMax + 10f;
				CUICommon.DrawLabel( tempRect, m_pPopShowcase.m_sNewPrice, "ShowcaseName" );
				Rect tempLine=new Rect(tempRect.x - (m_pPopShowcase.m_sNewPrice.Length*20)+2, tempRect.y + 6, (m_pPopShowcase.m_sNewPrice.Length * 18), 10);
				if( MutiLanguage.GetCurLanguage() == "ENG")
				{
					tempLine.x -= 80;
					tempLine.y += 6;
				}
				GUI.DrawTexture(tempLine, m_ShowcaseDeleteLine);
			}
			
		}
		if( m_pPopShowcase.m_bLocked ){
			CUICommon.DrawLabel( m_rShowcaseLocked, CommonData.m_pUIContentTable.m_mapEntry[1206].m_Text, "ShowcaseLocked" );
		}
		if( m_pPopShowcase.m_iMoneyType != 0 ) 
		{
			GUI.DrawTexture( m_rShowcaseCostBack, m_CostBackGround );
			CUICommon.DrawMoneyIcon( m_rShowcaseCostIcon, m_pPopShowcase.m_iMoneyType);
			// Keeps the cost label 33 units to the right of the money icon by rewriting the shared
			// field on every pass.
			m_rShowcaseCost.x = m_rShowcaseCostIcon.x + 33.0f;
			CUICommon.DrawLabel( m_rShowcaseCost, m_pPopShowcase.m_sCost, "SmallcaseCost" );
		}
		// With m_iState 1, the board shows only the item's own values (m_vBaseParams). Any other
		// state shows each attribute followed by its difference from the equipped item, in the up
		// or down style. Rows beyond the m_rShowcaseParams array are not drawn. DrawFlexibleLabel
		// writes the adjusted rect back into the array element.
		if( m_pPopShowcase.m_iState == 1 )
		{
			for( int i = 0; i != m_pPopShowcase.m_vBaseParams.Count; ++i )
			{
				if( i < m_rShowcaseParams.Length)
				{
					CUICommon.DrawFlexibleLabel( ref m_rShowcaseParams[i], m_pPopShowcase.m_vBaseParams[i], "ShowcaseAttr" );
				}
			}
		}
		else if( m_pPopShowcase.m_vParams.Count > 0 )
		{
			for( int i = 0; i != m_pPopShowcase.m_vParams.Count; ++i )
			{
				if( i < m_rShowcaseParams.Length)
				{
					CUICommon.DrawFlexibleLabel( ref m_rShowcaseParams[i], m_pPopShowcase.m_vParams[i], "ShowcaseAttr" );
					// The comparison text starts where the attribute label ends.
					m_rTempRect.x = m_rShowcaseParams[i].xMax;
					m_rTempRect.y = m_rShowcaseParams[i].y;
					
					if( m_pPopShowcase.m_vPlus[i] )
					{
						CUICommon.DrawFlexibleLabel( ref m_rTempRect, m_pPopShowcase.m_vCompare[i], "ShowcaseAttrUp" );
					}
					else {
						
						CUICommon.DrawFlexibleLabel( ref m_rTempRect, m_pPopShowcase.m_vCompare[i], "ShowcaseAttrDown" );
					}
				}
			}
		}
		CUICommon.DrawLabel( m_rShowcaseTip, m_pPopShowcase.m_sTip, "ShowcaseTip" );
		// Equipment (type below 5): owned entries show Equip unless their state is 1. Equipping
		// rebuilds the category and plays a sound that depends on human or robot mode, and robot
		// mode also reloads part colours. Unowned entries show Buy, which on this board purchases
		// at once, with no confirmation panel.
		if( m_pPopShowcase.m_iType < 5 )
		{
			if( m_pPopShowcase.m_bOwner )
			{
				if( m_pPopShowcase.m_iState != 1 && 
					GUI.Button(m_rShowcaseEquip, CommonData.UIContent(1102), "NormalBtn") )
				{
					this.EquipItem( m_pPopShowcase.m_iItemID );
					this.ChangedCategory( 0 );
					
					if( PC.IsHumanMode ) {
						PlaySound.PlayGlobalSound( "ui_shop_eq" );
					} else if( PC.IsRobotMode ) {
						m_PC.LoadPartColor ();
						PlaySound.PlayGlobalSound( "ui_shop_mseq" );
					}			
				}
			}
			else if( GUI.Button(m_rShowcaseBuy, CommonData.UIContent(1101), "NormalBtn") )
			{
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
				this.ChangedCategory( 0 );
			}
		}
		else if( m_pPopShowcase.m_iType == 5 )
		{
			// Type-5 items with a part below 5: on page type 1 the player's own items show Open
			// for present parts, or Equip otherwise. On other pages they show Buy. After buying,
			// the shown count is refreshed from the player, with "/max" appended for part 0.
			if( m_pPopShowcase.m_iPart < 5 )
			{
				if( PageType == 1 )
				{
					if (m_pPopShowcase.m_iPart == (int)ItemUseType.ePresent){
						if( GUI.Button(m_rShowcaseEquip, CommonData.UIContent(1216), "NormalBtn") )
						{
							this.OpenPresent( m_pPopShowcase.m_iItemID);
						}

					}
					else if( m_pPopShowcase.m_iState != 1 && GUI.Button(m_rShowcaseEquip, CommonData.UIContent(1102), "NormalBtn") )
					{
						this.EquipItem( m_pPopShowcase.m_iItemID );
						this.ChangedCategory( 0 );
						PlaySound.PlayGlobalSound( "ui_shop_eq" );
					}
				}
				else if( GUI.Button(m_rShowcaseBuy, CommonData.UIContent(1101), "NormalBtn") )
				{
					this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
					m_pPopShowcase.m_sItemCount = PC.GetItemCount( m_pPopShowcase.m_iItemID ).ToString();
					if(m_pPopShowcase.m_iType == 5 && m_pPopShowcase.m_iPart == 0)
						m_pPopShowcase.m_sItemCount = m_pPopShowcase.m_sItemCount + "/" + PC.GetMaxPotion();
					this.ChangedCategory( 0 );
				}
			}
		}
		else if( m_pPopShowcase.m_iStoreID >= 30000 && m_pPopShowcase.m_iStoreID <= 30005 )
		{
			if( GUI.Button(m_rShowcaseBuy, CommonData.UIContent(1207), "NormalBtn") )
			{
				switch( m_pPopShowcase.m_iStoreID )
				{
				case 30000:
					this.RateAction();
					break;
				case 30001:
					this.UpdateVersionAction();
					break;
				case 30002:
					this.FaceBookAction();
					break;
				case 30003:
					this.WeiboAction();
					break;
				case 30004:
					this.TapjoyAction();
					break;	
				case 30005:
					this.SerialNumberAction();
					break;					
				}
				PlaySound.PlayUIButtonSound();
			}
		}
		else if( GUI.Button(m_rShowcaseBuy, CommonData.UIContent(1101), "NormalBtn") )
		{
			// Store ID 98 goes through the confirmation dialog in BuyItem; any other ID is bought
			// at once.
			if( m_pPopShowcase.m_iStoreID == 98 ){
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, true );
			}
			else{
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
			}
		}
		GUI.EndGroup();
		MProfile.End( "Showcase:OnShowcaseBoardGUI" );
	}
	
	/// <summary>
	/// Market counterpart of OnShowcaseBoardGUI, drawn at m_rShowcasePosMarket with the Market
	/// rects. The buttons differ: buying equipment or type-5 items opens the Market confirmation
	/// panel instead of buying at once. The action entries draw their own button texture and label
	/// under an invisible button.
	/// </summary>
	private void OnShowcaseBoardGUIMarket()
	{
		if( m_pPopShowcase == null || !m_bShowcaseBoardMarket)
			return;
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		MProfile.Begin( "Showcase:OnShowcaseBoardGUIMarket" );		
		GUI.BeginGroup( m_rShowcasePosMarket );
		if(_IsItemStateGold(m_pPopShowcase.m_iState))
		{
			GUI.DrawTexture( m_rShowcaseBoardMarket, m_ShowcaseBoardMarketGold );
		}else{
			GUI.DrawTexture( m_rShowcaseBoardMarket, m_ShowcaseBoardMarket );
		}
		
		GUI.DrawTexture( m_rShowcaseLine1Market, m_ShowcaseLine );
		GUI.DrawTexture( m_rShowcaseLine2Market, m_ShowcaseLine );
		Rect tempRect = m_rShowcaseItemNameMarket;
		
		
		CUICommon.DrawFlexibleLabel(ref tempRect, m_pPopShowcase.m_sName, "ShowcaseName");
		
		CUICommon.DrawLabel( m_rShowcaseLvLimitMarket, m_pPopShowcase.m_sLvLimit, "ShowcaseLvLimit" );
		
		GUI.DrawTexture( m_rShowcaseIconCover2Market, m_ShowcaseIconCover2 );
		
		if(m_pPopShowcase.m_iType == 5||m_pPopShowcase.m_iType == 6){
			CUICommon.DrawIcon( m_rShowcaseIconMarket, m_pPopShowcase.m_tIcon );
		}
		else
		{
			GUI.DrawTexture(m_rShowcaseIconMarket, m_pPopShowcase.m_tIcon);
		}
		
		if( m_pPopShowcase.m_iType == 5 && m_pPopShowcase.m_sItemCount != "0" ){
			CUICommon.DrawLabel( m_rShowcaseItemCountMarket, "x" + m_pPopShowcase.m_sItemCount, "ShowcaseItemCount" );
		}
		
		if( m_pPopShowcase.m_sItemNumber != string.Empty && m_pPopShowcase.m_sItemNumber != "1" && m_pPopShowcase.m_iType != 6 ){
			CUICommon.DrawLabel( new Rect(m_rShowcaseItemNameMarket.x+(m_Skin.GetStyle("ShowcaseName").CalcSize(new GUIContent(m_pPopShowcase.m_sName)).x), m_rShowcaseItemNameMarket.y - 16, 64, 64), " X " + m_pPopShowcase.m_sItemNumber, "ShowcaseName" );
		}
		if( m_pPopShowcase.m_iState > 0 && ( m_pPopShowcase.m_iType != 5 || m_pPopShowcase.m_iState != (int)STORE_ITEM_STATE.eLimitedTime ) )
		{
			if( m_pPopShowcase.m_iType != 5 && CommonData.m_pUIContentTable.m_mapEntry.ContainsKey( 1200 + m_pPopShowcase.m_iState - 1 ))
			{
				CUICommon.DrawLabel( m_rShowcaseStateMarket, CommonData.m_pUIContentTable.m_mapEntry[1200 + m_pPopShowcase.m_iState - 1].m_Text, "ShowcaseState" );
			}
			if( m_pPopShowcase.m_iType==6 && m_pPopShowcase.m_sNewPrice != string.Empty && m_pPopShowcase.m_iType != 5)
			{
				tempRect.x = tempRect.xMax + 10f;
				CUICommon.DrawLabel( tempRect, m_pPopShowcase.m_sNewPrice, "ShowcaseName" );
				Rect tempLine=new Rect(tempRect.x - (m_pPopShowcase.m_sNewPrice.Length*20)+2, tempRect.y + 6, (m_pPopShowcase.m_sNewPrice.Length * 18), 10);
				if( MutiLanguage.GetCurLanguage() == "ENG")
				{
					tempLine.x -= 80;
					tempLine.y += 6;
				}
				GUI.DrawTexture(tempLine, m_ShowcaseDeleteLine);
			}
			
		}
		
		if( m_pPopShowcase.m_bLocked ){
			CUICommon.DrawLabel( m_rShowcaseLockedMarket, CommonData.m_pUIContentTable.m_mapEntry[1206].m_Text, "ShowcaseLocked" );
		}
		if( m_pPopShowcase.m_iMoneyType != 0 ) 
		{
			GUI.DrawTexture( m_rShowcaseCostBackMarket, m_CostBackGround );
			CUICommon.DrawMoneyIcon( m_rShowcaseCostIconMarket, m_pPopShowcase.m_iMoneyType);
			m_rShowcaseCostMarket.x = m_rShowcaseCostIconMarket.x + 33.0f;
			CUICommon.DrawLabel( m_rShowcaseCostMarket, m_pPopShowcase.m_sCost, "SmallcaseCost" );
		}
		if( m_pPopShowcase.m_iState == 1 )
		{//Debug用途，當次數用技能收集到隨機出來的技能時，會有black screen，判斷是因為有套用到底下的Array導致溢出
			
			for( int i = 0; i != m_pPopShowcase.m_vBaseParams.Count; ++i )
			{
				if( i < m_rShowcaseParamsMarket.Length)
				{
					CUICommon.DrawFlexibleLabel( ref m_rShowcaseParamsMarket[i], m_pPopShowcase.m_vBaseParams[i], "ShowcaseAttr" );
				}
			}
		}
		else if( m_pPopShowcase.m_vParams.Count > 0 )
		{
			for( int i = 0; i != m_pPopShowcase.m_vParams.Count; ++i )
			{
				if( i < m_rShowcaseParamsMarket.Length)
				{
					CUICommon.DrawFlexibleLabel( ref m_rShowcaseParamsMarket[i], m_pPopShowcase.m_vParams[i], "ShowcaseAttr" );
					m_rTempRect.x = m_rShowcaseParamsMarket[i].xMax;
					m_rTempRect.y = m_rShowcaseParamsMarket[i].y;
					
					if( m_pPopShowcase.m_vPlus[i] )
					{
						CUICommon.DrawFlexibleLabel( ref m_rTempRect, m_pPopShowcase.m_vCompare[i], "ShowcaseAttrUp" );
					}
					else {
						
						CUICommon.DrawFlexibleLabel( ref m_rTempRect, m_pPopShowcase.m_vCompare[i], "ShowcaseAttrDown" );
					}
				}
			}
		}
		CUICommon.DrawLabel( m_rShowcaseTipMarket, m_pPopShowcase.m_sTip, "ShowcaseTip" );
		if( m_pPopShowcase.m_iType < 5 )
		{
			if( m_pPopShowcase.m_bOwner )
			{
				if( m_pPopShowcase.m_iState != 1 && 
					GUI.Button(m_rShowcaseEquipMarket, CommonData.UIContent(1102), "NormalBtn") )
				{
					this.EquipItem( m_pPopShowcase.m_iItemID );
					this.ChangedCategory( 0 );
					
					if( PC.IsHumanMode ) {
						PlaySound.PlayGlobalSound( "ui_shop_eq" );
					} else if( PC.IsRobotMode ) {
						m_PC.LoadPartColor ();
						PlaySound.PlayGlobalSound( "ui_shop_mseq" );
					}			
				}
			}
			else if( GUI.Button(m_rShowcaseBuyMarket, CommonData.UIContent(1101), "NormalBtn") )
			{
				// Opens the Market confirmation panel; the purchase itself happens in
				// OnShowcaseBuyItemMarket when it is confirmed.
				m_bShowcaseBuyItemMarket = true;
				PlaySound.PlayUIButtonSound();
			}
		}
		else if( m_pPopShowcase.m_iType == 5 )
		{
			if( m_pPopShowcase.m_iPart < 5 )
			{
				if( PageType == 1 )
				{
					if (m_pPopShowcase.m_iPart == (int)ItemUseType.ePresent){
						if( GUI.Button(m_rShowcaseEquipMarket, CommonData.UIContent(1216), "NormalBtn") )
						{
							this.OpenPresent( m_pPopShowcase.m_iItemID);
						}
					}
					else if( m_pPopShowcase.m_iState != 1 && 
							GUI.Button(m_rShowcaseEquipMarket, CommonData.UIContent(1102), "NormalBtn") )
					{
						this.EquipItem( m_pPopShowcase.m_iItemID );
						this.ChangedCategory( 0 );
						PlaySound.PlayGlobalSound( "ui_shop_eq" );
					}
				}
				else if( GUI.Button(m_rShowcaseBuyMarket, CommonData.UIContent(1101), "NormalBtn") )
				{
					
					m_bShowcaseBuyItemMarket = true;
					PlaySound.PlayUIButtonSound();
				}
			}
		}
		else if( m_pPopShowcase.m_iStoreID >= 30000 && m_pPopShowcase.m_iStoreID <= 30005 )
		{
			// The button texture and its label are drawn first, and the tap is taken by an
			// invisible StealthBtn over the same rect.
			GUI.DrawTexture( m_rShowcaseTapjoyMarket, m_ShowcaseTapjoyBtn);
			CUICommon.DrawLabel( m_rShowcaseTapjoyMarket, CommonData.m_pUIContentTable.m_mapEntry[1207].m_Text, "ShowcaseTapjoy" );
			if( GUI.Button(m_rShowcaseTapjoyMarket, string.Empty, "StealthBtn") )
			{
				switch( m_pPopShowcase.m_iStoreID )
				{
				case 30000:
					this.RateAction();
					break;
				case 30001:
					this.UpdateVersionAction();
					break;
				case 30002:
					this.FaceBookAction();
					break;
				case 30003:
					this.WeiboAction();
					break;
				case 30004:
					this.TapjoyAction();
					break;
				case 30005:
					this.SerialNumberAction();
					break;					
				}
				PlaySound.PlayUIButtonSound();
			}
		}
		else if( GUI.Button(m_rShowcaseBuyMarket, CommonData.UIContent(1101), "NormalBtn") )
		{
			if( m_pPopShowcase.m_iStoreID == 98 ){
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, true );
			}
			else{
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
			}
		}
		GUI.EndGroup();
		MProfile.End( "Showcase:OnShowcaseBoardGUI" );
	}
	//內容Buy item
	private void OnShowcaseBuyItem()
	{
		// Confirmation panel for the regular list, drawn only while m_bShowcaseBuyItem is set.
		// Each button is an invisible NormalSmallBtn rect with its confirm or cancel texture drawn
		// after it. Confirm buys equipment or type-5 items and rebuilds the category; for type 5
		// it refreshes the count first. Entries of other types are not bought here. Cancel only
		// hides the panel.
		if( m_pPopShowcase == null || !m_bShowcaseBuyItem)
			return;
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		MProfile.Begin( "Showcase:OnShowcaseBuyItem" );		
		GUI.BeginGroup( m_rShowcaseBuyItemPos );
		GUI.DrawTexture(m_rShowcaseBuyItem, m_ShowcaseBuyItem);
		CUICommon.DrawLabel(m_rBuyItemTip1, CommonData.UIContent(1210), "ShowcaseTip");
		CUICommon.DrawLabel(m_rBuyItemTip2, CommonData.UIContent(1211), "ShowcaseTip");
		GUI.DrawTexture( m_rBuyItemCostBack, m_CostBackGround );
		CUICommon.DrawMoneyIcon(m_rBuyItemCostIcon, m_pPopShowcase.m_iMoneyType );
		m_rShowcaseCost.x = m_rBuyItemCostIcon.x + 33.0f;
		CUICommon.DrawLabel(m_rBuyItemCost, m_pPopShowcase.m_sCost, "SmallcaseCost" );
		if( GUI.Button(m_rBuyItemConfirmBtn,string.Empty, "NormalSmallBtn") )
		{
			if( m_pPopShowcase.m_iType < 5 ){
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
				this.ChangedCategory( 0 );
			}else if (m_pPopShowcase.m_iType == 5){
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
				m_pPopShowcase.m_sItemCount = PC.GetItemCount( m_pPopShowcase.m_iItemID ).ToString();
				if(m_pPopShowcase.m_iType == 5 && m_pPopShowcase.m_iPart == 0)
					m_pPopShowcase.m_sItemCount = m_pPopShowcase.m_sItemCount + "/" + PC.GetMaxPotion();
				this.ChangedCategory( 0 );
			}
		}
		GUI.DrawTexture(m_rBuyItemConfirm, m_BuyItemConfirm);
		
		if( GUI.Button(m_rBuyItemCancelBtn, string.Empty, "NormalSmallBtn") )
		{
			m_bShowcaseBuyItem = false;
			PlaySound.PlayUIReturnSound();
		}
		GUI.DrawTexture(m_rBuyItemCancel, m_BuyItemCancel);
		
		GUI.EndGroup();
		
		MProfile.End( "Showcase:OnShowcaseBuyItem" );
	}

	/// <summary>
	/// Market confirmation panel, drawn while m_bShowcaseBuyItemMarket is set. Confirm buys
	/// equipment or type-5 entries and rebuilds the category; for type 5 the count is refreshed
	/// from the player as a plain number. Cancel hides the panel.
	/// </summary>
	private void OnShowcaseBuyItemMarket()
	{
		if( m_pPopShowcase == null || !m_bShowcaseBuyItemMarket)
			return;
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		MProfile.Begin( "Showcase:OnShowcaseBuyItemMarket" );		
		GUI.BeginGroup( m_rShowcaseBuyItemPosMarket );
		GUI.DrawTexture(m_rShowcaseBuyItemMarket, m_ShowcaseBuyItemMarket);
		CUICommon.DrawLabel(m_rBuyItemTip1Market, CommonData.UIContent(1210), "ShowcaseTip");
		CUICommon.DrawLabel(m_rBuyItemTip2Market, CommonData.UIContent(1211), "ShowcaseTip");
		GUI.DrawTexture( m_rBuyItemCostBackMarket, m_CostBackGround );
		CUICommon.DrawMoneyIcon(m_rBuyItemCostIconMarket, m_pPopShowcase.m_iMoneyType );
		m_rShowcaseCost.x = m_rBuyItemCostIcon.x + 33.0f;
		CUICommon.DrawLabel(m_rBuyItemCostMarket, m_pPopShowcase.m_sCost, "SmallcaseCost" );
		if( GUI.Button(m_rBuyItemConfirmBtnMarket,string.Empty, "NormalSmallBtn") )
		{
			if( m_pPopShowcase.m_iType < 5 ){
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
				this.ChangedCategory( 0 );
			}else if (m_pPopShowcase.m_iType == 5){
				this.BuyItem( m_pPopShowcase.m_iStoreID, m_pPopShowcase.m_sName, false );
				m_pPopShowcase.m_sItemCount = PC.GetItemCount( m_pPopShowcase.m_iItemID ).ToString();
				this.ChangedCategory( 0 );
			}
		}
		GUI.DrawTexture(m_rBuyItemConfirmMarket, m_BuyItemConfirm);
		
		if( GUI.Button(m_rBuyItemCancelBtnMarket, string.Empty, "NormalSmallBtn") )
		{
			m_bShowcaseBuyItemMarket = false;
			PlaySound.PlayUIReturnSound();
		}
		GUI.DrawTexture(m_rBuyItemCancelMarket, m_BuyItemCancel);
		
		GUI.EndGroup();
		
		MProfile.End( "Showcase:OnShowcaseBuyItemMarket" );
	}
	/*	回傳該裝備格目前所裝備著的物品 ID
	 	type:裝備的類型，1:戰鬥武器、2:戰鬥裝備、3.機器武器、4.機器裝備、5、遊戲內的消耗欄位(藥水,star,強化時間加成..) 
	 	part:若有部位的分別(例:沒武器這項目)，則需標出是哪個部位的參數 0:頭部、1:身體、2:腳部、3:手部 */
	private int _GetEquipedItemID( int type, int part )
	{
		// Weapon types 1 and 3 both ask for the current weapon; armour types 2 and 4 pass the part
		// through. Type 5 maps parts 0, 1 and 2 to its three slots, and any other type or part
		// returns 0. _AddShowcaseItem uses the result directly as an item-table key, so the
		// returned ID must be present in that table.
		if( type == 1 )
		{			
			return PC.GetEquipCurrentWeapon();
		}
		else if( type == 2 )
		{
			return PC.GetEquipArmor( part );
		}
		else if( type == 3 )
		{
			return PC.GetEquipCurrentWeapon();
		}
		else if( type == 4 )
		{
			return PC.GetEquipArmor( part );
		}
		else if (type == 5)
		{
			if( part == 0 )
			{
				return PC.GetEquipHealthItem();
			}
			if( part == 1 )
			{
				return PC.GetEquipSkillGaugeItem();
			}
			if( part == 2 )
			{
				return PC.GetEquipChangeGaugeItem();
			}
		}
		return 0;
		
	}
	
	/// <summary>
	/// Sizes both lists to this column's own length, not to the longest column as ChangedCategory
	/// does, and resets them. It then aligns their columns and clamps their rows through the
	/// overload below.
	/// </summary>
	private void _UpdateShopScrollRow( int iColIdx )
	{
		m_uiShopScrollMenu.m_iRowCount = m_vShowcase[iColIdx].Count;
		m_uiShopScrollMenuMarket.m_iRowCount = m_vShowcaseMarket[iColIdx].Count;
		m_uiShopScrollMenu.Reset();
		m_uiShopScrollMenuMarket.Reset ();
		this._UpdateShopScrollRow();
	}
	
	/// <summary>
	/// Moves each list to the tab strip's column unless either menu is being dragged. If the list's
	/// row is past the end of its column, it moves to the last entry: row 7 in a 5-entry column
	/// goes to row 4.
	/// </summary>
	private void _UpdateShopScrollRow()
	{
		if( !m_uiShopScrollMenu.bDragged && !m_uiTypeScrollMenu.bDragged && m_uiShopScrollMenu.iColIdx != m_uiTypeScrollMenu.iColIdx )
		{
			m_uiShopScrollMenu.GotoCol( m_uiTypeScrollMenu.iColIdx );
		}
		if( m_uiShopScrollMenu.iRowIdx >= m_vShowcase[m_uiShopScrollMenu.iColIdx].Count )
		{
			m_uiShopScrollMenu.GotoRow( m_vShowcase[m_uiShopScrollMenu.iColIdx].Count - 1, float.MaxValue );
		}
		if( !m_uiShopScrollMenuMarket.bDragged && !m_uiTypeScrollMenu.bDragged && m_uiShopScrollMenuMarket.iColIdx != m_uiTypeScrollMenu.iColIdx )
		{
			m_uiShopScrollMenuMarket.GotoCol( m_uiTypeScrollMenu.iColIdx );
		}
		if( m_uiShopScrollMenuMarket.iRowIdx >= m_vShowcaseMarket[m_uiShopScrollMenuMarket.iColIdx].Count )
		{
			m_uiShopScrollMenuMarket.GotoRow( m_vShowcaseMarket[m_uiShopScrollMenuMarket.iColIdx].Count - 1, float.MaxValue );
		}
	}

	/// <summary>
	/// Shows at most 10 points. A 4-entry column resets the scroll points to (4, 4, row); a
	/// 25-entry column resets them to (10, 25, row).
	/// </summary>
	private void _UpdateScrollPoint( int iColIdx, int iRowIdx )
	{
		if( m_vShowcase[iColIdx].Count <= 10 )
		{
			m_pScrollPoints.Reset( m_vShowcase[iColIdx].Count, m_vShowcase[iColIdx].Count, iRowIdx );
		}
		else{
			m_pScrollPoints.Reset( 10, m_vShowcase[iColIdx].Count, iRowIdx );
		}
	}
	
	// 減少型別Showcase Count, 2:Tool, 3:Item
	private void ReducePopShowcaseCount()
	{
		// Decrements the open entry's count. At zero or below, the board closes and the lists are
		// rebuilt; otherwise the new count is written back. m_sItemCount must parse as a plain
		// integer.
		int count = int.Parse(m_pPopShowcase.m_sItemCount);
		--count;
		if( count <= 0 )
		{
			m_pPopShowcase = null;
			this.ChangedCategory( 0 );
		}
		else
		{
			m_pPopShowcase.m_sItemCount = count.ToString();
		}
	}
	
		// 打開禮盒, 讓PC呼叫自己
	public void OpenPresent( int item_id )
	{
		// SendMessage calls StorePageOpenPresent on each component of this GameObject that has it.
		// With the default options, Unity reports an error if no component has the method.
		SendMessage("StorePageOpenPresent", item_id);
	}
	
	// 預覽, 讓PC呼叫自己
	public void PreviewItem( int item_id )
	{
		// Same dispatch for the preview, handled by a StorePagePreview method on this GameObject;
		// the equip call below works the same way.
		SendMessage("StorePagePreview", item_id);
	}
	// 裝備物品, 讓PC呼叫自己
	public void EquipItem( int item_id )
	{
		SendMessage("StorePageEquip", item_id);
	}
	// 購買物品
	public void BuyItem( int store_item_id, string item_name, bool pop_check_dialog )
	{
		// With pop_check_dialog set, the store ID is stored in shopping_item_id and a small yes/no
		// dialog is shown, using text 206001 with %ITEM replaced by the item name. The purchase
		// then happens in _BuyItem when the dialog answers. Otherwise the purchase message is sent
		// at once.
		if( pop_check_dialog )
		{
			string tempStr = CommonData.UIContent( 206001 ).Replace( "%ITEM", item_name );

			shopping_item_id = store_item_id;
			CUICheckDialogSmall.Popup( null, tempStr,
    			CommonData.UIContent( 206002 ), CommonData.UIContent( 206003 ),
    			this._BuyItem );  
		}
		else
			SendMessage("StorePageBuyItem", store_item_id);
	}
	
	/// <summary>
	/// Store ID waiting for the confirmation dialog's answer; 0 when nothing is pending.
	/// </summary>
	int shopping_item_id = 0;
	/// <summary>
	/// Dialog callback. On yes, it buys the pending ID. Either way it clears the ID and runs the
	/// close check again, which uses the current touch position to decide whether the board closes.
	/// </summary>
	void _BuyItem( bool state )
	{
		if( state ){	
			SendMessage("StorePageBuyItem", shopping_item_id);
		}
		shopping_item_id = 0;
		_CheckClosePopShowcase();
	}
	
	/// <summary>
	/// Each action handler sends its message without requiring a receiver, rebuilds the category,
	/// and closes the board and both confirmation panels. The explicit clears matter in the item
	/// category on page type 0, where ChangedCategory keeps the open entry.
	/// </summary>
	public void RateAction()
	{
		SendMessage( "StorePageRateAction", SendMessageOptions.DontRequireReceiver );
		this.ChangedCategory( 0 );
		m_pPopShowcase = null;
		m_bShowcaseBuyItem = false;
		m_bShowcaseBuyItemMarket = false;
	}

	public void UpdateVersionAction()
	{
		SendMessage( "StorePageUpdateVersionAction", SendMessageOptions.DontRequireReceiver );
		this.ChangedCategory( 0 );
		m_pPopShowcase = null;
		m_bShowcaseBuyItem = false;
		m_bShowcaseBuyItemMarket = false;
	}

	public void FaceBookAction()
	{
		SendMessage( "StorePageFaceBookAction" , SendMessageOptions.DontRequireReceiver );
		this.ChangedCategory( 0 );
		m_pPopShowcase = null;
		m_bShowcaseBuyItem = false;
		m_bShowcaseBuyItemMarket = false;
	}

	public void WeiboAction()
	{
		SendMessage( "StorePageWeiboAction", SendMessageOptions.DontRequireReceiver );
		this.ChangedCategory( 0 );
		m_pPopShowcase = null;
		m_bShowcaseBuyItem = false;
		m_bShowcaseBuyItemMarket = false;
	}

	public void TapjoyAction()
	{
		SendMessage( "StorePageTapjoyAction", SendMessageOptions.DontRequireReceiver );
		this.ChangedCategory( 0 );
		m_pPopShowcase = null;
		m_bShowcaseBuyItem = false;
		m_bShowcaseBuyItemMarket = false;
	}

	public void SerialNumberAction()
	{
		SendMessage( "StorePageSerialNumberAction", SendMessageOptions.DontRequireReceiver );
		this.ChangedCategory( 0 );
		m_pPopShowcase = null;
		m_bShowcaseBuyItem = false;
		m_bShowcaseBuyItemMarket = false;
	}
	// type 0:從BaseToolBar回來 1:Pass Map 2:從ShopPage回來
	public void ChangedCategory( int back )
	{
		// Rebuilds the tab IDs and both entry lists for the focused category and page type, then
		// re-initialises all three menus. Each list column matches one tab. Weapons and human
		// equipment have an all column plus three part columns, robot equipment has all plus five,
		// and items and banks have one column per configured tab ID. The tab ID arrays must match
		// these counts, for example one ID in m_iTypeAll and three in m_iTypeHumanWeapons.
		STORE_CATEGORY preCategory = (STORE_CATEGORY)this.PreCategory;
		STORE_CATEGORY category = (STORE_CATEGORY)this.FocusedCategory;
		int nColCount = 0;
		
		m_vTypeMenuItem.Clear();
		m_iTypeMenuItem.Clear();
		m_vSelectedTypeMenuItem.Clear();
		m_vShowcase.Clear();
		m_vShowcaseMarket.Clear();

		// The open board survives only when both the current and the previous category are items
		// and the page type is 0. Every other rebuild closes it together with its confirmation
		// panels.
		if( category != STORE_CATEGORY.eItem || preCategory != STORE_CATEGORY.eItem || this.PageType != 0 )	// 判斷是不是 get item mode
		{
			m_pPopShowcase = null;
			m_bShowcaseBuyItem = false;
			m_bShowcaseBuyItemMarket = false;
		}

		// PreCategory is written here only for the item category, which is what the check above
		// compares against on the next rebuild.
		if( category == STORE_CATEGORY.eItem )
		{
			this.PreCategory = (int)category;
		}
		// Page type 0 reads the full product tables, and page type 1 reads the Bag variants, which
		// keep only owned items. Any other page type adds no columns, which leaves every list
		// empty.
		if( this.PageType == 0 )
		{
			switch( category )
			{
			case STORE_CATEGORY.eHumanWeapon:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeHumanWeapons );
				
				this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eHumanWeapon, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{	
					this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eHumanWeapon, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eHumanEquip:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeHumanEquips );
				
				this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eHumanEquip, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eHumanEquip, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eRobotWeapon:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeRobotWeapons );
				
				this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eRobotWeapon, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eRobotWeapon, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eRobotEquip:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeRobotEquips );
				
				this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 5; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eRobotEquip, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 5; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eRobotEquip, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eItem:
				nColCount += _AddTypeListItem( m_iTypeItems );			
				for( int iIndex = 0; iIndex != m_iTypeItems.Length; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eItem, iIndex ) );
				}

				for( int iIndex = 0; iIndex != m_iTypeItems.Length; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eItem, iIndex ) );
				}
				break;

			case STORE_CATEGORY.eBank:
				nColCount += _AddTypeListItem( m_iTypeBanks );			
				for( int iIndex = 0; iIndex != m_iTypeBanks.Length; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductList( category, STORE_SEARCH_TYPE.eBank, iIndex ) );
				}

				for( int iIndex = 0; iIndex != m_iTypeBanks.Length; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarket( category, STORE_SEARCH_TYPE.eBank, iIndex ) );
				}
				break;
			}
		}
		else if( this.PageType == 1 )
		{
			switch( category )
			{
			case STORE_CATEGORY.eHumanWeapon:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeHumanWeapons );
				
				this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eHumanWeapon, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{	
					this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eHumanWeapon, iIndex ) );
				}

				break;
			case STORE_CATEGORY.eHumanEquip:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeHumanEquips );
				
				this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eHumanEquip, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eHumanEquip, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eRobotWeapon:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeRobotWeapons );
				
				this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eRobotWeapon, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 3; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eRobotWeapon, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eRobotEquip:
				nColCount += _AddTypeListItem( m_iTypeAll);
				nColCount += _AddTypeListItem( m_iTypeRobotEquips );
				
				this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 5; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eRobotEquip, iIndex ) );
				}

				this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eAll, 0 ) );
				for( int iIndex = 0; iIndex != 5; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eRobotEquip, iIndex ) );
				}
				break;
			case STORE_CATEGORY.eItem:
				nColCount += _AddTypeListItem( m_iTypeItems );			
				
				for( int iIndex = 0; iIndex != m_iTypeItems.Length; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eItem, iIndex ) );
				}

				for( int iIndex = 0; iIndex != m_iTypeItems.Length; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eItem, iIndex ) );
				}
				break;

			case STORE_CATEGORY.eBank:
				nColCount += _AddTypeListItem( m_iTypeBanks );			
				
				for( int iIndex = 0; iIndex != m_iTypeBanks.Length; ++iIndex )
				{
					this._AddShowcaseItem( _GetProductListBag( category, STORE_SEARCH_TYPE.eBank, iIndex ) );
				}

				for( int iIndex = 0; iIndex != m_iTypeBanks.Length; ++iIndex )
				{
					this._AddShowcaseItemMarket( _GetProductListMarketBag( category, STORE_SEARCH_TYPE.eBank, iIndex ) );
				}
				break;
			}
		}

		
		// The column count comes from the tab IDs, and each list's row count from its longest
		// column: columns of 12, 4, 7 and 0 entries give 12 rows.
		m_uiTypeScrollMenu.m_iColCount = nColCount;
		m_uiTypeScrollMenu.Initialize();  

		m_uiShopScrollMenu.m_iColCount = nColCount;
		m_uiShopScrollMenuMarket.m_iColCount = nColCount;
		int maxRow = 0;
		for( int x = 0; x != m_vShowcase.Count; ++x )
		{
			if( m_vShowcase[x].Count > maxRow )
			{
				maxRow = m_vShowcase[x].Count;
			}
		}		
		m_uiShopScrollMenu.m_iRowCount = maxRow;
		m_uiShopScrollMenu.Initialize();
		maxRow = 0;
		for( int x = 0; x != m_vShowcaseMarket.Count; ++x )
		{
			if( m_vShowcaseMarket[x].Count > maxRow )
			{
				maxRow = m_vShowcaseMarket[x].Count;
			}
		}
		m_uiShopScrollMenuMarket.m_iRowCount = maxRow;
		m_uiShopScrollMenuMarket.Initialize();
		
		if( back == 1 )
		{
			m_uiTypeScrollMenu.GotoCol( 0, float.MaxValue );
			m_uiShopScrollMenu.GotoRow( 0, float.MaxValue );
			m_uiShopScrollMenu.GotoCol( 0, float.MaxValue );
			m_uiShopScrollMenuMarket.GotoRow( 0, float.MaxValue );
			m_uiShopScrollMenuMarket.GotoCol( 0, float.MaxValue );
		}else if( back == 2){
			// For back 2, the row is looked up in each list's current column before that column is
			// reset to 0. Each list then scrolls to its first unowned entry.
			int itemIDIndex = this._FindPlayerWantEquip( m_uiShopScrollMenu.iColIdx, (int)category, 1 );
			int hotItemIDIndex = this._FindPlayerWantEquip( m_uiShopScrollMenuMarket.iColIdx, (int)category, 2 );
			m_uiTypeScrollMenu.GotoCol( 0, float.MaxValue );
			m_uiShopScrollMenu.GotoRow( itemIDIndex, float.MaxValue );
			m_uiShopScrollMenu.GotoCol( 0, float.MaxValue );
			m_uiShopScrollMenuMarket.GotoRow( hotItemIDIndex, float.MaxValue );
			m_uiShopScrollMenuMarket.GotoCol( 0, float.MaxValue );
		}
		
	}
	
	/// <summary>
	/// Splits a texture array into alternating normal and selected images, even indexes normal and
	/// odd indexes selected. It returns the number of pairs, so 6 textures give 3 columns.
	/// </summary>
	int _AddTypeListItem( Texture[] array )
	{
		for( int x = 0; x != array.Length; ++x )
		{
			if( ( x & 1 ) == 0 )
				m_vTypeMenuItem.Add(array[x]);
			else
				m_vSelectedTypeMenuItem.Add(array[x]);
		}
		return array.Length / 2;
	}
	
	/// <summary>
	/// Appends every tab ID and returns one column per ID.
	/// </summary>
	int _AddTypeListItem( int[] array )
	{
		for( int x = 0; x != array.Length; ++x )
		{
			m_iTypeMenuItem.Add(array[x]);
		}
		return array.Length;
	}
	
	/// <summary>
	/// Turns one table query into one list column. Entries are skipped when their item is missing
	/// from the item table or they fail the visibility rules below. The rest become CShowcaseEntry
	/// objects carrying name, tip, icon path, comparison attributes, state, cost and ownership. The
	/// column is added even when it is empty, so column indexes stay aligned with the tabs.
	/// </summary>
	void _AddShowcaseItem( List<StoreTableEntry> liStore )
	{
		List<CShowcaseEntry> liShowcase = new List<CShowcaseEntry>();
		foreach( StoreTableEntry store in liStore )
		{
			CShowcaseEntry showcase = new CShowcaseEntry();
			if( !CommonData.m_pItemTable.m_mapEntry.ContainsKey( store.m_iItemID ) )
				continue;
			// An m_iEnable of 0 hides the entry on page type 0, and on page type 1 unless the
			// player has it. Other page types keep it.
			if( store.m_iEnable == 0 && m_pStorePage ) // enable = 0, 需被擁有之後才會顯示
			{	
				if( m_pStorePage.m_iBagIndex == 0 )
					continue;
				else if( m_pStorePage.m_iBagIndex == 1 && !PC.HaveItem( store.m_iItemID ) )
					continue;				
			}

			// On page type 0, an m_iEnable of 100 or more is compared with saved progress.
			// wave_index is m_iEnable / 10000, and the current value is wave_index*10000 + the
			// Onslaught level*100 + (the Wave value + 5)/10. Both saved values come from
			// MPlayerPrefab and default to 1. For m_iEnable 10305 with saved values 3 and 42, the
			// current value is 10000 + 300 + 4 = 10304, so the entry is hidden.
			if( store.m_iEnable >= 100 && m_pStorePage.m_iBagIndex == 0) { //GameStage關卡game,非機器人的才需要判斷escape mission的條件.
				int wave_index = store.m_iEnable/10000;
				int baseLevel = MPlayerPrefab.GetInt( "Level_" + wave_index.ToString() + "_Onslaught" ,1 );
				int gameLevel = ( MPlayerPrefab.GetInt( "Level_" + wave_index.ToString() + "_Wave", 1 ) + 5 ) / 10;
				int curLevel = wave_index *10000 + baseLevel*100 + gameLevel;
				
				if( store.m_iEnable > curLevel )
					continue;
				
			}
			ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[store.m_iItemID];
			if( CommonData.m_pItemNameTable.m_mapEntry.ContainsKey( item.m_iNameID ) ) 
			{
				ItemNameTableEntry itemName = CommonData.m_pItemNameTable.m_mapEntry[item.m_iNameID];
				showcase.m_sName = itemName.m_sName;
				showcase.m_sTip = itemName.m_sTip;
			}
			// Equipment types 1-4 are compared with the item in the same slot: weapons ask for
			// part 0, armour for the item's own part. MaxHP and Atk use the integer overload; the
			// other six fields are divided by 100 and use the float overload. The order of these
			// calls sets the order of the attribute rows on the board.
			if( store.m_iType == 1 )/**< 人類武器部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, 0 )];

				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
				
			}
			else if( store.m_iType == 2 )/**< 人類裝備部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, item.m_iPartID )];
				
				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
			}
			else if( store.m_iType == 3 )/**< 機器人武器部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, 0 )];
				
				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
			}
			else if( store.m_iType == 4 )/**< 機器人裝備部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, item.m_iPartID )];
				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
			}
			else if( store.m_iType == 5 ) /**< GameItem部分配合顯示每個道具剩餘数量 */
			{
				// Type 5 keeps the store quantity for the " X n" tag. Type 6 keeps m_iNums as a
				// sale-price string when it is positive, and an empty string otherwise.
				showcase.m_sItemNumber = store.m_iNums.ToString();
			}
			else if( store.m_iType == 6 ) /**< Banks商品特價 */
			{
				if( store.m_iNums > 0 )
				{				
					showcase.m_sNewPrice = store.m_iNums.ToString();
				} 
				else 
				{
					showcase.m_sNewPrice = string.Empty;					
				}
			}

			// The icon path depends on the player's sex; m_PC is filled from StorePage the first
			// time it is needed here.
			if( m_PC ){
				showcase.m_sIcon = item.GetIcon(m_PC.SEX);
			}
			else
			{
				m_PC = StoreMain.m_PC;
				showcase.m_sIcon = item.GetIcon(m_PC.SEX);
			}
			
			showcase.m_iStoreID = store.m_iID;
			showcase.m_iItemID = store.m_iItemID;
			showcase.m_iType = store.m_iType;
			showcase.m_iPart = item.m_iPartID;
			showcase.m_iState = (int)( this._GetItemState( store ) );
			showcase.m_iMoneyType = store.m_iMoneyType;
			// The board shows the player's current holding. For type 5 with part 0 it becomes
			// "count/max", for example "3/10".
			showcase.m_sItemCount = PC.GetItemCount( store.m_iItemID ).ToString();
			if(showcase.m_iType == 5 && showcase.m_iPart == 0)
				showcase.m_sItemCount = showcase.m_sItemCount + "/" + PC.GetMaxPotion();
			showcase.m_sLvLimit = CommonData.m_pUIContentTable.m_mapEntry[1103].m_Text + " " + store.m_iLvLimit;
			// Type 6 costs use the current culture's currency format. Other types use N0, so 12500
			// shows as "12,500" under an English culture.
			if( store.m_iType == 6 ){
				showcase.m_sCost = store.m_fCost.ToString("C");
			}else{
				showcase.m_sCost = store.m_fCost.ToString("N0");
			}

			if( PC.HaveItem( store.m_iItemID ) )
			{
				showcase.m_bOwner = true;
			}
			// Below the level limit the entry is locked, except for owned entries of a type above
			// 5.
			if( PC.LV < store.m_iLvLimit )
			{
				showcase.m_bLocked = true;
				if( store.m_iType>5&&showcase.m_bOwner){
					showcase.m_bLocked = false;
				}
			}

			// Money type 11 scales the cost by the player's level, replacing the string set above:
			// a cost of 50 at level 12 shows "600".
			if( store.m_iMoneyType == 11 )
			{
				showcase.m_sCost = ( store.m_fCost * PC.LV ).ToString("N0");
			}
			liShowcase.Add( showcase );
		}
		m_vShowcase.Add( liShowcase );
	}


	/// <summary>
	/// Same conversion as _AddShowcaseItem, applied to the Market tables and appended to
	/// m_vShowcaseMarket. Here the level-scaled cost is applied before ownership and lock, which
	/// gives the same result.
	/// </summary>
	void _AddShowcaseItemMarket( List<StoreTableEntry> liStore )
	{
		List<CShowcaseEntry> liShowcase = new List<CShowcaseEntry>();
		foreach( StoreTableEntry store in liStore )
		{
			CShowcaseEntry showcase = new CShowcaseEntry();
			if( !CommonData.m_pItemTable.m_mapEntry.ContainsKey( store.m_iItemID ) )
				continue;
			if( store.m_iEnable == 0 && m_pStorePage ) // enable = 0, 需被擁有之後才會顯示
			{	
				if( m_pStorePage.m_iBagIndex == 0 )
					continue;
				else if( m_pStorePage.m_iBagIndex == 1 && !PC.HaveItem( store.m_iItemID ) )
					continue;				
			}
			
			if( store.m_iEnable >= 100 && m_pStorePage.m_iBagIndex == 0) { //GameStage關卡game,非機器人的才需要判斷escape mission的條件.
				int wave_index = store.m_iEnable/10000;
				int baseLevel = MPlayerPrefab.GetInt( "Level_" + wave_index.ToString() + "_Onslaught" ,1 );
				int gameLevel = ( MPlayerPrefab.GetInt( "Level_" + wave_index.ToString() + "_Wave", 1 ) + 5 ) / 10;
				int curLevel = wave_index *10000 + baseLevel*100 + gameLevel;
				
				if( store.m_iEnable > curLevel )
					continue;
				
			}
			ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[store.m_iItemID];
			if( CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(  item.m_iNameID ) ) 
			{
				ItemNameTableEntry itemName = CommonData.m_pItemNameTable.m_mapEntry[item.m_iNameID];
				showcase.m_sName = itemName.m_sName;
				showcase.m_sTip = itemName.m_sTip;
			}
			if( store.m_iType == 1 )/**< 人類武器部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, 0 )];

				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
				
			}
			else if( store.m_iType == 2 )/**< 人類裝備部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, item.m_iPartID )];
				
				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
			}
			else if( store.m_iType == 3 )/**< 機器人武器部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, 0 )];
				
				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
			}
			else if( store.m_iType == 4 )/**< 機器人裝備部分配合顯示參數 */
			{
				ItemTableEntry curId = CommonData.m_pItemTable.m_mapEntry[_GetEquipedItemID( store.m_iType, item.m_iPartID )];
				
				_SetEquipParamsInfo( 1121, item.m_iMaxHP, curId.m_iMaxHP, showcase );
				_SetEquipParamsInfo( 1122, item.m_iAtk, curId.m_iAtk, showcase );
				_SetEquipParamsInfo( 1123, item.m_iDef/100f, curId.m_iDef/100f, showcase );
				
				_SetEquipParamsInfo( 1127, item.m_iSkillCharge/100f, curId.m_iSkillCharge/100f, showcase );
				_SetEquipParamsInfo( 1128, item.m_iChangeCharge/100f, curId.m_iChangeCharge/100f, showcase );
				_SetEquipParamsInfo( 1129, item.m_iAtkSpeed/100f, curId.m_iAtkSpeed/100f, showcase );
				_SetEquipParamsInfo( 1126, item.m_iMoveSpeed/100f, curId.m_iMoveSpeed/100f, showcase );
				_SetEquipParamsInfo( 1130, item.m_iMaxHPPercent/100f, curId.m_iMaxHPPercent/100f, showcase );
			}
			else if( store.m_iType == 5 ) /**< GameItem部分配合顯示每個道具剩餘数量 */
			{
				showcase.m_sItemNumber = store.m_iNums.ToString();
			}
			else if( store.m_iType == 6 ) /**< Banks商品特價 */
			{
				if( store.m_iNums > 0 )
				{				
					showcase.m_sNewPrice = store.m_iNums.ToString();
				} 
				else 
				{
					showcase.m_sNewPrice = string.Empty;					
				}
			}

			if( m_PC ){
				showcase.m_sIcon = item.GetIcon(m_PC.SEX);
			}
			else
			{
				m_PC = StoreMain.m_PC;
				showcase.m_sIcon = item.GetIcon(m_PC.SEX);
			}
			
			showcase.m_iStoreID = store.m_iID;
			showcase.m_iItemID = store.m_iItemID;
			showcase.m_iType = store.m_iType;
			showcase.m_iPart = item.m_iPartID;
			showcase.m_iState = (int)( this._GetItemState( store ) );
			showcase.m_iMoneyType = store.m_iMoneyType;
			showcase.m_sItemCount = PC.GetItemCount( store.m_iItemID ).ToString();
			if(showcase.m_iType == 5 && showcase.m_iPart == 0)
				showcase.m_sItemCount = showcase.m_sItemCount + "/" + PC.GetMaxPotion();
			showcase.m_sLvLimit = CommonData.m_pUIContentTable.m_mapEntry[1103].m_Text + " " + store.m_iLvLimit;
			if( store.m_iType == 6 ){
				showcase.m_sCost = store.m_fCost.ToString("C");
			}else{
				showcase.m_sCost = store.m_fCost.ToString("N0");
			}
			
			if( store.m_iMoneyType == 11 )
			{
				showcase.m_sCost = ( store.m_fCost * PC.LV ).ToString("N0");
			}

			if( PC.HaveItem( store.m_iItemID ) )
			{
				showcase.m_bOwner = true;
			}
			if( PC.LV < store.m_iLvLimit )
			{
				showcase.m_bLocked = true;
				if( store.m_iType>5&&showcase.m_bOwner){
					showcase.m_bLocked = false;
				}
			}

			liShowcase.Add( showcase );
		}
		m_vShowcaseMarket.Add( liShowcase );
	}
	
	/// <summary>
	/// Adds one attribute row when the item's value is non-zero or differs from the equipped
	/// item's; when both are zero, nothing is added. The base text is label " + v" or " - |v|", and
	/// the compare text is " (+d)" or " (d)" with d = item - equipped. m_vParams, m_vCompare,
	/// m_vEqual and m_vPlus each get one element, so they stay index-aligned. Example: 50 against
	/// 30 gives " + 50" and " (+20)", with plus set to true.
	/// </summary>
	private void _SetEquipParamsInfo( int ui_id, int item_param, int equpi_param, CShowcaseEntry showcase )
	{
		string baseParams = string.Empty;
		if( item_param > 0 )
			baseParams = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text + " + " + ( item_param );
		else if( item_param < 0 )
			baseParams = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text + " - " + Mathf.Abs( item_param );
		
		string compareParams = string.Empty;
		if( item_param - equpi_param > 0 )
			compareParams =" (+" + ( item_param - equpi_param ).ToString() + ")";
		else if( item_param - equpi_param < 0 )
			compareParams =" (" + ( item_param - equpi_param ).ToString() + ")";
		
		if( baseParams.Length > 0 || compareParams.Length > 0 )
		{
			if( baseParams.Length > 0 )
			{
				showcase.m_vBaseParams.Add( baseParams );
			}
			else
			{	
				// When the item's value is zero but differs from the equipped value, m_vParams
				// gets the bare label so the comparison still has a row to follow. m_vBaseParams
				// gets nothing.
				baseParams = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text;
			}
			
			showcase.m_vParams.Add( baseParams );
			showcase.m_vCompare.Add( compareParams );
			if( item_param - equpi_param == 0 )
				showcase.m_vEqual.Add( true );
			else
				showcase.m_vEqual.Add( false );
			
			if( item_param - equpi_param > 0 )
				showcase.m_vPlus.Add( true );
			else
				showcase.m_vPlus.Add( false );
		}
	}
	
	/// <summary>
	/// Float version for the percentage fields: values get a "%" suffix, and the difference is
	/// rounded to one decimal away from zero. For example, 1.26 becomes (int)(12.6 + 0.5)/10 = 1.3,
	/// and -1.26 becomes (int)(-12.6 - 0.5)/10 = -1.3. The equal and plus flags use the unrounded
	/// difference, so a difference of 0.01 counts as a gain and prints " (+0%)".
	/// </summary>
	private void _SetEquipParamsInfo( int ui_id, float item_param, float equpi_param, CShowcaseEntry showcase )
	{
		string baseParams = string.Empty;
		if( item_param > 0 )
			baseParams = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text + " + " + item_param + "%";
		else if( item_param < 0 )
			baseParams = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text + " - " + Mathf.Abs( item_param ) + "%";
		
		string compareParams = string.Empty;
		float compareNumber = 0f;
		if( item_param - equpi_param > 0 ){
			compareNumber = (int)((item_param - equpi_param)*10 + .5)/10f;
			compareParams =" (+" + compareNumber.ToString() + "%)";
			
		}
		else if( item_param - equpi_param < 0f ){
			compareNumber = (int)( (item_param - equpi_param ) * 10 - .5 )/10f;
			compareParams =" (" + compareNumber.ToString() + "%)";
		}
		
		if( baseParams.Length > 0 || compareParams.Length > 0 )
		{
			if( baseParams.Length > 0 )
			{
				showcase.m_vBaseParams.Add( baseParams );
			}
			else
			{	
				baseParams = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text;
			}
			
			showcase.m_vParams.Add( baseParams );
			showcase.m_vCompare.Add( compareParams );
			if( item_param - equpi_param == 0f )
				showcase.m_vEqual.Add( true );
			else
				showcase.m_vEqual.Add( false );
			
			if( item_param - equpi_param > 0f )
				showcase.m_vPlus.Add( true );
			else
				showcase.m_vPlus.Add( false );
		}
	}

	
	/// <summary>
	/// Checked in priority order: equipped (by either check), then owned, then the table's own
	/// state codes 1-4, which map to sale, limited time, new and event. Anything else gives eNone.
	/// </summary>
	STORE_ITEM_STATE _GetItemState( StoreTableEntry store_item )
	{
		STORE_ITEM_STATE rValue = STORE_ITEM_STATE.eNone;
		if( PC.IsEquiped( store_item.m_iItemID ) || PC.IsEquippedItem( store_item.m_iItemID ) )
		{
			rValue = STORE_ITEM_STATE.eEquipped;
		} 
		else if( PC.HaveItem( store_item.m_iItemID ) )
		{
			rValue = STORE_ITEM_STATE.eOwned;
		}
		else if( store_item.m_iState == 1 )
			rValue = STORE_ITEM_STATE.eSale;
		else if( store_item.m_iState == 2 )
			rValue = STORE_ITEM_STATE.eLimitedTime;
		else if( store_item.m_iState == 3 )
			rValue = STORE_ITEM_STATE.eNew;
		else if( store_item.m_iState == 4 )		// event banner
			rValue = STORE_ITEM_STATE.eEvent;
		return rValue;
	}
	
	/// <summary>
	/// Gold frames are used for every positive state except sale and limited time.
	/// </summary>
	bool _IsItemStateGold(int iState)
	{
		return iState > 0 && iState != (int)STORE_ITEM_STATE.eSale && iState != (int)STORE_ITEM_STATE.eLimitedTime;
	}
	/// <summary>
	/// Picks the category's table list and filters it. eAll takes the whole list, and eUnlocked
	/// keeps entries whose level limit is below the player's level. eOwned and eEquipped ask the
	/// player about each entry. Any other search type keeps entries whose part ID equals index,
	/// which is how the per-part columns are built. An unknown category returns an empty list.
	/// </summary>
	List<StoreTableEntry> _GetProductList( STORE_CATEGORY category, STORE_SEARCH_TYPE search_type, int index )
	{
		List<StoreTableEntry> liStore = new List<StoreTableEntry>();
		List<StoreTableEntry> sourceList;
		switch( category )
		{
			case STORE_CATEGORY.eHumanWeapon:
				sourceList = ActivateStoreTable.m_vHuamnWeapon;
				break;
			case STORE_CATEGORY.eHumanEquip:
				sourceList = ActivateStoreTable.m_vHuamnArmor;
				break;
			case STORE_CATEGORY.eRobotWeapon:
				sourceList = ActivateStoreTable.m_vRobotWeapon;
				break;
			case STORE_CATEGORY.eRobotEquip:
				sourceList = ActivateStoreTable.m_vRobotArmor;
				break;
			case STORE_CATEGORY.eItem:
				sourceList = ActivateStoreTable.m_vItem;
				break;
			case STORE_CATEGORY.eBank:
				sourceList = ActivateStoreTable.m_vBank;
				break;
			default:
				return liStore;
		}
		switch( search_type )
		{
			case STORE_SEARCH_TYPE.eAll:
				// eAll returns the table's own list rather than a copy, so the Sort below reorders
				// that table list in place.
				liStore = sourceList;
				break;
			case STORE_SEARCH_TYPE.eUnlocked:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iLvLimit < PC.LV )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eOwned:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eEquipped:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.IsEquiped( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			default:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iPartID == index )
						liStore.Add( st );
				}
				break;
		}
		liStore.Sort();
		return liStore;
	}
	
	/// <summary>
	/// Same filtering as _GetProductList, reading the Market lists of the active store table.
	/// </summary>
	List<StoreTableEntry> _GetProductListMarket( STORE_CATEGORY category, STORE_SEARCH_TYPE search_type, int index )
	{
		List<StoreTableEntry> liStore = new List<StoreTableEntry>();
		List<StoreTableEntry> sourceList;
		switch( category )
		{
			case STORE_CATEGORY.eHumanWeapon:
				sourceList = ActivateStoreTable.m_vHuamnWeaponMarket;
				break;
			case STORE_CATEGORY.eHumanEquip:
				sourceList = ActivateStoreTable.m_vHuamnArmorMarket;
				break;
			case STORE_CATEGORY.eRobotWeapon:
				sourceList = ActivateStoreTable.m_vRobotWeaponMarket;
				break;
			case STORE_CATEGORY.eRobotEquip:
				sourceList = ActivateStoreTable.m_vRobotArmorMarket;
				break;
			case STORE_CATEGORY.eItem:
				sourceList = ActivateStoreTable.m_vItemMarket;
				break;
			case STORE_CATEGORY.eBank:
				sourceList = ActivateStoreTable.m_vBankMarket;
				break;
			default:
				return liStore;
		}
		switch( search_type )
		{
			case STORE_SEARCH_TYPE.eAll:
				liStore = sourceList;
				break;
			case STORE_SEARCH_TYPE.eUnlocked:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iLvLimit < PC.LV )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eOwned:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eEquipped:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.IsEquiped( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			default:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iPartID == index )
						liStore.Add( st );
				}
				break;
		}
		liStore.Sort();
		return liStore;
	}

	
	/// <summary>
	/// Bag variant of _GetProductList for page type 1. Here eAll and the per-part filter also
	/// require the player to own the item, and eAll always builds a new list.
	/// </summary>
	List<StoreTableEntry> _GetProductListBag( STORE_CATEGORY category, STORE_SEARCH_TYPE search_type, int index )
	{
		List<StoreTableEntry> liStore = new List<StoreTableEntry>();
		List<StoreTableEntry> sourceList;
		switch( category )
		{
			case STORE_CATEGORY.eHumanWeapon:
				sourceList = ActivateStoreTable.m_vHuamnWeapon;
				break;
			case STORE_CATEGORY.eHumanEquip:
				sourceList = ActivateStoreTable.m_vHuamnArmor;
				break;
			case STORE_CATEGORY.eRobotWeapon:
				sourceList = ActivateStoreTable.m_vRobotWeapon;
				break;
			case STORE_CATEGORY.eRobotEquip:
				sourceList = ActivateStoreTable.m_vRobotArmor;
				break;
			case STORE_CATEGORY.eItem:
				sourceList = ActivateStoreTable.m_vItem;
				break;
			case STORE_CATEGORY.eBank:
				sourceList = ActivateStoreTable.m_vBank;
				break;
			default:
				return liStore;
		}
		switch( search_type )
		{
			case STORE_SEARCH_TYPE.eAll:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eUnlocked:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iLvLimit < PC.LV )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eOwned:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eEquipped:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.IsEquiped( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			default:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iPartID == index && PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
		}
		liStore.Sort();
		return liStore;
	}
	
	/// <summary>
	/// Bag filtering as in _GetProductListBag, reading the Market lists of the active store table.
	/// </summary>
	List<StoreTableEntry> _GetProductListMarketBag( STORE_CATEGORY category, STORE_SEARCH_TYPE search_type, int index )
	{
		List<StoreTableEntry> liStore = new List<StoreTableEntry>();
		List<StoreTableEntry> sourceList;
		switch( category )
		{
			case STORE_CATEGORY.eHumanWeapon:
				sourceList = ActivateStoreTable.m_vHuamnWeaponMarket;
				break;
			case STORE_CATEGORY.eHumanEquip:
				sourceList = ActivateStoreTable.m_vHuamnArmorMarket;
				break;
			case STORE_CATEGORY.eRobotWeapon:
				sourceList = ActivateStoreTable.m_vRobotWeaponMarket;
				break;
			case STORE_CATEGORY.eRobotEquip:
				sourceList = ActivateStoreTable.m_vRobotArmorMarket;
				break;
			case STORE_CATEGORY.eItem:
				sourceList = ActivateStoreTable.m_vItemMarket;
				break;
			case STORE_CATEGORY.eBank:
				sourceList = ActivateStoreTable.m_vBankMarket;
				break;
			default:
				return liStore;
		}
		switch( search_type )
		{
			case STORE_SEARCH_TYPE.eAll:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eUnlocked:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iLvLimit < PC.LV )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eOwned:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			case STORE_SEARCH_TYPE.eEquipped:
				foreach( StoreTableEntry st in sourceList )
				{
					if( PC.IsEquiped( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
			default:
				foreach( StoreTableEntry st in sourceList )
				{
					if( st.m_iPartID == index && PC.HaveItem( st.m_iItemID ) )
						liStore.Add( st );
				}
				break;
		}
		liStore.Sort();
		return liStore;
	}

	
	/// <summary>
	/// Returns the row of the first entry the player does not own in the given column, from the
	/// regular list for menuType 1 or the Market list for menuType 2. It returns 0 if every entry
	/// is owned, if the column is out of range, or if store_type is 4 or more. The range check uses
	/// the regular list, which has the same column count as the Market list after ChangedCategory.
	/// </summary>
	int _FindPlayerWantEquip( int col, int store_type, int menuType )
	{
		if( col < 0 || col >= m_vShowcase.Count )
			return 0;
		
		int rValue = 0;
		if( store_type < 4 )
		{
			if (menuType == 1) 
			{
				for( int row = 0; row != m_vShowcase[col].Count; ++row )
				{
					if( !PC.HaveItem( m_vShowcase[col][row].m_iItemID ) )
					{
						rValue = row;
						break;
					}
				}
			}
			else if (menuType == 2)
			{
				for( int row = 0; row != m_vShowcaseMarket[col].Count; ++row )
				{
					if( !PC.HaveItem( m_vShowcaseMarket[col][row].m_iItemID ) )
					{
						rValue = row;
						break;
					}
				}
			}
		}
		return rValue;
	}
	
	/*	Mode為0時，負責重設ToggleBar上按鈕狀態
		Mode為1時，會將最上方的按鈕設成Checked */
	public void ResetTypeToggleBar( int mode )
	{
		// Clears all seven flags. Mode 1 then selects column 0; any other mode leaves no column
		// selected.
		if (mode == 0) {
			for(int i=0; i<7; i++){
				typeToggleBar[i]=false;
			}
		}
		else if (mode == 1) {
			for(int i=0; i<7; i++){
				typeToggleBar[i]=false;
			}	
			typeToggleBar[0]=true;
		}
	}
	
	/// <summary>
	/// Store table override. While it is null, ActivateStoreTable falls back to
	/// CommonData.m_pStoreTable. A table set through InitializeStoreTable is read from the next
	/// ChangedCategory on.
	/// </summary>
	protected StoreTable m_ActivateStoreTable = null;
	protected StoreTable ActivateStoreTable { get { return this.m_ActivateStoreTable == null ? CommonData.m_pStoreTable : this.m_ActivateStoreTable; } }
	
	public void InitializeStoreTable (StoreTable table)
	{
		m_ActivateStoreTable = table;
	}
}
