/*
 * Runs an in-game shop overlay that lists store items, lets the player buy, equip or use them, and
 * pauses the game while it is open. OpenHUDShop must be called first: it stores the player, builds
 * m_vShowcase from the store, item and name tables, and scrolls to a start row. The scroll menu
 * then calls the three callbacks wired in Awake every GUI pass, and each row index it passes is an
 * index into m_vShowcase. Buying and equipping change the player's items, so every entry's state
 * is recomputed afterwards; CloseHUDShop lifts the pause only while the player is alive.
 */
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// 遊戲內商店控制器
/// </summary>
public class HUDShopController : MonoBehaviour 
{
	public GUISkin guiSkin;
	public Texture	TBackground;
	public Texture	TGear;
	public Vector2	m_BackgroundPos = new Vector2(89, 0);
	public Vector2 vGear = new Vector2(0, 0);
	public Texture	TShopEntry;
	public Texture	TShopIconBackground;
	private CUIScrollMenu m_uiShopScrollMenu = null;
	private Rect m_rTempRect = new Rect();

	/// <summary>
	/// One entry per visible shop row, in store-table order; the scroll menu's row count is set
	/// from its size.
	/// </summary>
	private List<CShowcaseEntry> m_vShowcase = new List<CShowcaseEntry>();
	public Texture[] TShopTex;
	private Vector2[] m_rShopTex = new Vector2[2]{ new Vector2( 170, 63), new Vector2( 170, 676) };
	
	private Vector2 m_vShopEntryPos = new Vector2(87, 0);
	private Rect m_rItemName = new Rect(202, 14, 370, 26);
	private Rect m_rIconRect = new Rect(106, 15, 85, 85);
	private Rect m_rIconBackgroundRect = new Rect(98, 8, 102, 98);
	private Rect m_rStateRect = new Rect(202, 87, 120, 42);
	private Rect m_rLvLimit = new Rect(202, 39, 0, 0);
	private Rect m_rCostIcon = new Rect(354, 38, 36, 30);
	private Rect m_rCost = new Rect(421, 40, 0, 0);
	private Rect m_rItemTip = new Rect(202, 63, 235, 60);
	/// <summary>
	/// x and y are recomputed on every draw from the measured width of the item name.
	/// </summary>
	private Rect m_rItemNums = new Rect(91, 61, 58, 58);
	/// <summary>
	/// x and y are recomputed on every draw so the count follows the state label.
	/// </summary>
	private Rect m_rItemCount = new Rect( 202, 82, 64, 64);
	private Rect m_rLButton = new Rect(93, 120, 165, 37);
	private Rect m_rRButton = new Rect(259, 120, 165, 37);

	private GameObject playerRecordObj = null;
	/// <summary>
	/// Found in Start only when a PlayerRecord object exists; purchases fall back to a local
	/// counter otherwise.
	/// </summary>
	private MPlayerRecord m_PlayerRecord = null;

	private ScrollPoints m_pScrollPoints;
	private PauseController pPauseController = null;
	private HUDController pHUDController = null;
	private CMainPlayer m_PC = null;



	// 開始的Menu的Index，若不特別指定則為-1
	private int m_iStartIndex = -1;



	// 獲取PauseController
	private PauseController PauseCtrl
	{ 
		// Cached on first success; while no object named PauseController exists this returns null
		// and the search repeats on the next access.
		get 
		{ 
			// 尋找 PauseController
			if(pPauseController == null)
			{
				GameObject pauseControllerObj = GameObject.Find("PauseController");
				if(pauseControllerObj)
				{
					pPauseController = pauseControllerObj.GetComponent<PauseController>();
				}
			}
			
			return pPauseController; 
		} 
	}


	// 獲取HUDController
	private HUDController HUDCtrl
	{ 
		get 
		{ 
			// 尋找 HUDController
			if(pHUDController == null)
			{
				// Looked up by the object name "Controller" and cached the same way as PauseCtrl.
				GameObject hudControllerObj = GameObject.Find("Controller");
				if(hudControllerObj)
				{
					pHUDController = hudControllerObj.GetComponent<HUDController>();
				}
			}
			
			return pHUDController; 
		} 
	}

