// The start's store, friend, option and achievement pages (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The store (1024x768): the Shop, Bag and Colour buttons and the six category toggles are placed by
	// StorePage itself. Under the toggles, the strip of sub-tabs (the chosen one centred, its neighbours
	// beside it); under that, the two lists of goods side by side, one entry a row: the shop's on the
	// left, the diamond market's on the right. An entry's board opens over the other list (StoreShowcase's
	// m_rShowcasePos and m_rShowcasePosMarket). On the Colour page the Revert and buy-colour buttons sit
	// under the grid of colour tickets, the Confirm button under the part toggles.
	static void ShopScene()
	{
		// Each list's scroll dots, left of the shop's and right of the market's, with their up and down arrows
		// (a row a tap).
		foreach (string name in new string[] { "ScrollPoint", "ScrollPointMarket" })
		{
			ScrollPoints points = Obj(name, typeof(ScrollPoints)).GetComponent<ScrollPoints>();
			points.m_Position = new Vector2(name == "ScrollPoint" ? 10 : 648, 270);
			points.m_iLength = 380;
			points.m_bShowButton = true;
			points.m_rUpRect = new Rect(0, 0, 24, 24);
			points.m_rDownRect = new Rect(0, 0, 24, 24);
		}
		ScrollMenu("TypeScrollMenu", new Rect(60, 190, 360, 40), 90, 40).m_bAlignCenterX = true;
		ScrollMenu("ShopScrollMenu", new Rect(28, 240, 305, 440), 305, 110);
		ScrollMenu("ShopScrollMenuMarket", new Rect(338, 240, 305, 440), 305, 110);
		Obj("ShowcaseBoard", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBoardMarket", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBuyItem", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBuyItemMarket", typeof(StoreShowcaseBoard));
		AchievementToast();
		StoreShowcase showcase = Inspector(PageWithViewers(typeof(StorePage)).AddComponent<StoreShowcase>());

		// The sub-tabs of each category, as the ui_content ids of their names: "All" before the parts of
		// the gear categories (three for weapons and human armour, five for robot armour); the items and
		// the bank have a tab per part id of their store rows.
		showcase.m_iTypeAll = new int[] { 1300 };
		showcase.m_iTypeHumanWeapons = new int[] { 1301, 1302, 1303 };
		showcase.m_iTypeHumanEquips = new int[] { 1304, 1305, 1306 };
		showcase.m_iTypeRobotWeapons = new int[] { 1307, 1308, 1309 };
		showcase.m_iTypeRobotEquips = new int[] { 1310, 1311, 1312, 1313, 1314 };
		showcase.m_iTypeItems = new int[] { 1315, 1316, 1317, 1318, 1319 };
		showcase.m_iTypeBanks = new int[] { 1320, 1321, 1322, 1323 };
		showcase.m_rShopEntryBtnRect = new Rect(0, 0, 305, 110);
		// A market item's Buy asks first, in a box under its board: a touch on the board outside its Buy
		// and Equip buttons closes the board (StoreShowcase._CheckClosePopShowcase).
		showcase.m_rShowcaseBuyItemPosMarket = new Rect(28, 640, 305, 100);
		showcase.m_rBuyItemConfirmBtnMarket = new Rect(40, 10, 90, 40);
		showcase.m_rBuyItemCancelBtnMarket = new Rect(175, 10, 90, 40);
		// An item board's attribute lines (each against the equipped item's), right of its icon, over its tip.
		showcase.m_rShowcaseParams = new Rect[8];
		for (int i = 0; i < showcase.m_rShowcaseParams.Length; i++)
			showcase.m_rShowcaseParams[i] = new Rect(200, 85 + 16 * i, 0, 0);
		showcase.m_rShowcaseParamsMarket = (Rect[])showcase.m_rShowcaseParams.Clone();
		// The strip's left, right, up and down arrows are sized by their pictures.
		showcase.m_Arrow = new Texture[] { new Texture2D(28, 36), new Texture2D(28, 36), new Texture2D(36, 28), new Texture2D(36, 28) };

		StorePage page = showcase.GetComponent<StorePage>();
		page.m_rRevertEquipBtn = new Rect(700, 640, 180, 40);
		page.m_rRevertColorBtn = new Rect(225, 580, 180, 40);
		// The Confirm button under the five part toggles (the last one ends at y 598); a locked colour marks
		// its part's toggle in the corner, and the bill of all locked colours shows a cost a money type.
		page.m_rConfirmColorChangeBtn = new Rect(15, 620, 180, 40);
		page.ColorChangeUnableRect = new Rect[] { new Rect(60, 0, 24, 24), new Rect(60, 0, 24, 24), new Rect(60, 0, 24, 24), new Rect(60, 0, 24, 24), new Rect(60, 0, 24, 24) };
		page.CostIconRect = new Rect[] { new Rect(565, 630, 24, 24), new Rect(565, 660, 24, 24), new Rect(565, 690, 24, 24), new Rect(565, 720, 24, 24) };
		page.BuyLockedColorBtn = new Rect(425, 580, 120, 40);
		page.ConfirmBuySingleColorConfirmBtn = new Rect(225, 630, 120, 40);
		page.ConfirmBuySingleColorCancelBtn = new Rect(365, 630, 120, 40);
	}

	// The friend page: its four tabs (friends, invited, inviters, search) over the list of contacts, an
	// entry a row with its action button (m_rFriendBtnRect) inside; the search box's text field between
	// its mode buttons and its search and cancel buttons. The help page shows its helpers in the same list.
	static void FriendScene(Type page)
	{
		Obj("ScrollPoint", typeof(ScrollPoints));
		ScrollMenu("FriendScrollMenu", new Rect(29, 270, 440, 390), 440, 110);
		ScrollMenu("TypeScrollMenu", new Rect(29, 80, 440, 80), 110, 80).m_iColCount = 4;
		GameObject main = PageWithViewers(page);
		// The entry button is as big as the entry's picture.
		FriendPage friends = main.GetComponent<FriendPage>();
		if (friends != null)
		{
			friends.m_tFriendEntry = new Texture2D(420, 100);
			friends.m_rModelChangeBtnRect = new Rect(700, 620, 160, 50);
			friends.m_rTextFieldRect = new Rect(150, 350, 600, 60);
			friends.m_rFriendSearchCancelBtn = new Rect(550, 500, 200, 100);
			return;
		}
		HelpPage help = main.GetComponent<HelpPage>();
		help.m_tFriendEntry = new Texture2D(420, 100);
		help.m_rModelChangeBtnRect = new Rect(700, 620, 160, 50);
	}

	// OptionUI scales the "Background" and "Gear" GUITextures and tells its scroll menus apart by name.
	static void OptionScene()
	{
		Obj("Background", typeof(GUITexture));
		Obj("Gear", typeof(GUITexture));
		GameObject go = Obj("TheMain");
		ScrollMenu(go, "Options");
		ScrollMenu(go, "About");
		Inspector(go.AddComponent<OptionUI>());
	}

	// The achievement list on the left, under the tool bar (AchievementView sets the list's frame from
	// m_rLeftRect), the detail panel on the right.
	static void AchievementScene()
	{
		Obj("Background", typeof(GUITexture));
		Obj("Gear", typeof(GUITexture));
		Obj("LeftScrollMenu", typeof(CUIScrollMenu)).GetComponent<CUIScrollMenu>().m_bAlignCenterY = false;
		AchievementToast();
		// AchievementView uses the scroll points, tool bar and info panel on its own object.
		GameObject go = Page(typeof(ScrollPoints), typeof(KUIToolBar), typeof(UIAchevementInfo), typeof(AchievementView));
		go.GetComponent<AchievementView>().m_rLeftRect = new Rect(10, 200, 438, 480);
	}

	// The toast that shows a new achievement or quest: the KUI parts it finds by name.
	static void AchievementToast()
	{
		GameObject toast = Obj("AchievementPushToast", typeof(AchievementPushToast));
		foreach (string sBack in new string[] { "AchiBackend", "Backend" })
		{
			GameObject back = Obj(sBack, toast, typeof(KUIBase));
			Obj("Icon", back, typeof(KUITexture));
			Obj("Name", back, typeof(KUILabel));
			Obj("Comment", back, typeof(KUILabel));
		}
	}

	// A scroll menu of the scene on its own object: its frame and cells, the first cell at the frame's
	// top left.
	static CUIScrollMenu ScrollMenu(string name, Rect frame, float fCellWidth, float fCellHeight)
	{
		CUIScrollMenu menu = Obj(name, typeof(CUIScrollMenu)).GetComponent<CUIScrollMenu>();
		menu.m_rFrameRect = frame;
		menu.m_fGridWidth = fCellWidth;
		menu.m_fGridHeight = fCellHeight;
		menu.m_bAlignCenterX = false;
		menu.m_bAlignCenterY = false;
		return menu;
	}

	// The base models the store and friend pages show the player on (art that isn't here), once the tables
	// are loaded: the attributes and the animation CPlayer changes the weapon on, with its sound player.
	static void ShopModelPrefabs()
	{
		AudioSource sound = ((GameObject)Resources.Load("blank_sound")).GetComponent<AudioSource>();
		foreach (string sBase in new string[] { "human_base_shop", "robot_base_shop" })
		{
			GameObject model = EngineHost.Prefab("PC/Base/" + sBase);
			model.AddComponent<Animation>();
			Part(model, "APControl");
			model.AddComponent<CCharacterAttr>();
			// The display models' fight animation is switched off: the page's displayer poses them.
			SuperCharAnimation animation = model.AddComponent<SuperCharAnimation>();
			animation.audioSource = sound;
			animation.enabled = false;
		}
	}
}
