/*
 * Builds the shop list from the store table's HUD shop rows, with one CShowcaseEntry per visible
 * row. The entries are kept index-aligned with DynamicMenu items, so a clicked row index picks its
 * entry from m_vShowCases. Button 1 equips or uses an item and button 2 buys it; each successful
 * action refreshes the rows and the HUD. _RefreshShop updates counts and states in place, and
 * falls back to a full _LoadShop whenever the list and the menu items stop lining up. Purchases
 * check the level limit, charge the currency that matches the money type, add the items, save and
 * log the spend.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// key2HUD shop menu.
/// </summary>
public class K2HUD_ShopMenu : NGUIAutoScrollGridDMenu
{
	private K2HUD_Shop m_K2HUD_Shop;
	/// <summary>
	/// Entry i describes DynamicMenu item i; _Add keeps the two in step, and ClearUPShop empties
	/// both.
	/// </summary>
	private List<CShowcaseEntry> m_vShowCases = new List<CShowcaseEntry>();

	//---------------
	// EVENTS

	//-------------------
	// init
	// _ParentControll : 要 init 這個 dmenu 的 parent controll
	public void Init(K2HUD_Shop _ParentControl)
	{
		if(K2HUD_Shop.Instance != _ParentControl)
			return;
		
		m_K2HUD_Shop = _ParentControl;
		_LoadShop();
	}
	
	public void OnMenuItemButton1Click(int id, K2HUD_ShopMenuBase sender)
	{
		// Only clicks forwarded by this menu's own DynamicMenu are handled.
		if(sender == null || sender != this.DynamicMenu) return;
		
		MonoBehaviour.print("on " + id + " button1 click"); 
		
		if(!this.IsValid(id))
			return;
		
		CShowcaseEntry entry = m_vShowCases[id];
		if(entry == null)
			return;
		
		PlaySound.PlayUIButtonSound();
		// Part 0 goes to _EquipItem, which still returns unless the item's part is
		// ItemUseType.eHealth; every other part is used directly.
		if(entry.m_iPart == 0)
		{
			this._EquipItem(entry.m_iStoreID, entry.m_iItemID);
		}
		else
		{
			this._UseItem(entry.m_iItemID);
		}
	}
	
	public void OnMenuItemButton2Click(int id, K2HUD_ShopMenuBase sender)
	{
		if(sender == null || sender != this.DynamicMenu) return;
		
		MonoBehaviour.print("on " + id + " button2 click"); 
		
		if(!this.IsValid(id))
			return;
		
		CShowcaseEntry entry = m_vShowCases[id];
		if(entry == null)
			return;
		
		PlaySound.PlayUIButtonSound();
		// Rows with money type 0 are not bought, but the shop's balance labels are refreshed
		// either way.
		if (entry.m_iMoneyType != 0)
		{
			this._BuyItem(entry.m_iStoreID);
		}
		if(m_K2HUD_Shop)
		{
			m_K2HUD_Shop.Refresh();
		}
		
	}
	
	public override bool IsValid (int id)
	{
		bool result = base.IsValid(id);
		if(!result)return false;
		
		if(m_vShowCases == null)
			return false;
		
		// Besides the base check, the id must index an existing entry, so m_vShowCases[id] cannot
		// go out of range.
		return (id >=0 && id < m_vShowCases.Count);
	}
	
	//-------------------------------
	//
	public void RefreshShop()
	{
		this._RefreshShop();
	}
	

	
	//-------------------------
	// clear all menu
	public void ClearUPShop()
	{
		if(DynamicMenu)
		{
			this.DynamicMenu.ClearItems();
		}

		m_vShowCases.Clear();
	}
	
	//-----------------
	//
	public K2HUD_ShopMenuItem AddShopItem()
	{
		if(this.DynamicMenu == null)
			return null;
		
		GameObject go = this.DynamicMenu.AddItem();
		K2HUD_ShopMenuItem lc = go.GetComponent<K2HUD_ShopMenuItem>();
		
		return lc;
	}
	
	//---------------------
	// method
	
	//-----------------------------
	// 讀取 shop 資料
	private void _LoadShop()
	{
		// Without a main player nothing is cleared or rebuilt, and the previous rows stay.
		if(K2HUD_Main.MainPlayer == null) return;
		
		if(m_vShowCases == null)
			m_vShowCases = new List<CShowcaseEntry>();
		
		this.ClearUPShop();
		foreach (StoreTableEntry store_item in CommonData.m_pStoreTable.m_vHUDShop)
		{
			// 物品編號必須存在
			if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID))
			{
				continue;
			}
			
			// 必須為 enable 或已經擁有的才顯示
			if(store_item.m_iEnable == 0 && !K2HUD_Main.MainPlayer.HaveItem(store_item.m_iItemID))
				continue;

			//整理個方便使用的型態
			CShowcaseEntry la = new CShowcaseEntry();
			// 物品屬性
			ItemTableEntry item_table = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
			// If the name id is missing, the name and tip stay at their defaults and the row is
			// still added.
			if(CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(item_table.m_iNameID ))
			{
				ItemNameTableEntry name_entry = CommonData.m_pItemNameTable.m_mapEntry[item_table.m_iNameID];
				la.m_sName = name_entry.m_sName; //名稱			
				la.m_sTip = name_entry.m_sTip;
			}
			
			la.m_sItemNumber = store_item.m_iNums.ToString();
			la.m_sIcon = item_table.m_sIcon;
			la.m_iStoreID = store_item.m_iID;
			la.m_iItemID = store_item.m_iItemID;
			la.m_iType = store_item.m_iType;
			la.m_iPart = item_table.m_iPartID;
			// 物品狀態
			la.m_iState = (int)this._GetItemState(store_item);
			la.m_iMoneyType = store_item.m_iMoneyType;

			//2012-03-22 帝國幣購買上線
			la.m_sItemCount = K2HUD_Main.MainPlayer.GetItemCount(store_item.m_iItemID).ToString();
			// For stage-shop potions of part 0 the count shows owned/max; for example, 2 owned
			// with a max of 4 gives "2/4".
			if (	(la.m_iType == (int)ItemType.eStageShop) &&
				(la.m_iPart == 0) )
			{
				la.m_sItemCount += "/" + K2HUD_Main.MainPlayer.GetMaxPotion();
			}
			
			la.m_sLvLimit = CommonData.m_pUIContentTable.m_mapEntry[1103].m_Text + " " + store_item.m_iLvLimit;
			//貨幣類型數值不同

			if (store_item.m_iType == (int)ItemType.eStageShop)
			{
				// "C" formats as currency for the current culture, while "N0" gives whole numbers
				// with group separators, such as 12500 to "12,500".
				la.m_sCost = store_item.m_fCost.ToString("C"); // float 0.0000
			}
			else
			{
				la.m_sCost = store_item.m_fCost.ToString("N0"); // float 00,000
			}

			//2012-03-22 帝國幣購買上線 
			if (store_item.m_iMoneyType == 11)
			{
				// For this money type the shown price scales with level; for example, a cost of 50
				// at level 3 shows "150".
				la.m_sCost = (store_item.m_fCost*K2HUD_Main.MainPlayer.LV).ToString("N0"); 
			}

			_Add(la);
		}

		//初始化順序
		this.UpdateMenuItem();
	}
	
	//---------------------
	// 加入實際物品
	private void _Add(CShowcaseEntry _showcase)
	{
		if(K2HUD_Main.MainPlayer == null || _showcase == null) return;
		
		K2HUD_ShopMenuItem litem = this.AddShopItem();
		
		// An entry is recorded only when a menu item was created for it, so list index and item
		// index stay equal.
		if(litem == null) return;
		
		litem.ShowCaseReplacement = _showcase;
		
		m_vShowCases.Add(_showcase);
	}
	
	//--------------------
	// refres shop
	private void _RefreshShop()
	{
		// A count mismatch means the rows no longer match the entries, so the whole shop is
		// rebuilt instead.
		if(m_vShowCases == null || this.MenuItemCount != m_vShowCases.Count)
		{
			this._LoadShop();
			return;
		}
		
		
		for(int i = 0, imax = this.MenuItemCount; i < imax; i++)
		{
			CShowcaseEntry sc = m_vShowCases[i];
			if(sc == null)
			{
				this._LoadShop();
				return;
			}
			
			// 取得 item
			GameObject real_item = this.DynamicMenu.Items[i] as GameObject;
			if(real_item == null)
			{
				// 不同了 從頭讀取
				this._LoadShop();
				return;
			}
			
			K2HUD_ShopMenuItem showcase_item = real_item.GetComponent<K2HUD_ShopMenuItem>();
			if(showcase_item == null)
				continue;
			
			// refresh count
			sc.m_sItemCount = K2HUD_Main.MainPlayer.GetItemCount(sc.m_iItemID).ToString();
			// Type 7 is the same check as ItemType.eStageShop in _LoadShop, kept in step
			// with it.
			if (	(sc.m_iType == 7) &&
				(sc.m_iPart == 0) )
			{
				sc.m_sItemCount += "/" + K2HUD_Main.MainPlayer.GetMaxPotion();
			}
			// The state is recomputed from the live store row, found by store id, because
			// ownership and equipment may have changed since loading.
			sc.m_iState = (int)_GetItemState(CommonData.m_pStoreTable.m_mapEntry[sc.m_iStoreID]);
			// refresh
			showcase_item.ShowCaseReplacement = sc;
		}
	}
	
	//-------------------
	// get state
	private STORE_ITEM_STATE _GetItemState(StoreTableEntry store_item)
	{
		STORE_ITEM_STATE state = STORE_ITEM_STATE.eNone;
		if(K2HUD_Main.MainPlayer == null)
			return state;
		
		// The states are checked in order of priority: equipped beats owned, owned beats the
		// table's sale or tag state, and anything else stays eNone.
		if(K2HUD_Main.MainPlayer.IsEquiped(store_item.m_iItemID) ||
		   K2HUD_Main.MainPlayer.IsEquippedItem(store_item.m_iItemID))
		{
			state = STORE_ITEM_STATE.eEquipped;
		}
		else if(K2HUD_Main.MainPlayer.HaveItem(store_item.m_iItemID))
		{
			
			state = STORE_ITEM_STATE.eOwned;
			
		}
		else if(store_item.m_iState == 1)
		{
			state = STORE_ITEM_STATE.eSale;
		}
		else if(store_item.m_iState == 2)
		{
			state = STORE_ITEM_STATE.eLimitedTime;
		}
		else if(store_item.m_iState == 3)
		{
			state = STORE_ITEM_STATE.eNew;
		}
		else if(store_item.m_iState == 4)
		{
			state = STORE_ITEM_STATE.eEvent;
		}
		
		return state;
	}
	
	//---------------
	// replace equip item
	
	private void _EquipItem(int store_id, int item_id)
	{		
		if(CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id) == false)
		{
			return;
		}
		
		if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) == false)
		{
			return;
		}
		
		if(K2HUD_Main.MainPlayer == null)
			return;
		
		ItemTableEntry item_table = CommonData.m_pItemTable.m_mapEntry[item_id];		
		
		// 不可裝備的類型
		if(item_table.m_iPartID != (int)ItemUseType.eHealth)
		{
			return;
		}
		
		// 尚未擁有
		if(!K2HUD_Main.MainPlayer.HaveItem(item_id))
		{
			return;
		}

		K2HUD_Main.MainPlayer.EquipItem(item_table);
		K2HUD_Main.Instance.RefreshHUD();
		
		// 刷新介面
		this._RefreshShop();

	}
	
	//-------------------
	// use item
	// 使用道具
	private void _UseItem(int item_id)
	{
		if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) == false)
		{
			return;
		}
		if(K2HUD_Main.MainPlayer == null)
			return;
		
		ItemTableEntry item_table = CommonData.m_pItemTable.m_mapEntry[item_id];
		
		//2012-01-25 每次使用藥品只回復1次
		if((item_table.m_iPartID == (int)ItemUseType.eHealth && K2HUD_Main.MainPlayer.HP == K2HUD_Main.MainPlayer.MaxHP) ||
		    ((item_table.m_iPartID == (int)ItemUseType.eChangeGauge) && (K2HUD_Main.MainPlayer.ChangeGauge == K2HUD_Main.MainPlayer.ChangeGaugeMax)) ||
		    ((item_table.m_iPartID == (int)ItemUseType.eSkillGauge)  && (K2HUD_Main.MainPlayer.SkillGauge == K2HUD_Main.MainPlayer.SkillGaugeMax)) )
		{
			
			return;
		}
		
		bool UseResult = K2HUD_Main.MainPlayer.UseItem(item_table.m_iID); // 2012-01-03 如果有殺無赦BUFF就不用限制
		
		if(UseResult == false)
		{
			return;
		}

		// 更新畫面
		if(item_table.m_iPartID < 5) // 排除殺無赦道具
		{
			K2HUD_Main.Instance.RefreshHUD();
			this._RefreshShop();
		}

		if (item_table.m_iID == 500030005)//特殊設定
		{
			K2HUD_Main.Instance.CloseShop();
		}

		
	}
	
	//-------------------
	// buy item
	private void _BuyItem(int store_id)
	{
		if(CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id) == false)
		{
			return;
		}
		
		StoreTableEntry store_item = CommonData.m_pStoreTable.m_mapEntry[store_id];

		// check lv limit

		if (K2HUD_Main.MainPlayer.LV < store_item.m_iLvLimit)
		{
			CUISystemMsg.Popup(100002);
			return;
		}



		
		if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID) == false)
		{
			return;
		}
		
		ItemTableEntry item_table = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];

		// Despite its name, is_noenough becomes true only when a payment was taken, and only then
		// is the item granted.
		bool is_noenough = false;
		bool is_popup = true;
		
		// ~使用殺無賺購買
		// ~使用帝國幣購買
		// ~使用金幣購買??
		// ~使用黃金購買 2011-12-12 需求變更改為帝國幣購買
		// ~其他方式購買
		if(store_item.m_iMoneyType == (int)MoneyType.eSilver && K2HUD_Main.MainPlayer.Silver >= store_item.m_fCost)
		{
			K2HUD_Main.MainPlayer.ExpendSilver((int)store_item.m_fCost);
			is_noenough = true;
		}
		else if(store_item.m_iMoneyType == (int)MoneyType.eGold && K2HUD_Main.MainPlayer.Gold >= store_item.m_fCost)
		{
			K2HUD_Main.MainPlayer.ExpendGold((int)store_item.m_fCost);
			is_noenough = true;
		}
		else if(store_item.m_iMoneyType == (int)MoneyType.eDiamond && K2HUD_Main.MainPlayer.Money >= store_item.m_fCost)
		{
			if (store_item.m_iType == 7 && store_item.m_iPartID == (int)ItemUseType.eHealth)
			{
				// When the held potion count is at the cap, no payment is made; instead the player
				// is offered a dialog to raise the cap through CheckMoneyRelive, or an information
				// dialog when GetMaxPotionNextCost returns 0 or less.
				if (K2HUD_Main.MainPlayer.GetItemCount(store_item.m_iItemID) >= K2HUD_Main.MainPlayer.GetMaxPotion())
				{

					//k2HUD ---HP藥水最大持有量--8/18
					if(K2HUD_Main.MainPlayer.GetMaxPotionNextCost() > 0)//如果沒有滿就可以向下擴充
					{
					CUICheckDialog.PopupRelive(CommonData.UIContent(5003).Replace("%COST", K2HUD_Main.MainPlayer.GetMaxPotionNextCost().ToString()),
								                CUICommon.MoneyIcon((int)MoneyType.eDiamond)
													, K2HUD_Main.MainPlayer.Money, CheckMoneyRelive);

					CUICheckDialog.SetButtonPosType(1);
					}
					else
					{
						
						CUICheckDialog.Popup
						(	null,	//sTitle
							CommonData.m_pUIContentTable.m_mapEntry[5004].m_Text, // sContent
							null, //sYesText
							CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, // sNoText
							null	//callback
						);
					}
					is_noenough = false;
					// Clearing is_popup stops the generic popup from also appearing after the cap
					// dialog.
					is_popup = false; // 2012-05-28 最高持有量4顆,不要跳錯誤訊息
				}
				else
				{
					K2HUD_Main.MainPlayer.ExpendMoney((int)store_item.m_fCost);
					is_noenough = true;
				}
			}
			else
			{
				K2HUD_Main.MainPlayer.ExpendMoney((int)store_item.m_fCost);
				is_noenough = true;
			}
		}
		else if(store_item.m_iMoneyType == (int)MoneyType.eRewardPoint && K2HUD_Main.MainPlayer.FriendPoint >= store_item.m_fCost)
		{
			K2HUD_Main.MainPlayer.ExpendFrinedPoint((int)store_item.m_fCost);
			is_noenough = true;
		}
		else if(store_item.m_iMoneyType == (int)MoneyType.eSilver_Level && K2HUD_Main.MainPlayer.Silver >= store_item.m_fCost*K2HUD_Main.MainPlayer.LV)
		{
			if (store_item.m_iType == (int)ItemType.eStageShop && store_item.m_iPartID == (int)ItemUseType.eHealth)
			{
				if (K2HUD_Main.MainPlayer.GetItemCount(store_item.m_iItemID) >= K2HUD_Main.MainPlayer.GetMaxPotion())
				{
					//k2HUD ---HP藥水最大持有量--8/18
					if(K2HUD_Main.MainPlayer.GetMaxPotionNextCost() > 0)//如果沒有滿就可以向下擴充
					{
					CUICheckDialog.PopupRelive(CommonData.UIContent(5003).Replace("%COST", K2HUD_Main.MainPlayer.GetMaxPotionNextCost().ToString()),
								                CUICommon.MoneyIcon((int)MoneyType.eDiamond)
													, K2HUD_Main.MainPlayer.Money, CheckMoneyRelive);
					CUICheckDialog.SetButtonPosType(1);
					}
					else
					{
						CUICheckDialog.Popup
						(	null,	//sTitle
							CommonData.m_pUIContentTable.m_mapEntry[5004].m_Text, // sContent
							null, //sYesText
							CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, // sNoText
							null	//callback
						);
					}
												
				}
				is_noenough = false;
			}
			else
			{
				K2HUD_Main.MainPlayer.ExpendSilver((int)(store_item.m_fCost*K2HUD_Main.MainPlayer.LV));
				is_noenough = true;
			}
		}

		
		if(is_noenough)
		{
			// The row's m_iNums copies are added in one call, then the balance change is saved.
			K2HUD_Main.MainPlayer.m_pItemBag.AddItem(item_table.m_iID, store_item.m_iNums);
			K2HUD_Main.MainPlayer.SaveExpMoneyData();
			
			if (store_item.m_iType >= (int)ItemType.eBank	)
			{
				if (K2HUD_Main.MainPlayerRecord)
				{
					K2HUD_Main.MainPlayerRecord.ExpendLog(store_item);
				}
				else
				{
					// Without a player record, purchases are counted per store id under the key
					// "Expend_" plus that id.
					string sKey = "Expend_" + store_item.m_iID;
					MPlayerPrefab.SetInt(sKey, MPlayerPrefab.GetInt(sKey, 0) + 1);
				}
			}
			
			this._RefreshShop();
		}
		else if(is_popup)
		{
			CUISystemMsg.Popup(100001);
		}
		
		// Parts below 5 redraw the HUD whether or not the purchase went through.
		if(item_table.m_iPartID < 5)
		{
			K2HUD_Main.Instance.RefreshHUD();
		}
		
	}
	
	//--------------
	// item type index data
	private int _GetItemUseTypeIndex(int iItemUseType)
	{
		// This returns the first row whose part matches, or 0 when none does, so a missing tab
		// scrolls to the top.
		for(int i = 0; i < m_vShowCases.Count; i++)
		{
			if(m_vShowCases[i].m_iPart == iItemUseType)
			{
				return i;
			}
		}
		
		return 0;
	}
	
	//---------
	// 確認是否要購買增加持有藥水
	public void CheckMoneyRelive(bool bResult)
	{
		if (bResult)
		{
			// The cap rises only when the next-cap cost was charged; otherwise popup 100001 shows
			// and nothing changes.
			if(K2HUD_Main.MainPlayer.ExpendMoney(K2HUD_Main.MainPlayer.GetMaxPotionNextCost()))
			{
				int iPotionMaxCount = K2HUD_Main.MainPlayer.GetMaxPotion();
				// The current maximum plus one is passed to AddMaxPotion.
				K2HUD_Main.MainPlayer.AddMaxPotion(iPotionMaxCount + 1);								
				
				//頁面更新
				this._RefreshShop();
				m_K2HUD_Shop.Refresh();
				
			}
			else
			{
				CUISystemMsg.Popup(100001);
			}

		}
	}

	
	//----------------------
	//
	private void OnDestroy()
	{
		ClearUPShop();
		
		m_vShowCases = null;
		
		m_K2HUD_Shop = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	//------------------
	// properties
	
	// show shop
	// 2012-06-29 根據製作人要求更改Tap條的順序及位置，語系檔也需要作對應的修正
	public int ItemTypeIndex
	{
		set{
			int use = 0;
			// Tab 0 scrolls to the top, tabs 1 and 2 scroll to the first row of that part, tab 3
			// scrolls to the last row, and any other value falls back to 0.
			switch(value)
			{
			case 0:// 藥品
				use = 0;
				break;
			case 1:// 技能
				use = _GetItemUseTypeIndex(1);
				break;
			case 2:// 功能
				// 功能道具移到技能之後, 最後為髒物
				use = _GetItemUseTypeIndex(2);
				break;
			case 3:// 髒物
				use = this.MenuItemCount - 1;
				break;
			}
			
			// scroll to 
			this.ScrollTo(use);
		}
	}
}