	// 取得PlayerController
	private CMainPlayer PC
	{
		get
		{
			// 如果玩家尚未紀錄, 則開始尋找PlayerController
			if(m_PC == null)
			{
				GameObject ctrlObj = GameObject.FindGameObjectWithTag("main_control");
				if(ctrlObj)
				{
					// Used only until OpenHUDShop supplies the player directly, which overwrites
					// this cache.
					m_PC = ctrlObj.GetComponent<MainController>().GetPlayer();
				}
			}

			return m_PC;
		}
	}


	
	/// <summary>
	/// Icon references are dropped before the list is cleared so no showcase entry keeps a texture
	/// alive.
	/// </summary>
	private void OnDestroy()
	{
		// 清理
		for(int i = 0; i != this.m_vShowcase.Count; ++i)
		{
			// 移除紋理, 以便釋放記憶體.
			m_vShowcase[i].m_tIcon = null;
		}
		
		// 清理
		this.m_vShowcase.Clear();

		MRelease.ClearAllObjectPoint(this);
	}



	private void Awake()
	{
		// 自動替換字型與紋理
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/ShopPage/ENG/");

		// The scroll menu drives drawing: Begin clears every visible flag, GUI draws each row and
		// sets its flag, End unloads icons of rows left unflagged.
		m_uiShopScrollMenu = (CUIScrollMenu)GameObject.Find("ShopScrollMenu").GetComponent("CUIScrollMenu");

		// 捲動選單事件
		m_uiShopScrollMenu.m_fnOnGUIBegin = OnShopScrollMenuGUIBegin;
		m_uiShopScrollMenu.m_fnOnGUI = OnShopScrollMenuGUI;
		m_uiShopScrollMenu.m_fnOnGUIEnd = OnShopScrollMenuGUIEnd;

		m_pScrollPoints = GameObject.Find("ScrollPoints").GetComponent<ScrollPoints>();
		// The scroll points sit at a fixed offset of 438, 115 from the background origin and share
		// the row drawing's GUI depth.
		m_pScrollPoints.m_Position.x = this.m_BackgroundPos.x + 438;
		m_pScrollPoints.m_Position.y = this.m_BackgroundPos.y + 115;
		m_pScrollPoints.guiDepth = -2147483637;
	}



	private void Start()
	{
		// 尋找玩家紀錄物件
		playerRecordObj = GameObject.Find("PlayerRecord");
		if(playerRecordObj)
		{
			m_PlayerRecord = playerRecordObj.GetComponent<MPlayerRecord>();
		}
	}


	// 初始化商品列表
	private void _InitShopList()
	{
		// 清理
		this.m_vShowcase.Clear();
		

		// 運用common data中已擷取好的資訊

		foreach(StoreTableEntry store_item in CommonData.m_pStoreTable.m_vHUDShop)
		{
			// 檢查這個商品是否確實存在於道具表.
			if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID)) continue;
			
			// 只有當商品是可見的, 或商品是已經被我們擁有的, 才顯示.
			if(store_item.m_iEnable == 0 && !m_PC.HaveItem(store_item.m_iItemID)) continue;

			// Reached only for items that exist in the item table and are either enabled in the
			// store or already owned; m_PC must already be set by OpenHUDShop.
			CShowcaseEntry showcase = new CShowcaseEntry();

