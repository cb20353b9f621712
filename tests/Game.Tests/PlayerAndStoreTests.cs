using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerAndStoreTests
{
	// The shop as the game opens it, through the example's scene: the billing object that the logo scene
	// keeps first, then the shop page, which builds the player's models from the shop's base models.
	static StorePage OpenShop()
	{
		TestHost.StartWithEmptySave();
		KeepBilling();
		Application.LoadLevel("ShopPage");
		TestHost.RunUntil(() => false, 5);
		Social.ClosePrompt();
		return GameObject.Find("TheMain").GetComponent<StorePage>();
	}

	// The logo scene makes the "AppStore" object that the billing plug-in answers to, and keeps it once
	// it has started.
	static void KeepBilling()
	{
		if (GameObject.Find("AppStore") != null)
			return;
		Application.LoadLevel("LogoPage");
		EngineHost.RunFrames(2);
	}

	// Experience rolls over into levels (HP refilled), and the level with its maximum HP, the
	// experience, money and bag come back from the save, with the friend bonus of the friends kept.
	[Fact]
	public void PlayerLevelsUpAndComesBackFromTheSave()
	{
		TestHost.StartWithEmptySave();
		CMainPlayer pc = TestHost.LoadPlayer();
		Assert.Equal(1, pc.LV);
		Assert.Equal(500000001, pc.GetEquipHealthItem());
		int iPotions = pc.GetItemCount(500000001);

		Assert.True(pc.AddExp(150));            // level 1 needs 100
		pc.AddGameMoney(300);
		pc.SaveData();
		Assert.Equal(2, pc.LV);
		Assert.Equal(50, pc.lExp);
		Assert.Equal(pc.MaxHP, pc.HP);
		Assert.False(pc.HaveFriendBonus);

		MPlayerPrefab.SetInt("Friend_Count", 7);        // as the friend page keeps it
		CMainPlayer loaded = TestHost.LoadPlayer();
		Assert.True(loaded.HaveFriendBonus);
		Assert.Equal(2, loaded.LV);
		Assert.Equal(550, loaded.MaxHP);
		Assert.Equal(50, loaded.lExp);
		Assert.Equal(300, loaded.Silver);
		Assert.Equal(iPotions, loaded.GetItemCount(500000001));
	}

	// A short currency names itself and nothing is spent; what can't be used or opened stays
	// in the bag; the potion cap's next cost comes from misc row 10301, and the last maximum is the cap.
	[Fact]
	public void PlayerRefusesWhatItCannotPayOrUse()
	{
		TestHost.StartWithEmptySave();
		CMainPlayer pc = TestHost.LoadPlayer();
		pc.AddGameMoney(10);
		Assert.Equal(1, pc.ExpendAll(11, 0, 0, 0));
		Assert.Equal(2, pc.ExpendAll(10, 1, 0, 0));
		Assert.Equal(10, pc.Silver);

		Assert.False(pc.UseItem(123));
		Assert.False(pc.UseItem(100000001));        // a weapon is no consumable
		Assert.Null(pc.OpenPresent(500000001));     // a potion is no present
		Assert.Equal(1, pc.GetItemCount(100000001));

		Assert.Equal(1, pc.GetMaxPotionNextCost());   // the first maximum, 5
		pc.AddMaxPotion(13);
		Assert.Equal(9, pc.GetMaxPotionNextCost());
		pc.AddMaxPotion(14);
		Assert.Equal(-1, pc.GetMaxPotionNextCost());
	}

	// A set is its human parts 0 to 2 or robot parts 8 to 12; a piece of another part number is no
	// slot of the set.
	[Fact]
	public void ItemSetCountsOnlyItsOwnSlots()
	{
		CItemBag bag = new CItemBag();
		foreach (int part in new int[] { 0, 1, 3, 8, 9, 10, 11, 13 })
			bag.m_mapItems.Add(part, new ItemSets(part * 10 + 1, part < 8 ? 2 : 4, part, 1, 1));
		Assert.False(bag.HaveHumanSet(1));
		Assert.False(bag.HaveHumanTitleSet(1, 1));
		Assert.False(bag.HaveRobotSet(1));
		Assert.False(bag.HaveRobotTitleSet(1, 1));
		bag.m_mapItems.Add(2, new ItemSets(21, 2, 2, 1, 1));
		bag.m_mapItems.Add(12, new ItemSets(121, 4, 12, 1, 1));
		Assert.True(bag.HaveHumanSet(1));
		Assert.True(bag.HaveHumanTitleSet(1, 1));
		Assert.True(bag.HaveRobotSet(1));
		Assert.True(bag.HaveRobotTitleSet(1, 1));
	}

	// The shop sells for silver, diamonds, gold, friend points and silver by level, puts the
	// goods in the bag and equips them, and a present box opens into its items.
	[Fact]
	public void ShopSellsForEachMoneyAndOpensThePresent()
	{
		StorePage page = OpenShop();
		StoreShowcase showcase = page.GetComponent<StoreShowcase>();
		CMainPlayer pc = page.m_PC;
		pc.AddGameMoney(1310);
		pc.AddDiamond(5);
		pc.BuyMoneyAndCheckAchievement(600020001, 20);   // gold
		pc.AddFriendPoint(50);
		int iBoxes = pc.GetItemCount(500040001);
		int iRevives = pc.GetItemCount(500030005);
		int iPotions = pc.GetItemCount(500000001);
		int iChange = pc.GetItemCount(500020001);
		int iSkill = pc.GetItemCount(500010001);

		showcase.BuyItem(7, "Present Box", false);     // 1000 silver
		showcase.BuyItem(2, "Leather Shirt", false);   // 300 silver
		showcase.BuyItem(6, "Revive Stone", false);    // 5 diamonds
		showcase.BuyItem(12, "Change Potion", false);  // 20 gold
		showcase.BuyItem(13, "Skill Potion", false);   // 50 friend points
		showcase.BuyItem(5, "Health Potion", false);   // 10 silver a level
		Assert.Equal(0, pc.Silver);
		Assert.Equal(0, pc.Money);
		Assert.Equal(0, pc.Gold);
		Assert.Equal(0, pc.FriendPoint);
		Assert.Equal(iBoxes + 1, pc.GetItemCount(500040001));
		Assert.Equal(iRevives + 1, pc.GetItemCount(500030005));
		Assert.Equal(iChange + 1, pc.GetItemCount(500020001));
		Assert.Equal(iSkill + 1, pc.GetItemCount(500010001));
		Assert.Equal(iPotions + 1, pc.GetItemCount(500000001));
		Assert.Equal(200010002, pc.GetEquipArmor(1));
		Assert.Equal(500030005, pc.m_iEquipItem[3]);

		showcase.OpenPresent(500040001);               // present row 1
		Assert.Equal(iBoxes, pc.GetItemCount(500040001));
		Assert.Equal(iPotions + 3, pc.GetItemCount(500000001));
		Assert.True(pc.HaveItem(100000002));
		Assert.Equal(iPotions + 3, TestHost.LoadPlayer().GetItemCount(500000001));   // saved
		Social.ClosePrompt();                          // the list of what the box held
	}

	// On the page, a category lists its rows (the items: a column a part, the health potion
	// first), and the Buy button of the entry's board buys it.
	[Fact]
	public void ShopBuysFromTheListOfACategory()
	{
		StorePage page = OpenShop();
		page.m_PC.AddGameMoney(10);
		int iPotions = page.m_PC.GetItemCount(500000001);

		TestHost.Click(487, 140);     // the items' toggle
		TestHost.Click(178, 295);     // the shop list's first entry
		TestHost.Click(498, 610);     // Buy, on the board over the market list
		Assert.Equal(0, page.m_PC.Silver);
		Assert.Equal(iPotions + 1, page.m_PC.GetItemCount(500000001));
	}

	// On the Colour page a ticket recolours the robot's head (the part chosen first) and Confirm
	// saves it; another ticket is only tried on until Revert puts the saved colour back.
	[Fact]
	public void ShopRecoloursAPartAndRevertUndoesIt()
	{
		OpenShop();
		TestHost.Click(532, 54);      // Colour
		TestHost.Click(338, 155);     // white
		TestHost.Click(105, 640);     // Confirm
		Assert.Equal(255, MPlayerPrefab.GetInt("EquipColorG400010001", -1));
		TestHost.Click(259, 230);     // red
		TestHost.Click(315, 600);     // Revert
		TestHost.Click(105, 640);
		Assert.Equal(255, MPlayerPrefab.GetInt("EquipColorG400010001", -1));
	}

	// Too little money or too low a level refuses and changes nothing; short silver offers
	// the real-money bank item instead; a full potion stack offers to raise the cap.
	[Fact]
	public void ShopRefusesWhenMoneyOrLevelFallShort()
	{
		StorePage page = OpenShop();
		StoreShowcase showcase = page.GetComponent<StoreShowcase>();
		CMainPlayer pc = page.m_PC;
		pc.AddGameMoney(999);
		int iBoxes = pc.GetItemCount(500040001);

		float fPopupTime = Time.realtimeSinceStartup;
		showcase.BuyItem(7, "Present Box", false);     // 1000 silver
		Assert.Equal(999, pc.Silver);
		Assert.Equal(iBoxes, pc.GetItemCount(500040001));
		AnswerCheckDialog("m_vCancelTextPos", fPopupTime);

		pc.AddFriendPoint(100);
		showcase.BuyItem(4, "Mech Body", false);       // level 2 and up
		Assert.Equal(100, pc.FriendPoint);

		pc.AddMaxPotion(pc.GetItemCount(500000001));
		fPopupTime = Time.realtimeSinceStartup;
		showcase.BuyItem(5, "Health Potion", false);
		Assert.Equal(999, pc.Silver);
		AnswerCheckDialog("m_vCancelTextPos", fPopupTime);
		Assert.Equal(999, pc.Silver);
	}

	// Clicks a button of the check dialog that popped, and waits until it has closed.
	static void AnswerCheckDialog(string sButton, float fPopupTime)
	{
		Input.QueueClick(DialogButton(sButton, fPopupTime));
		Assert.True(TestHost.RunUntil(() => !CUICheckDialog.IsPoping(), 600));
	}

	// Where a part of the check dialog that popped is on the screen, once it takes clicks (2 s after).
	static Vector2 DialogButton(string sButton, float fPopupTime)
	{
		Assert.True(CUICheckDialog.IsPoping());
		TestHost.WaitUntilCheckDialogTakesClicks(fPopupTime);
		return TestHost.CheckDialogPart(sButton);
	}

	static string DialogText()
	{
		return TestHost.Field<string>(typeof(CUICheckDialog), "m_sContent");
	}

	// The suggestion page, as the main page loads it before a fight with a weapon to offer, and a click on
	// its pop-up's "buy" button.
	static void SuggestAndBuy(int iItemID)
	{
		KeepBilling();
		MPlayerPrefab.SetInt("SuggestItem", iItemID);
		MPlayerPrefab.SetString("NextLoadingPage", "Fighting_1_01");
		Application.LoadLevel("SuggestPage");
		TestHost.RunUntil(() => false, 5);
		Vector3 v = CUICommon.GUIMatrix.MultiplyPoint3x4(new Vector3(518 + 58 + 90, 168 + 362 + 20, 0));
		Input.QueueClick(new Vector2(v.x, v.y));
		TestHost.RunUntil(() => false, 3);
	}

	// The offered weapon is bought with the player's saved silver from the pop-up's own
	// button, equipped and saved, and the game goes on to the fight it was heading for.
	[Fact]
	public void SuggestionSellsTheOfferedWeapon()
	{
		TestHost.StartWithEmptySave();
		CMainPlayer pc = TestHost.LoadPlayer();
		pc.AddGameMoney(500);
		pc.SaveData();
		SuggestAndBuy(100000002);                       // store row 1: 500 silver

		CMainPlayer loaded = TestHost.LoadPlayer();
		Assert.Equal(0, loaded.Silver);
		Assert.True(loaded.HaveItem(100000002));
		Assert.Equal(100000002, loaded.m_iCurrentHumanWeapon);
		Assert.Equal("Fighting_1_01", MPlayerPrefab.GetString("NextLoadingPage"));
	}

	// Short of silver, the pop-up offers silver for real money; that goes to billing and stays
	// unpaid; only the billing answer (played here) grants it.
	[Fact]
	public void SuggestionRealMoneyStaysUnpaidUntilBillingAnswers()
	{
		TestHost.StartWithEmptySave();
		TestHost.LoadPlayer().SaveData();
		float fPopupTime = Time.realtimeSinceStartup;
		SuggestAndBuy(100000002);
		AnswerCheckDialog("m_vOKTextPos", fPopupTime);   // "buy silver"
		TestHost.RunUntil(() => false, 30);
		Assert.Equal(0, TestHost.LoadPlayer().Silver);

		GameObject.Find("AppStore").GetComponent<IAppStore>().PurchaseSuccessful("m2i8");   // store row 8
		Assert.Equal(1000, TestHost.LoadPlayer().Silver);
		Assert.False(TestHost.LoadPlayer().HaveItem(100000002));
	}

	// Short of silver, the store offers the bank's silver for real money; OK sends it to billing, which
	// answers that nothing was bought: the offer stays closed, the back button works again and nothing is
	// granted. Only a paid answer (played here, as the billing plug-in sends it to "AppStore") grants it.
	[Fact]
	public void ShopRealMoneyIsGrantedOnlyWhenBillingAnswersPaid()
	{
		StorePage page = OpenShop();
		MPlayerHUD hud = GameObject.Find("PlayerHUD").GetComponent<MPlayerHUD>();
		float fPopupTime = Time.realtimeSinceStartup;
		page.GetComponent<StoreShowcase>().BuyItem(1, "Steel Katana", false);    // 500 silver, with none
		AnswerCheckDialog("m_vOKTextPos", fPopupTime);     // buy the bank's 1000 silver
		Assert.True(hud.m_bStopExit);                     // waiting for billing
		Assert.True(TestHost.RunUntil(() => !hud.m_bStopExit, 5));
		Assert.False(CUICheckDialog.IsPoping());
		Assert.Equal(0, page.m_PC.Silver);
		Assert.False(page.m_PC.HaveItem(100000002));

		GameObject.Find("AppStore").GetComponent<IAppStore>().PurchaseSuccessful("m2i8");
		Assert.Equal(1000, TestHost.LoadPlayer().Silver);
		Social.ClosePrompt();                             // "silver added"
		TestHost.Click(970, 438);                         // back
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// A promo code typed in the store's dialog by a player logged in goes to the server, which
	// refuses every code: the game says so and grants nothing.
	[Fact]
	public void PromoCodeIsRefused()
	{
		StorePage page = OpenShop();
		TestHost.LogIn(TestHost.Register("promo"));
		float fPopupTime = Time.realtimeSinceStartup;
		page.GetComponent<StoreShowcase>().SerialNumberAction();
		Input.QueueClick(DialogButton("m_vTextFieldPos", fPopupTime));
		Input.QueueText("FREE-DIAMONDS");
		TestHost.RunUntil(() => false, 3);
		Assert.Equal("FREE-DIAMONDS", CUICheckDialog.GetTextFeildString());
		Input.QueueClick(DialogButton("m_vOKTextPos", fPopupTime));
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsPoping() && DialogText() == CommonData.UIContent(204005), 3000));
		Assert.Equal(0, page.m_PC.Money);
		Assert.Equal(0, page.m_PC.Silver);
		TestHost.LogOut();
	}

	// The score scene opened after a fight, through the start's scene. The fight keeps its record (a copy of
	// the record's prefab, as MainController makes and keeps it), filled as the fight leaves it, and the page
	// reads it in its Start.
	static void OpenScorePage(int iType, int iOnslaught, int iWave, Action<FightingRecord> fill)
	{
		GameObject kept = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ScenePageData/FightingHUD/FightingRecord"));
		kept.name = "FightingRecord";
		UnityEngine.Object.DontDestroyOnLoad(kept);
		FightingRecord record = kept.GetComponent<FightingRecord>();
		record.iType = iType;
		record.iScene_Onslaught = iOnslaught;
		record.iScene_StartWave = 1;
		record.iScene_Wave = iWave;
		fill(record);
		Application.LoadLevel("ScorePage");
		TestHost.RunUntil(() => false, 2);
	}

	static string Caption(string sName)
	{
		return GameObject.Find(sName).GetComponent<KUILabel>().m_strCaption;
	}

	// The score page shows what the fight's record holds (waves cleared, silver, experience,
	// kills, max combo, a bar for each kind of monster) and then lets the record go.
	[Fact]
	public void ScorePageShowsTheFightsRecord()
	{
		TestHost.StartWithEmptySave();
		OpenScorePage(0, 2, 12, record =>
		{
			record.iSilver = 350;
			record.iExp = 120;
			record.iKillMonsterCount = 7;
			record.iMaxComboValue = 9;
			record.mapKillMonster[101] = 5;
			record.mapKillMonster[102] = 2;
		});

		Assert.Equal(CommonData.UIContent(4008) + " 2 " + CommonData.UIContent(4010) + " 12", Caption("ClearInfo_Wave"));
		Assert.Equal("11 " + CommonData.UIContent(4011), Caption("ClearInfo_ClearAmount"));
		Assert.Equal("350", Caption("ScoreValue1"));
		Assert.Equal("120", Caption("ScoreValue2"));
		Assert.Equal("7", Caption("ScoreValue4"));
		Assert.Equal("9", Caption("ScoreValue5"));
		Assert.NotNull(GameObject.Find("NPCInfoBar1"));
		Assert.Equal(1, GameObject.Find("NPCInfoDragPoint").GetComponent<KUIDragPoint>().m_iDragHMaxMoveIndex);
		Assert.Null(GameObject.Find("FightingRecord"));
	}

	// An arena record names its place from the texts, and the wave shown stops at 60.
	[Fact]
	public void ScorePageNamesTheArenaAndCapsTheWave()
	{
		TestHost.StartWithEmptySave();
		OpenScorePage(1, 3, 75, record => { });
		Assert.Equal(CommonData.UIContent(4009) + " " + CommonData.UIContent(4023) + " " + CommonData.UIContent(4010) + " 60", Caption("ClearInfo_Wave"));
	}
}
