using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu scenes, loaded through the start's own scene code (Program.CreateScene).
class MenuScene
{
	// A fresh engine and save (logged out, no account keys).
	public static void Fresh()
	{
		TestHost.Start();
		CAccount.Logout();
		TestHost.CloseCheckDialog();
		MPlayerPrefab.CheckInit();
		MPlayerPrefab.DeleteAll();
	}

	// A fresh engine and save, then the scene loaded as the game loads scenes.
	public static void Load(string scene, Action build)
	{
		Fresh();
		EngineHost.SceneCreator = name =>
		{
			if (name == scene)
				build();
		};
		Application.LoadLevel(scene);
		TestHost.RunUntil(() => false, 3);
	}

	// Load with the start's own scene code; the page's first-visit prompt is waited for and clicked away, as a
	// player does before using the page.
	public static void Open(string scene)
	{
		Load(scene, () => Program.CreateScene(scene));
		Assert.True(TestHost.ClickUntil(2, 766, () => !CUIPrompt.IsActive, 400));
	}

	public static T Get<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}
}

public class MenuAndQuestTests
{
	static iOSUIK2MainPageUIManager Manager { get { return MenuScene.Get<iOSUIK2MainPageUIManager>("iPadMainManager"); } }

	// NGUI's click on a menu item, sent by the item's button to its menu.
	static void ClickItem(string menu, string item)
	{
		GameObject.Find(menu).SendMessage("OnClick", GameObject.Find(item));
		TestHost.RunUntil(() => false, 2);
	}