			// 道具資訊
			ItemTableEntry item_entry = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];


			// 檢查是否有此項物品的文字訊息.
			if(CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(item_entry.m_iNameID))
			{
				// Without a name entry, m_sName and m_sTip keep whatever CShowcaseEntry starts
				// them with.
				ItemNameTableEntry name_entry = CommonData.m_pItemNameTable.m_mapEntry[item_entry.m_iNameID];
				showcase.m_sName = name_entry.m_sName;
				showcase.m_sTip = name_entry.m_sTip;
			}
			

			// 商品數量顯示
			showcase.m_sItemNumber = store_item.m_iNums.ToString();


			// 商品圖示名
			showcase.m_sIcon = item_entry.m_sIcon;


			// 商店內物件流水號
			showcase.m_iStoreID = store_item.m_iID;


			// 商品道具映射編號
			showcase.m_iItemID = store_item.m_iItemID;


			// 商品類型
			showcase.m_iType = store_item.m_iType;


			// 商品部位類型
			showcase.m_iPart = item_entry.m_iPartID;


			// 商品貨幣類型
			showcase.m_iMoneyType = store_item.m_iMoneyType;


			// 取得此物件狀態
			showcase.m_iState = (int)_GetItemState(store_item);


			// 商品現有量顯示
			showcase.m_sItemCount = PC.GetItemCount(store_item.m_iItemID).ToString();


			// 等級限制顯示
			showcase.m_sLvLimit = CommonData.m_pUIContentTable.m_mapEntry[1103].m_Text + " " + store_item.m_iLvLimit;


			// 金額內容
			if(store_item.m_iType == 5)
			{
				// Type 5 is formatted as currency in the current culture; under en-US a cost of
				// 2.99 becomes "$2.99".
				showcase.m_sCost = store_item.m_fCost.ToString("C");
			}
			else
			{
				// Other types show a whole number with group separators, so 1500 becomes "1,500"
				// under en-US.
				showcase.m_sCost = store_item.m_fCost.ToString("N0");
			}

			// 加入商品陣列中
			m_vShowcase.Add(showcase);
		}

		// The menu must learn the new row count before Initialize rebuilds it.
		m_uiShopScrollMenu.m_iRowCount = m_vShowcase.Count;
		m_uiShopScrollMenu.Initialize();
	}


	// 取的商品狀態
	private void _GetAllItemState()
	{
		for(int i = 0; i != m_vShowcase.Count; ++i)
		{
			
			// Each entry keeps its position; only its state is refreshed from the store row found
			// by its store ID.
			m_vShowcase[i].m_iState = (int)_GetItemState(CommonData.m_pStoreTable.m_mapEntry[m_vShowcase[i].m_iStoreID]);
		}
	}


	// 取得道具狀態
	private STORE_ITEM_STATE	_GetItemState(StoreTableEntry store_item) 
	{
		// Checks run in priority order: equipped beats owned, which beats the store flags 1 to 4;
		// an owned item with store state 3 becomes eOwned, and any other store state leaves eNone.
		STORE_ITEM_STATE state = STORE_ITEM_STATE.eNone;
		if (PC.IsEquiped(store_item.m_iItemID) || PC.IsEquippedItem(store_item.m_iItemID))
		{
			state = STORE_ITEM_STATE.eEquipped;
		}
		else if (PC.HaveItem(store_item.m_iItemID))
		{
			state = STORE_ITEM_STATE.eOwned;
		}
		else if (store_item.m_iState == 1)
		{
			state = STORE_ITEM_STATE.eSale;
		}
		else if (store_item.m_iState == 2)
		{
			state = STORE_ITEM_STATE.eLimitedTime;
		}
		else if (store_item.m_iState == 3)
		{
			state = STORE_ITEM_STATE.eNew;
		}
		else if (store_item.m_iState == 4)
		{
			state = STORE_ITEM_STATE.eEvent;
		}	
		return state;
	}


	// 初始化歷紀錄
	private void _InitMenuRow(int item_part_id)
	{
		// Part 0 jumps to the top, parts 1 and 2 to the first entry of that part, part 3 to the
		// last row; any other value leaves the menu where it is.
		switch(item_part_id)
		{
		case 0:
			m_uiShopScrollMenu.GotoRow(0,float.MaxValue);
			break;
		case 1:
			m_uiShopScrollMenu.GotoRow(_GetItemUseTypeIndex(1), float.MaxValue);
			break;
		case 2:
			m_uiShopScrollMenu.GotoRow(_GetItemUseTypeIndex(2), float.MaxValue);
			break;
		case 3:
			m_uiShopScrollMenu.GotoRow(m_vShowcase.Count - 1, float.MaxValue);
			break;
		}
	}


	// 取得道具Index
	private int _GetItemUseTypeIndex(int iItemUseType)
	{
		// Linear scan in list order; when no entry matches it returns 0, the same as a match in
		// the first row.
		for(int i = 0; i < m_vShowcase.Count; ++i)
		{
			if(m_vShowcase[i].m_iPart == iItemUseType)
			{
				return i;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Keeps the selected row inside the list each frame and sizes the scroll points: with 14
	/// entries they show a window of 10 out of 14, with 6 entries a window of 6 out of 6.
	/// </summary>
	void Update()
	{
		// 確認是否超過索引, 超過則設置回選單底部
		if(m_uiShopScrollMenu.iRowIdx >= m_vShowcase.Count)
		{
			m_uiShopScrollMenu.GotoRow(m_vShowcase.Count - 1, float.MaxValue);
		}

		// 更新滾動點
		// 至少顯示十個
		if(m_vShowcase.Count <= 10)
		{
			// 假如物品不滿十格, 則不開啟滾動.
			m_pScrollPoints.Reset(m_vShowcase.Count, m_vShowcase.Count, m_uiShopScrollMenu.iRowIdx);
		}
		else
		{
			// 否則進行設定到十格
			m_pScrollPoints.Reset(10 , m_vShowcase.Count, m_uiShopScrollMenu.iRowIdx);
		}
	} 

	//gui_state事件
	public bool OpenHUDShop(int item_part_id, CMainPlayer pc)
	{
		// A null player leaves all shop state untouched and the game unpaused.
		if(pc == null)
		{
			return false;
		}
		
		// 因為會移除PlayerControl, 所以必須另行儲存起來
		m_PC = pc;
		
		// 記得要紀錄一次開始的Menu的Index
		m_iStartIndex = item_part_id;
		
		// 初始化商品列表
		this._InitShopList();

		// 跳至開始的Menu位置
		this._InitMenuRow(m_iStartIndex);

		// 同時暫停遊戲
		PauseCtrl.PauseGame(true);

		return true;
	}
	
	/// <summary>
	/// The showcase list is kept as is; the next OpenHUDShop rebuilds it.
	/// </summary>
	public void CloseHUDShop()
	{
		// 只有當角色沒死亡時，解除暫停，否則保持暫停
		if(PC.HP > 0)
		{
			PauseCtrl.PauseGame(false);
		}
	}


	// 商品列表開始GUI
	private void OnShopScrollMenuGUIBegin()
	{
		// 清理是否看到商品狀態
		for(int i = 0; i != this.m_vShowcase.Count; ++i)
		{
			// Every flag starts false so only rows drawn in this pass count as visible when the
			// End callback runs.
			this.m_vShowcase[i].m_bVisible = false;
		}
	}


	// 商品列表GUI
	private void OnShopScrollMenuGUI(int iColIdx, int iRowIdx)
	{
		// 設定GUI面板
		if(guiSkin)
			GUI.skin = guiSkin;

		// 設定深度
		GUI.depth = -2147483637;
		
		// 是否為選定
		bool isSelect = false;
		// The selected row and the two after it count as selected: with iRowIdx 4, rows 4, 5 and 6
		// are drawn opaque and show buttons, others at half opacity.
		if(iColIdx == m_uiShopScrollMenu.iColIdx &&
		   iRowIdx >= m_uiShopScrollMenu.iRowIdx && 
		   iRowIdx <= (m_uiShopScrollMenu.iRowIdx + 2))
			isSelect = true;
		
		// 視窗透明度
		Color color = Color.white;
		color.a = isSelect ? 1.0f : 0.5f;
		GUI.color = color;
		
		// 添加商品
		this._DrawShopEntry(iColIdx, iRowIdx, isSelect);
		
	}


	// 商品列表結束GUI
	private void OnShopScrollMenuGUIEnd()
	{ 
		// 若看到商品狀態, 則查詢是否有設定 m_tIcon
		for(int i = 0; i != this.m_vShowcase.Count; ++i)
		{
			// 檢查是否被其他控制面板寫入該參數
			if(!this.m_vShowcase[i].m_bVisible &&
			   this.m_vShowcase[i].m_tIcon)
			{
				// 移除圖示, 以便釋放記憶體.
				m_vShowcase[i].m_tIcon = null;
			}
		}
	}
	 

	// 商品列表GUI內容
	private void _DrawShopEntry(int iColIdx, int iRowIdx, bool isSelected)
	{
		// 防止超過索引值
		if(iRowIdx >= this.m_vShowcase.Count)
			return;
		
		// 讀取商品
		CShowcaseEntry showcase = this.m_vShowcase[iRowIdx];
		
		//若已經顯示商品，設定顯示現在正在觀看的商品
		showcase.m_bVisible = true;
		
		// 如果未有商品圖示, 則讀取圖示
		if(!m_uiShopScrollMenu.bDragged && showcase.m_tIcon == null)
		{
			// Icons load only while the menu is not being dragged; a missing resource falls back
			// to the "B0008" texture, and End unloads it again once the row scrolls out of view.
			showcase.m_tIcon = (Texture2D)Resources.Load(showcase.m_sIcon, typeof(Texture2D));
			
			// 若無此路徑下的商品圖示則找尋預設檔案
			if(showcase.m_tIcon == null)
			{
				showcase.m_tIcon = (Texture2D)Resources.Load("B0008", typeof(Texture2D));
			}
		}
		
		// 商品背景預設材質
		this._DrawTexture(TShopEntry, m_vShopEntryPos);
		
		// 商品icon背景材質
		GUI.DrawTexture(m_rIconBackgroundRect, TShopIconBackground);
		
		// 商品layout
		if(showcase.m_tIcon)
		{
			// 使用iconcommon繪圖(隱藏出界部分)
			CUICommon.DrawIcon(m_rIconRect, showcase.m_tIcon);
		}
		
		// 商品名稱
		CUICommon.DrawLabel(m_rItemName, showcase.m_sName, "SmallcaseName");
		
		// 商品擁有數量
		m_rItemNums.x = m_rItemName.x + guiSkin.GetStyle("SmallcaseName")
			.CalcSize(new GUIContent(showcase.m_sName)).x + 2;
		// Placed 2 pixels right of the name text and 6 pixels higher: a name 120 wide puts it at x
		// = 202 + 120 + 2 = 324.
		m_rItemNums.y = m_rItemName.y - 6;
			
		// A quantity of "1" is not shown.
		if(showcase.m_sItemNumber != "1")
		{
			CUICommon.DrawLabel(m_rItemNums, "x" + showcase.m_sItemNumber, "SmallcaseItemCount");
		}
		
		// 商品狀態
		float fStateName = 0.0f;
		// State labels come from UI text 1200 + state - 1, so state 2 reads key 1201; type 5 items
		// in state 1 get no label, and a missing key also draws nothing.
		if(showcase.m_iState > 0)
		{
			if (!(showcase.m_iType == 5 && showcase.m_iState == 1))
			{
				// 不是金錢, 但有限時優惠的話
				if(CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(1200 + showcase.m_iState -1))
				{
					CUICommon.DrawLabel(m_rStateRect, 
				        CommonData.m_pUIContentTable.m_mapEntry[1200 + showcase.m_iState -1].m_Text, 
				        "SmallcaseState");
					
					fStateName = guiSkin.GetStyle("SmallcaseState")
					    .CalcSize(new GUIContent(CommonData.m_pUIContentTable.m_mapEntry[1200 + showcase.m_iState -1].m_Text)).x;
				}
			}
		}
			
		
		// 商品狀態數量
		if(showcase.m_sItemNumber != string.Empty)
		{
			// fStateName stays 0 when no label was drawn, so the count then starts at the state
			// rect's own x.
			m_rItemCount.x = m_rStateRect.x + fStateName;
			m_rItemCount.y = m_rStateRect.y;
			CUICommon.DrawLabel(m_rItemCount, showcase.m_sItemCount, "SmallcaseStateNumber");
		}
			
		// 角色等級限制.
		CUICommon.DrawLabel(m_rLvLimit, showcase.m_sLvLimit, "SmallcaseLvLimit");
		
		// 使用幣值
		if(showcase.m_iMoneyType != 0) 
		{
			CUICommon.DrawLabel(m_rCost, showcase.m_sCost, "SmallcaseCost");
			// The cost text is right-aligned at m_rCost.x + width, so the icon sits just left of
			// it: with width 0 and text 50 wide, x = 421 - 50 - 36 = 335.
			m_rCostIcon.x = m_rCost.x + m_rCost.width
					- guiSkin.GetStyle("SmallcaseCost").CalcSize(new GUIContent(showcase.m_sCost)).x - m_rCostIcon.width;
			
			CUICommon.DrawMoneyIcon(m_rCostIcon, showcase.m_iMoneyType); // 顯示金錢圖示
		}
		
		// 商品提示文字
		CUICommon.DrawLabel(m_rItemTip, showcase.m_sTip, "SmallcaseTip");
		
		// 按鈕
		if(isSelected)
		{
			// 使用鈕
			if(m_PC.HaveItem(showcase.m_iItemID))
			{
				// Part 0 items are equipped; items of any other part are consumed with Use.
				if(showcase.m_iPart == 0)
				{
					//非消耗性商品.
					if(GUI.Button(m_rLButton, CommonData.UIContent(1102), "EquipBtn"))
					{
						PlaySound.PlayUIButtonSound();
						_EquipItem(showcase.m_iStoreID, showcase.m_iItemID);
					}
				}
				else
				{
					//消耗性道具.
					if(GUI.Button(m_rLButton, CommonData.UIContent(1216), "UseBtn"))
					{
						PlaySound.PlayUIButtonSound();
						_UseItem(showcase.m_iItemID);
						// The shown count is refreshed right away since the list is not rebuilt
						// after use.
						showcase.m_sItemCount = PC.GetItemCount(showcase.m_iItemID).ToString();
					}
				}
				
			}
			
			// 購買鈕
			if(showcase.m_iMoneyType != 0)
			{
				// Buying is offered for every entry with a money type, owned or not.
				if(GUI.Button(m_rRButton, CommonData.UIContent(1101), "BuyBtn"))
				{
					PlaySound.PlayUIButtonSound();
					_BuyItem(showcase.m_iStoreID);
					
					showcase.m_sItemCount = PC.GetItemCount(showcase.m_iItemID).ToString();
					// 藥水(全回復藥水)
					// 讓之後假設又購買TA的時候，會變成 已有數量/已購買數量
					// 但是桌面上的會立即更新
					if(showcase.m_iState == 21) // =21是道具藥水(全回復藥水)
					{
						// State 21 shows the count against the player's maximum, for example
						// "3/5".
						showcase.m_sItemCount = showcase.m_sItemCount + "/" + PC.GetMaxPotion();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 用來簡化繪圖
	/// </summary>
	/// <param name="tex"></param>
	/// <param name="pos"></param>
	private void _DrawTexture(Texture tex, Vector2 pos)
	{
		// Draws at the texture's own pixel size, reusing one Rect to avoid allocating per call.
		if(tex)
		{
			this.m_rTempRect.x = pos.x;
			this.m_rTempRect.y = pos.y;
			this.m_rTempRect.width = tex.width;
			this.m_rTempRect.height = tex.height;
			GUI.DrawTexture(m_rTempRect, tex);
		}
	}

	/// <summary>
	/// 使用道具
	/// </summary>
	private void _UseItem(int item_id)
	{
		// Clicks during a drag are ignored, as in _BuyItem and _EquipItem.
		if(m_uiShopScrollMenu.bDragged)
			return;
		
		//第一次碰檢查檔案
		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
			//找不到商品
			return;
		
		ItemTableEntry item_entry = CommonData.m_pItemTable.m_mapEntry[item_id];
		
		//假如是要補血補魔等消耗性商品
		if((item_entry.m_iPartID == 0 && m_PC.HP == m_PC.MaxHP) || 
			(item_entry.m_iPartID == 2 && m_PC.ChangeGauge == m_PC.ChangeGaugeMax) ||
			(item_entry.m_iPartID == 1 && m_PC.SkillGauge == m_PC.SkillGaugeMax))
		{
			//若已滿,拒絕使用
			return;
		}

		// 使用道具，並根據結果消耗道具或不消耗
		bool bUsed = PC.UseItem(item_entry.m_iID);
		if(bUsed)
		{
			//復活藥水.
			if(item_entry.m_iID == 500030005)
			{
				// Only this item ID sends CloseHUDShop up the hierarchy after a successful use,
				// and only when UseItem reports success.
				SendMessageUpwards("CloseHUDShop",SendMessageOptions.DontRequireReceiver);
			}
		}
		
		return;
	}
	
	/// <summary>
	/// 購買道具
	/// </summary>
	/// <param name="store_id"></param>
	private void _BuyItem(int store_id)
	{
		// Checks run in order: drag, store row, level limit (popup 100002), item row, then funds.
		if(m_uiShopScrollMenu.bDragged)
			return;
		
		//第一次碰檢查檔案
		if(!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
			//找不到商品
			return;
		
		StoreTableEntry store_entry = CommonData.m_pStoreTable.m_mapEntry[store_id];
		
		if(m_PC.LV < store_entry.m_iLvLimit)
		{
			// 額外寫入，等級不足無法購買
			CUISystemMsg.Popup(100002);
			return;
		}

		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_entry.m_iItemID))
			//找不到商品.
			return;

		//判斷是哪個道具項目
		ItemTableEntry item_entry = CommonData.m_pItemTable.m_mapEntry[store_entry.m_iItemID];

		//最後成交否
		bool bDeal = false;
		//要付費的話.
		if(store_entry.m_iMoneyType == 1 && m_PC.Silver >= store_entry.m_fCost)
		{
			//支付
			m_PC.ExpendSilver((int)store_entry.m_fCost);
			// The check compares the float cost, but the charge truncates it to int, so a cost of
			// 99.9 charges 99.
			bDeal = true;
		}
		else if(store_entry.m_iMoneyType == 2 && m_PC.Gold >= store_entry.m_fCost)
		{
			//支付
			m_PC.ExpendGold((int)(store_entry.m_fCost));
			bDeal = true;
		}
		else if(store_entry.m_iMoneyType == 3 && m_PC.Money >= store_entry.m_fCost)
		{
			//支付
			m_PC.ExpendMoney((int)(store_entry.m_fCost));
			bDeal = true;
		}
		else if(store_entry.m_iMoneyType == 4 && m_PC.FriendPoint >= store_entry.m_fCost)
		{
			//支付
			m_PC.ExpendFrinedPoint((int)(store_entry.m_fCost));
			bDeal = true;
		}
		
		
		// A deal only happens for money types 1 to 4 with enough of that currency; any other case
		// shows popup 100001.
		if(bDeal)
		{
			//已交易 則增加道具到道具背包.
			m_PC.m_pItemBag.AddItem(item_entry.m_iID, store_entry.m_iNums);
			
			//儲存當前角色檔案
			m_PC.SaveData();
			
			//紀錄防止作弊 只有消耗型道具需要紀錄
			if (store_entry.m_iType >= 6)
			{
				// Consumable purchases are logged through the player record when it was found in
				// Start; otherwise a per-store-item counter keyed "Expend_" plus the store ID is
				// read with default 0 and incremented.
				if(playerRecordObj)
				{
					m_PlayerRecord.ExpendLog(store_entry);
				}
				else
				{
					string sPlayerRecord = "Expend_" + store_entry.m_iID;
					MPlayerPrefab.SetInt(sPlayerRecord, MPlayerPrefab.GetInt(sPlayerRecord, 0) + 1);
				}
			}	
			//改全部商品狀態
			_GetAllItemState();
		}
		else
		{
			//交易失敗 錢不夠
			CUISystemMsg.Popup(100001);
		}
	}

	/// <summary>
	/// 裝備道具
	/// </summary>
	/// <param name="store_id"></param>
	private void _EquipItem(int store_id, int item_id)
	{
		// Equipping needs the store row and item row to exist, the item to be part 0 and already
		// owned; any failed check returns without a message.
		if(m_uiShopScrollMenu.bDragged)
			return;
		
		//第一次碰檢查檔案
		if(!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
			//找不到商品
			return;
		
		//第一次碰檢查檔案
		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
			//找不到道具表
			return;
		
		//判斷是哪個道具項目
		ItemTableEntry item_entry = CommonData.m_pItemTable.m_mapEntry[item_id];
		
		//消耗性裝備不處理
		if(item_entry.m_iPartID != 0)
			return;
		
		//關於裝備的部分
		if(!m_PC.HaveItem(item_id))
			return;
		
		//裝備
		m_PC.EquipItem(item_entry);
		
		//改全部狀態 
		this._GetAllItemState();
		
		return;
	}
}