	// On the first run both characters are shown; a double tap on the male model saves the
	// gender and, as a first run, sends the player to the tutorial through the loading page.
	[Fact]
	public void FirstRunDoubleTapOnMaleSavesGenderAndStartsTutorial()
	{
		LoadLobby(-1);
		Assert.Equal("NGUIMain", Application.loadedLevelName);
		Assert.False(iOSUIK2MainPageUIManager.bShow);

		TestHost.RunUntil(() => false, 15);
		GameObject male = GameObject.Find("MaleStand");
		male.SendMessage("OnClick");
		EngineHost.RunFrame();
		male.SendMessage("OnClick");
		TestHost.RunUntil(() => Application.loadedLevelName != "NGUIMain", 5);

		Assert.Equal(0, MPlayerPrefab.GetInt("PC_Gender", -1));
		Assert.Equal("Tutorial", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// With a gender saved the choice is skipped and the lobby (main menu) shows; two slow taps
	// are no double tap.
	[Fact]
	public void SavedGenderGoesStraightToLobby()
	{
		LoadLobby(1);

		Assert.True(iOSUIK2MainPageUIManager.bShow);
		Assert.Same(Manager.MainMenu, Manager.ActiveControl);
		Assert.Equal(Manager.m_PC.Silver.ToString(), MenuScene.Get<UILabel>("CoinLabel").text);

		TestHost.RunUntil(() => false, 15);
		GameObject male = GameObject.Find("MaleStand");
		male.SendMessage("OnClick");
		TestHost.RunUntil(() => false, 15);
		male.SendMessage("OnClick");
		TestHost.RunUntil(() => false, 2);
		Assert.Equal(1, MPlayerPrefab.GetInt("PC_Gender", -1));
		Assert.Equal("NGUIMain", Application.loadedLevelName);
	}

	// The lobby as the start loads it (Program.NGUIMainScene), on a fresh engine and save, logged out, with
	// the saved gender (-1: none, the gender select shows).
	static void LoadLobby(int iGender)
	{
		MenuScene.Fresh();
		if (iGender >= 0)
			MPlayerPrefab.SetInt("PC_Gender", iGender);
		Application.LoadLevel("NGUIMain");
		TestHost.RunUntil(() => false, 3);
	}

	static void OpenLobby()
	{
		LoadLobby(0);
		Assert.True(iOSUIK2MainPageUIManager.bShow);
	}

	// A main menu item names the page the loading scene opens next.
	[Fact]
	public void MainMenuShopGoesToShopThroughLoadingPage()
	{
		OpenLobby();
		ClickItem("MainMenu", "Shop");
		Assert.Equal("ShopPage", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// The friend page needs a logged-in account; logged out, the page stays and asks to log in
	// first; agreeing goes to the login page.
	[Fact]
	public void MainMenuFriendWhileLoggedOutAsksToLogIn()
	{
		OpenLobby();
		Assert.False(CAccount.isLoggedIn);
		ClickItem("MainMenu", "Friend");
		Assert.Equal("NGUIMain", Application.loadedLevelName);
		Assert.True(CUICheckDialog.IsPoping());

		CUICheckDialog.Close();
		Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "LoadingPage", 1000));
		Assert.Equal("LoginPage", MPlayerPrefab.GetString("NextLoadingPage"));
	}

	// A tap (touch down and up at one screen point, bottom-left origin).
	static void Tap(Vector2 p)
	{
		Input.SetTouches(new Touch[] { new Touch { position = p, phase = TouchPhase.Began } });
		EngineHost.RunFrame();
		Input.SetTouches(new Touch[] { new Touch { position = p, phase = TouchPhase.Ended } });
		TestHost.RunUntil(() => false, 2);
	}

	// On the old orbit main page a tap on the icon in front opens its page: "Continue" goes
	// back to the fight saved last.
	[Fact]
	public void OrbitMainPageTapOnFrontIconContinuesTheFight()
	{
		MenuScene.Open("MainPage");
		Tap(new Vector2(512, 384));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Continue"));
		Assert.Equal("Fighting_01", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// Play -> normal -> chapter 1 -> map 1 starts that fight (logged out: straight to it).
	[Fact]
	public void NormalModeChapterAndMapStartTheFight()
	{
		OpenLobby();
		ClickItem("MainMenu", "Play");
		Assert.Same(Manager.PlayModeMenu, Manager.ActiveControl);
		ClickItem("PlayModeMenu", "Normal");
		ClickItem("ChapterMenu", "Chapter1");
		TestHost.RunUntil(() => false, 30);
		Assert.Same(Manager.LevelMenuManager.MapMenu, Manager.ActiveControl);
		ClickItem("MapMenu", "Map1");

		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Level"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Onslaught"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Wave"));
		Assert.Equal(CommonData.FightingScene(1, 1), MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Contains(Application.loadedLevelName, new[] { "LoadingPage", "SuggestPage" });
	}

	// A chapter or map not reached yet is locked and starts nothing.
	[Fact]
	public void LockedChapterAndMapStartNothing()
	{
		OpenLobby();
		ClickItem("MainMenu", "Play");
		ClickItem("PlayModeMenu", "Normal");
		ClickItem("ChapterMenu", "Chapter2");
		Assert.Equal(-1, Manager.GameChapterID);
		ClickItem("ChapterMenu", "Chapter1");
		TestHost.RunUntil(() => false, 30);
		Assert.Same(Manager.LevelMenuManager.MapMenu, Manager.ActiveControl);
		ClickItem("MapMenu", "Map2");
		Assert.Equal("NGUIMain", Application.loadedLevelName);
		Assert.False(MPlayerPrefab.HasKey("Selected_Wave"));
	}

	// The play menu's Continue opens the window on the fight saved last (level 1, wave 3); its
	// Continue button goes back to that wave.
	[Fact]
	public void ContinueWindowContinuesTheSavedWave()
	{
		OpenLobby();
		MPlayerPrefab.SetInt("Continue_Level", 1);
		MPlayerPrefab.SetInt("Continue_Onslaught", 1);
		MPlayerPrefab.SetInt("Continue_Wave", 3);
		ClickItem("MainMenu", "Play");
		ClickItem("PlayModeMenu", "Continue");
		Assert.Same(Manager.ContinueGameWindow, Manager.ActiveControl);
		GameObject.Find("ContinueGameWindow").SendMessage("Continue");
		TestHost.RunUntil(() => false, 2);

		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Continue"));
		Assert.Equal(CommonData.FightingScene(1, 3), MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Contains(Application.loadedLevelName, new[] { "LoadingPage", "SuggestPage" });
	}

	// After a death, a stage whose suggested weapons (the table's human or robot one, picked at
	// random) the player lacks opens the suggestion page instead of the fight; with them in the bag the
	// fight loads.
	[Theory]
	[InlineData(false, "SuggestPage")]
	[InlineData(true, "LoadingPage")]
	public void StartGameAfterADeathSuggestsAMissingWeapon(bool bHasThem, string sScene)
	{
		OpenLobby();
		MPlayerPrefab.SetInt("Player_Dead_Before", 1);
		CSuggestEntry row = null;
		foreach (CSuggestEntry e in CommonData.m_pSuggestTable.m_mapEntry.Values)
			if (row == null && e.m_iDifficult == 1 && e.m_iFightingIndex == CommonData.FightingIndex(1, 1))
				row = e;
		CItemBag bag = Manager.m_PC.m_pItemBag;
		foreach (int iWeapon in new[] { row.m_iHumanWeapon, row.m_iRobotWeapon })
			if (bHasThem)
				bag.AddItem(iWeapon, 1);
			else if (bag.HaveItem(iWeapon))
				bag.RemoveItem(iWeapon, bag.GetItem(iWeapon).m_iCount);
		ClickItem("MainMenu", "Play");
		ClickItem("PlayModeMenu", "Normal");
		ClickItem("ChapterMenu", "Chapter1");
		TestHost.RunUntil(() => false, 30);
		ClickItem("MapMenu", "Map1");

		Assert.Contains(MPlayerPrefab.GetInt("SuggestItem"), new[] { row.m_iHumanWeapon, row.m_iRobotWeapon });
		Assert.Equal(sScene, Application.loadedLevelName);
	}

	static CMainPlayer SetSilver(CMainPlayer pc, int silver)
	{
		pc.ExpendSilver(pc.Silver);
		pc.AddGameMoney(silver);
		return pc;
	}

	// Challenge mode shows the difficulty's gold bonus (the reward table's whole percent, 100 for
	// difficulty 1), charges its entry fee and starts the challenge fight with that bonus.
	[Fact]
	public void ChallengeModeChargesFeeAndStartsChallenge()
	{
		OpenLobby();
		CMainPlayer pc = SetSilver(Manager.m_PC, 1000);
		ClickItem("MainMenu", "Play");
		ClickItem("PlayModeMenu", "Challenge");
		ClickItem("DifficultyMenu", "Difficulty1");
		Assert.Equal("100%", MenuScene.Get<UILabel>("RewardedFameLabel").text);
		GameObject.Find("ChallengeMode").SendMessage("ActivateChallengeMode");
		TestHost.RunUntil(() => false, 2);

		int fee = CommonData.ArenaConditionTable.m_mapEntry[1].m_iSilver;
		Assert.Equal(1000 - fee, MPlayerPrefab.GetInt("PC_Silver"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Difficulty"));
		Assert.Equal(100f, MPlayerPrefab.GetFloat("Arena_Bonus"));
		Assert.Equal("Fighting_07", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Contains(Application.loadedLevelName, new[] { "LoadingPage", "SuggestPage" });
	}

	// Too little silver, or a level below the difficulty's, charges nothing and starts nothing;
	// the page's message box says why; the player can then pick what they can afford and enter.
	[Theory]
	[InlineData("Difficulty1", 50, 1000106)]
	[InlineData("Difficulty2", 100000, 1000105)]
	public void ChallengeModeRefusedKeepsSilver(string difficulty, int silver, int iMessage)
	{
		OpenLobby();
		CMainPlayer pc = SetSilver(Manager.m_PC, silver);
		ClickItem("MainMenu", "Play");
		ClickItem("PlayModeMenu", "Challenge");
		ClickItem("DifficultyMenu", difficulty);
		GameObject.Find("ChallengeMode").SendMessage("ActivateChallengeMode");
		TestHost.RunUntil(() => false, 2);
		Assert.Equal(silver, pc.Silver);
		Assert.Equal("NGUIMain", Application.loadedLevelName);
		string sMessage = MenuScene.Get<K2UIControlLocalization>("UILocalizer").GetUICaption(iMessage);
		Assert.Equal(sMessage.Replace("%NUMBER%", CommonData.ArenaConditionTable.m_mapEntry[2].m_iLevel.ToString()), MenuScene.Get<UILabel>("DescriptionLabel").text);
		GameObject.Find("MessageButtons/0").SendMessage("OnClick");

		SetSilver(pc, 1000);
		ClickItem("DifficultyMenu", "Difficulty1");
		GameObject.Find("ChallengeMode").SendMessage("ActivateChallengeMode");
		TestHost.RunUntil(() => false, 2);
		Assert.Equal("Fighting_07", MPlayerPrefab.GetString("NextLoadingPage"));
	}

	// On the level page an unlocked stage starts its fight; a new player's second stage is locked
	// and starts nothing.
	[Fact]
	public void LevelPageStartsAnUnlockedStageOnly()
	{
		MenuScene.Open("LevelPage");
		TestHost.Click(new Rect(145, 415, 100, 100));
		Assert.Equal("LevelPage", Application.loadedLevelName);
		Assert.False(MPlayerPrefab.HasKey("Selected_Wave"));

		TestHost.Click(new Rect(35, 415, 100, 100));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Onslaught"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Wave"));
		Assert.Equal("Fighting_01", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	static readonly Rect ArenaEntry = new Rect(105, 590, 291, 60);
	static readonly Rect ArenaRight = new Rect(437, 274, 30, 30);

	// The arena's entry button pays the difficulty's silver and enters the arena fight.
	[Fact]
	public void ArenaEntryPaysSilverAndEnters()
	{
		MenuScene.Open("ArenaPage_01");
		CMainPlayer pc = SetSilver(MenuScene.Get<ArenaPage>("TheMain").m_PC, 150);
		TestHost.Click(ArenaEntry);

		Assert.Equal(150 - CommonData.ArenaConditionTable.m_mapEntry[1].m_iSilver, MPlayerPrefab.GetInt("PC_Silver"));
		Assert.Equal(10001, MPlayerPrefab.GetInt("Selected_Level"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Difficulty"));
		Assert.Equal("ZenFighting", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// Not enough silver, or a level below the harder difficulty's, is refused.
	[Theory]
	[InlineData(0, 50)]
	[InlineData(1, 100000)]
	public void ArenaEntryRefused(int rightClicks, int silver)
	{
		MenuScene.Open("ArenaPage_01");
		CMainPlayer pc = SetSilver(MenuScene.Get<ArenaPage>("TheMain").m_PC, silver);
		for (int i = 0; i < rightClicks; i++)
			TestHost.Click(ArenaRight);
		TestHost.Click(ArenaEntry);

		Assert.Equal(silver, pc.Silver);
		Assert.Equal("ArenaPage_01", Application.loadedLevelName);
	}

	// The quest page assigns six different daily quests on the first visit and lists them.
	[Fact]
	public void QuestPageAssignsSixDailyQuests()
	{
		MenuScene.Open("QuestPage");
		HashSet<int> ids = new HashSet<int>();
		for (int i = 1; i <= 6; i++)
			ids.Add(MPlayerPrefab.GetInt("QuestID_" + i, -1));
		Assert.Equal(6, ids.Count);
		Assert.DoesNotContain(-1, ids);
		Assert.Equal(1, MPlayerPrefab.GetInt("Quest_PlayerLV"));

		List<QuestPage.QuestInfo> list = QuestPage.lstQuestInfo;
		Assert.Equal(6, list.Count);
		QuestTableEntry first = CommonData.m_pQuestTable.FindEntryByID(MPlayerPrefab.GetInt("QuestID_1"));
		Assert.Equal(CommonData.m_pQuestTextTable.FindEntryByID(first.m_iQuestTextID).m_strQuestName, list[0].m_strName);
		Assert.Equal(CommonData.m_pQuestRewardTable.FindEntryByLV(1, first.m_iQuestLV).m_iRewardValue, list[0].m_iRewardValue1);
	}

	// The news page shows the five days' rewards from the misc table; its button goes back to the
	// orbit main page.
	[Fact]
	public void NewsPageShowsTheDailyRewardsAndReturnsToTheMainPage()
	{
		MenuScene.Open("NewsPage");
		KUILabel day1 = GameObject.Find("DailyReward1").transform.Find("RewardLabel").GetComponent<KUILabel>();
		Assert.Equal("X" + CommonData.m_pMiscTable.m_mapEntry[10012].m_Params[1], day1.m_strCaption);

		TestHost.Click(new Rect(400, 670, 120, 60));
		Assert.Equal("MainPage", Application.loadedLevelName);
	}

	// Quests are reassigned once a 04:00 boundary has passed since the last assignment.
	[Theory]
	[InlineData(1, false)]
	[InlineData(-1, true)]
	public void QuestsResetAtFourOClock(int minutesAfterBoundary, bool reassigned)
	{
		TestHost.Start();
		MPlayerPrefab.CheckInit();
		MPlayerPrefab.DeleteAll();
		DateTime boundary = DateTime.Today.AddHours(4);
		if (boundary > DateTime.Now)
			boundary = boundary.AddDays(-1);
		MPlayerPrefab.SetString("Quest_LastResetTime", boundary.AddMinutes(minutesAfterBoundary).ToString());
		MPlayerPrefab.SetInt("QuestID_1", 999);
		AchievementCheck.ReassignQuestIfNecessary();
		Assert.Equal(reassigned, MPlayerPrefab.GetInt("QuestID_1") != 999);
	}

	// Reaching a quest's count completes it once and queues its reward.
	[Fact]
	public void ComboQuestCompletesAndQueuesReward()
	{
		TestHost.Start();
		MPlayerPrefab.CheckInit();
		MPlayerPrefab.DeleteAll();
		MPlayerPrefab.SetInt("QuestID_1", 3);  // combo of 10
		AchievementCheck check = new AchievementCheck();
		MPlayerPrefab.SetInt("Daily_Combo", 5);
		check.UpdateQuestCombo(1);
		Assert.Equal(50, MPlayerPrefab.GetInt("Quest_3"));
		Assert.Empty(check.m_NewQuestRewardList);
		MPlayerPrefab.SetInt("Daily_Combo", 10);
		check.UpdateQuestCombo(1);
		check.UpdateQuestCombo(1);
		Assert.Equal(100, MPlayerPrefab.GetInt("Quest_3"));
		Assert.Single(check.m_NewCompletedQuestList);
		Assert.Single(check.m_NewQuestRewardList);
	}

	static readonly Rect ReceiveAll = new Rect(230f, 686f, 165f, 37f);
	// The second row of the list and the claim button of the detail panel, where the example's scene puts them.
	static readonly Rect SecondRow = new Rect(10f, 343f, 438f, 143f);
	static readonly Rect Claim = new Rect(584f, 235f, 100f, 100f);

	// The achievement page as the game loads it, through the example's scene, with achievements finished.
	static CMainPlayer OpenAchievements(params int[] finished)
	{
		MenuScene.Load("AchievementViewPage", () =>
		{
			foreach (int iID in finished)
				MPlayerPrefab.SetInt("Achievement" + iID, 100);
			Program.CreateScene("AchievementViewPage");
		});
		return MenuScene.Get<CMainPlayer>("MainPlayer");
	}

	// "receive all" pays each finished achievement's reward, once.
	[Fact]
	public void AchievementRewardIsClaimedOnce()
	{
		CMainPlayer pc = OpenAchievements(1, 2);
		int silver = pc.Silver;
		int diamonds = pc.Money;
		TestHost.Click(ReceiveAll);
		Assert.Equal(silver + CommonData.m_pAchievementTable.FindEntryByID(1).m_iRewardValue, pc.Silver);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
		Assert.True(CommonData.m_pAchievementTable.IsAchievementReceived(1));
		Social.ClosePrompt();      // the rewards shown
		TestHost.Click(ReceiveAll);
		Assert.Equal(silver + CommonData.m_pAchievementTable.FindEntryByID(1).m_iRewardValue, pc.Silver);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
		Social.ClosePrompt();
	}

	// A finished achievement picked in the list is claimed from its panel, once.
	[Fact]
	public void AchievementPickedInTheListIsClaimedOnce()
	{
		CMainPlayer pc = OpenAchievements(2);
		int diamonds = pc.Money;
		TestHost.Click(SecondRow);
		TestHost.Click(Claim);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
		Social.ClosePrompt();      // the reward shown
		TestHost.Click(Claim);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
	}

	// Reaching level 5 completes "Growing Up" once; the toast shows it, then drops it.
	[Fact]
	public void LevelAchievementCompletesAndToastShowsIt()
	{
		CMainPlayer pc = OpenAchievements();
		pc.m_AchievementCheck.CheckPlayerLevel(4);
		Assert.Empty(pc.NewAchievementList);
		pc.m_AchievementCheck.CheckPlayerLevel(5);
		pc.m_AchievementCheck.CheckPlayerLevel(6);
		Assert.Single(pc.NewAchievementList);
		Assert.Equal(100, MPlayerPrefab.GetInt("Achievement1"));

		TestHost.RunUntil(() => false, 3);
		KUILabel name = GameObject.Find("AchiBackend").transform.Find("Name").GetComponent<KUILabel>();
		Assert.Equal(CommonData.m_pAchievementTableENG.FindEntryByID(1).m_strAchievementName, name.m_strCaption);
		Assert.True(TestHost.RunUntil(() => pc.NewAchievementList.Count == 0, 400));
	}
}
