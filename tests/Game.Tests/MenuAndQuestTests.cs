using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu scenes' script objects, built the way a loaded scene holds them (no art): each object stays
// inactive until the whole scene exists, the inspector references are set, then all wake in order.
class MenuScene
{
	static List<GameObject> s_vBuilding = new List<GameObject>();

	public static GameObject Obj(string name, GameObject parent, params Type[] scripts)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		if (parent != null)
			go.transform.parent = parent.transform;
		foreach (Type t in scripts)
			Program.Inspector(go.AddComponent(t));
		s_vBuilding.Add(go);
		return go;
	}


	// A fresh engine and save (logged out, no account keys), then the scene loaded as the game loads scenes.
	public static void Load(string scene, Action build)
	{
		TestHost.Start();
		CAccount.Logout();
		// The check dialog's state is static: one left open by an earlier test would block the page.
		if (CUICheckDialog.IsVisible())
		{
			CUICheckDialog.Close();
			TestHost.RunUntil(() => !CUICheckDialog.IsVisible(), 1000);
		}
		MPlayerPrefab.CheckInit();
		MPlayerPrefab.DeleteAll();
		EngineHost.SceneCreator = name =>
		{
			if (name != scene)
				return;
			build();
			foreach (GameObject go in s_vBuilding.ToArray())
				go.active = true;
			s_vBuilding.Clear();
		};
		Application.LoadLevel(scene);
		TestHost.RunUntil(() => false, 3);
	}

	public static T Get<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static GameObject[] Items(GameObject menu, params string[] names)
	{
		GameObject[] items = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
			items[i] = Obj(names[i], menu, typeof(UILabel), typeof(NGUIControlLabel));
		return items;
	}

	// The NGUI main page: root with K2UIMain, lobby viewers, gender select with the two model stands,
	// page manager, player's money, main menu, play-mode menu, chapter/map menus and the challenge page
	// (the tablet variants, as K2UIMain picks the tablet layout at 1024x768).
	public static void NGUIMain()
	{
		Obj("UILocalizer", null, typeof(K2UIControlLocalization), typeof(NGUIControlLocalizer));
		GameObject root = Obj("UI Root", null, typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2UIMain));
		GameObject viewersObj = Obj("PCViewers", root, typeof(K2UIPCViewers));
		K2UIPCViewers viewers = viewersObj.GetComponent<K2UIPCViewers>();
		viewers.HumanModel = Obj("HumanModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		viewers.RobotModel = Obj("RobotModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		iOSUIK2MainPageUIManager manager = Obj("iPadMainManager", root, typeof(iOSUIK2MainPageUIManager)).GetComponent<iOSUIK2MainPageUIManager>();
		manager.SystemUI = Obj("SystemUI", root, typeof(NGUICommonSystemUI)).GetComponent<NGUICommonSystemUI>();

		GameObject genderObj = Obj("GenderSelect", root, typeof(K2UIGenderSelectManager));
		K2UIGenderSelectManager gender = genderObj.GetComponent<K2UIGenderSelectManager>();
		K2UIGenderSelect genders = Obj("Genders", genderObj, typeof(K2UIGenderSelect)).GetComponent<K2UIGenderSelect>();
		gender.GenderSelect = genders;
		gender.PCViewers = viewers;
		foreach (CMainPlayerLoader.DisplaySexType sex in new[] { CMainPlayerLoader.DisplaySexType.eMale, CMainPlayerLoader.DisplaySexType.eFemale })
		{
			GameObject stand = Obj(sex == CMainPlayerLoader.DisplaySexType.eMale ? "MaleStand" : "FemaleStand", genderObj,
				typeof(K2UIPCTransformControl), typeof(K2UIGenderSelectMessage));
			K2UIGenderSelectMessage msg = stand.GetComponent<K2UIGenderSelectMessage>();
			msg.GenderSelectManager = gender;
			msg.m_DisplaySexType = sex;
			if (sex == CMainPlayerLoader.DisplaySexType.eMale)
				genders.MaleModel = stand.GetComponent<K2UIPCTransformControl>();
			else
				genders.FemaleModel = stand.GetComponent<K2UIPCTransformControl>();
		}

		GameObject statics = Obj("PlayerStatic", root, typeof(iOSUIPlayerStatic));
		iOSUIPlayerStatic stats = statics.GetComponent<iOSUIPlayerStatic>();
		stats.ParentControl = manager;
		stats.CoinLabel = Obj("CoinLabel", statics, typeof(UILabel)).GetComponent<UILabel>();

		GameObject menuObj = Obj("MainMenu", root, typeof(iOSUIMainMenu));
		iOSUIMainMenu menu = menuObj.GetComponent<iOSUIMainMenu>();
		menu.Menu = menuObj.GetComponent<NGUIMenuBase>();
		menu.Menu.Items = Items(menuObj, "Play", "Shop", "Friend", "Achievement", "Option");

		GameObject playObj = Obj("PlayModeMenu", root, typeof(iPadUIPlayModeMenu));
		iOSUIPlayModeMenu play = playObj.GetComponent<iOSUIPlayModeMenu>();
		play.Menu = playObj.GetComponent<NGUIMenuBase>();
		play.Menu.Items = Items(playObj, "Continue", "Normal", "Hero", "Challenge");

		iOSUILevelMenuManager level = Obj("LevelMenu", root, typeof(iPadUILevelMenuManager)).GetComponent<iOSUILevelMenuManager>();
		iOSUIChapterMenuManager chapters = Obj("ChapterMenuManager", level.gameObject, typeof(iOSUIChapterMenuManager)).GetComponent<iOSUIChapterMenuManager>();
		GameObject chapterObj = Obj("ChapterMenu", chapters.gameObject, typeof(iOSUIChapterMenu));
		iOSUIChapterMenu chapter = chapterObj.GetComponent<iOSUIChapterMenu>();
		chapter.ReferenceDragPanel = Obj("ChapterPanel", chapterObj, typeof(UIDraggablePanel), typeof(TweenPosition)).GetComponent<UIDraggablePanel>();
		chapter.SelectedID = -1;
		chapter.Menu = chapterObj.GetComponent<NGUIMenuBase>();
		chapter.Menu.Items = new GameObject[3];
		for (int i = 0; i < 3; i++)
			chapter.Menu.Items[i] = Obj("Chapter" + (i + 1), chapter.ReferenceDragPanel.gameObject, typeof(NGUIButtonLock), typeof(UICheckbox));
		GameObject mapObj = Obj("MapMenu", level.gameObject, typeof(iOSUIMapMenu), typeof(BoxCollider));
		iOSUIMapMenu map = mapObj.GetComponent<iOSUIMapMenu>();
		map.m_Blocker = mapObj.GetComponent<BoxCollider>();
		map.Menu = mapObj.GetComponent<NGUIMenuBase>();
		map.Menu.Items = new GameObject[3];
		for (int i = 0; i < 3; i++)
			map.Menu.Items[i] = Obj("Map" + (i + 1), mapObj, typeof(NGUIButtonLock), typeof(UICheckbox), typeof(K2UIMapInfo));

		GameObject challengeObj = Obj("ChallengeMode", root, typeof(iOSUIChallengeModeManager));
		iOSUIChallengeModeManager challenge = challengeObj.GetComponent<iOSUIChallengeModeManager>();
		GameObject difficultyObj = Obj("DifficultyMenu", challengeObj, typeof(K2UIDifficultyMenu));
		K2UIDifficultyMenu difficulty = difficultyObj.GetComponent<K2UIDifficultyMenu>();
		difficulty.EnableClickAndScroll = true;
		difficulty.Menu = difficultyObj.GetComponent<NGUIMenuBase>();
		difficulty.Menu.Items = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject item = Obj("Difficulty" + (i + 1), difficultyObj, typeof(UISprite), typeof(UIImageButton), typeof(NGUIButtonLock));
			item.GetComponent<UIImageButton>().target = item.GetComponent<UISprite>();
			difficulty.Menu.Items[i] = item;
		}

		// Inspector references between the page's parts.
		K2UIMain main = root.GetComponent<K2UIMain>();
		main.attachedRoot = root.GetComponent<UIRoot>();
		main.iPadMainManager = manager;
		main.GenderSelectManager = gender;
		main.PCViewers = viewers;
		manager.PCViewers = viewers;
		manager.PlayerStatic = stats;
		manager.MainMenu = menu;
		manager.PlayModeMenu = play;
		manager.LevelMenuManager = level;
		manager.ChallengeModeManager = challenge;
		menu.K2MainUIManager = manager;
		menu.PlayModeMenu = play;
		play.K2MainUIManager = manager;
		play.LevelMenuManager = level;
		play.ChallengeModeManager = challenge;
		level.K2MainUIManager = manager;
		level.ChapterMenuManager = chapters;
		level.MapMenu = map;
		chapters.ParentControl = level;
		chapters.ChapterMenu = chapter;
		chapter.ParentControl = chapters;
		map.ParentControl = level;
		challenge.K2MainUIManager = manager;
		challenge.LevelMenuManager = level;
		challenge.DifficultyMenu = difficulty;
	}

	// The old orbit main page ("TheMain"): the stations (tappable icons) found by name, ringed on numbered
	// control points with "1" in front of the camera, the pop-up menu's marker objects, the level menu.
	public static void MainPage()
	{
		GameObject cam = Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -3);
		Obj("mainpage_fire", null);
		GameObject[] stations = new GameObject[3];
		string[] names = { "2.1_LevelPage_01", "2.2_ArenaPage_01", "2.5_Continue" };
		for (int i = 0; i < 3; i++)
			stations[i] = Obj(names[i], null, typeof(BoxCollider));
		GameObject points = Obj("ControlPoints", null);
		Vector3[] at = { Vector3.zero, new Vector3(3, 0, 3), new Vector3(-3, 0, 3) };
		for (int i = 0; i < 3; i++)
			Obj((i + 1).ToString(), points).transform.position = at[i];
		GameObject levelMenu = Obj("LevelMenu", null, typeof(CUIScrollMenu), typeof(LevelMenu));
		GameObject go = Obj("TheMain", null, typeof(CUIOrbitMenu), typeof(MainPage), typeof(MainPageMenu));
		MainPage page = go.GetComponent<MainPage>();
		page.m_objCurrentPos = Obj("CurrentPos", go);
		page.m_objHidePos = Obj("HidePos", go);
		page.m_objShowPos = Obj("ShowPos", go);
		CUIOrbitMenu orbit = go.GetComponent<CUIOrbitMenu>();
		orbit.ControlPoints = points;
		orbit.Station = stations;
		orbit.StationToCP = new int[] { 1, 2, 3 };
	}

	// The arena page (IMGUI): its GUITextures found by name, the viewer cameras, the player's bar.
	public static void ArenaPage()
	{
		foreach (string sName in new string[] { "_BG", "_Stela", "k10_p07", "k10_p08" })
			Obj(sName, null, typeof(GUITexture));
		Obj("PCViewerCamera", null, typeof(Camera), typeof(MPlayerViewer));
		Obj("PCSFXViewerCamera", null, typeof(Camera), typeof(MPlayerViewer));
		Obj("PlayerHUD", null, typeof(MPlayerHUD));
		Obj("TheMain", null, typeof(ArenaPage), typeof(ArenaShowcase));
	}

	public static void QuestPage()
	{
		foreach (string sName in new string[] { "QuestInfo", "RewardInfo", "TitleBox" })
			Obj(sName, null);
		Obj("PlayerHUD", null, typeof(MPlayerHUD));
		Obj("TheMain", null, typeof(QuestPage));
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

	// Job 8: on the first run both characters are shown; a double tap on the male model saves the
	// gender and, as a first run, sends the player to the tutorial through the loading page.
	[Fact]
	public void FirstRunDoubleTapOnMaleSavesGenderAndStartsTutorial()
	{
		MenuScene.Load("NGUIMain", MenuScene.NGUIMain);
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

	// Job 8: with a gender saved the choice is skipped and the lobby (main menu) shows; two slow taps
	// are no double tap.
	[Fact]
	public void SavedGenderGoesStraightToLobby()
	{
		MenuScene.Load("NGUIMain", () => { MPlayerPrefab.SetInt("PC_Gender", 1); MenuScene.NGUIMain(); });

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

	static void OpenLobby()
	{
		MenuScene.Load("NGUIMain", () => { MPlayerPrefab.SetInt("PC_Gender", 0); MenuScene.NGUIMain(); });
		Assert.True(iOSUIK2MainPageUIManager.bShow);
	}

	// Job 9: a main menu item names the page the loading scene opens next.
	[Fact]
	public void MainMenuShopGoesToShopThroughLoadingPage()
	{
		OpenLobby();
		ClickItem("MainMenu", "Shop");
		Assert.Equal("ShopPage", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// Job 9: the friend page needs a logged-in account; logged out, the page stays and asks to log in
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

	// Job 9: on the old orbit main page a tap on the icon in front opens its page: "Continue" goes
	// back to the fight saved last.
	[Fact]
	public void OrbitMainPageTapOnFrontIconContinuesTheFight()
	{
		MenuScene.Load("MainPage", MenuScene.MainPage);
		Tap(new Vector2(512, 384));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Continue"));
		Assert.Equal("Fighting_01", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// Job 10: play -> normal -> chapter 1 -> map 1 starts that fight (logged out: straight to it).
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

	// Job 10: a chapter or map not reached yet is locked and starts nothing.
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

	static CMainPlayer SetSilver(CMainPlayer pc, int silver)
	{
		pc.ExpendSilver(pc.Silver);
		pc.AddGameMoney(silver);
		return pc;
	}

	// Job 10: challenge mode charges the difficulty's entry fee and starts the challenge fight.
	[Fact]
	public void ChallengeModeChargesFeeAndStartsChallenge()
	{
		OpenLobby();
		CMainPlayer pc = SetSilver(Manager.m_PC, 1000);
		ClickItem("MainMenu", "Play");
		ClickItem("PlayModeMenu", "Challenge");
		ClickItem("DifficultyMenu", "Difficulty1");
		GameObject.Find("ChallengeMode").SendMessage("ActivateChallengeMode");
		TestHost.RunUntil(() => false, 2);

		int fee = CommonData.ArenaConditionTable.m_mapEntry[1].m_iSilver;
		Assert.Equal(1000 - fee, MPlayerPrefab.GetInt("PC_Silver"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Difficulty"));
		Assert.Equal("Fighting_07", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Contains(Application.loadedLevelName, new[] { "LoadingPage", "SuggestPage" });
	}

	// Job 10: too little silver, or a level below the difficulty's, charges nothing and starts nothing;
	// the player can then pick what they can afford and enter.
	[Theory]
	[InlineData("Difficulty1", 50)]
	[InlineData("Difficulty2", 100000)]
	public void ChallengeModeRefusedKeepsSilver(string difficulty, int silver)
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

		SetSilver(pc, 1000);
		ClickItem("DifficultyMenu", "Difficulty1");
		GameObject.Find("ChallengeMode").SendMessage("ActivateChallengeMode");
		TestHost.RunUntil(() => false, 2);
		Assert.Equal("Fighting_07", MPlayerPrefab.GetString("NextLoadingPage"));
	}

	static Vector2 Screen(Rect r)
	{
		Matrix4x4 m = CUICommon.GUIMatrix;
		return new Vector2((r.x + r.width / 2) * m.m00 + m.m03, (r.y + r.height / 2) * m.m11 + m.m13);
	}

	static void ClickGUI(Rect r)
	{
		Input.QueueClick(Screen(r));
		TestHost.RunUntil(() => false, 3);
	}

	static readonly Rect ArenaEntry = new Rect(105, 590, 291, 60);
	static readonly Rect ArenaRight = new Rect(437, 274, 30, 30);

	// Job 11: the arena's entry button pays the difficulty's silver and enters the arena fight.
	[Fact]
	public void ArenaEntryPaysSilverAndEnters()
	{
		MenuScene.Load("ArenaPage", MenuScene.ArenaPage);
		CMainPlayer pc = SetSilver(MenuScene.Get<ArenaPage>("TheMain").m_PC, 150);
		ClickGUI(ArenaEntry);

		Assert.Equal(150 - CommonData.ArenaConditionTable.m_mapEntry[1].m_iSilver, MPlayerPrefab.GetInt("PC_Silver"));
		Assert.Equal(10001, MPlayerPrefab.GetInt("Selected_Level"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Difficulty"));
		Assert.Equal("ZenFighting", MPlayerPrefab.GetString("NextLoadingPage"));
		Assert.Equal("LoadingPage", Application.loadedLevelName);
	}

	// Job 11: not enough silver, or a level below the harder difficulty's, is refused.
	[Theory]
	[InlineData(0, 50)]
	[InlineData(1, 100000)]
	public void ArenaEntryRefused(int rightClicks, int silver)
	{
		MenuScene.Load("ArenaPage", MenuScene.ArenaPage);
		CMainPlayer pc = SetSilver(MenuScene.Get<ArenaPage>("TheMain").m_PC, silver);
		for (int i = 0; i < rightClicks; i++)
			ClickGUI(ArenaRight);
		ClickGUI(ArenaEntry);

		Assert.Equal(silver, pc.Silver);
		Assert.Equal("ArenaPage", Application.loadedLevelName);
	}

	// Job 21: the quest page assigns six different daily quests on the first visit and lists them.
	[Fact]
	public void QuestPageAssignsSixDailyQuests()
	{
		MenuScene.Load("QuestPage", MenuScene.QuestPage);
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

	// Job 21: quests are reassigned once a 04:00 boundary has passed since the last assignment.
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

	// Job 21: reaching a quest's count completes it once and queues its reward.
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

	// Job 22: "receive all" pays each finished achievement's reward, once.
	[Fact]
	public void AchievementRewardIsClaimedOnce()
	{
		CMainPlayer pc = OpenAchievements(1, 2);
		int silver = pc.Silver;
		int diamonds = pc.Money;
		ClickGUI(ReceiveAll);
		Assert.Equal(silver + CommonData.m_pAchievementTable.FindEntryByID(1).m_iRewardValue, pc.Silver);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
		Assert.True(CommonData.m_pAchievementTable.IsAchievementReceived(1));
		Social.ClosePrompt();      // the rewards shown
		ClickGUI(ReceiveAll);
		Assert.Equal(silver + CommonData.m_pAchievementTable.FindEntryByID(1).m_iRewardValue, pc.Silver);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
		Social.ClosePrompt();
	}

	// Job 22: a finished achievement picked in the list is claimed from its panel, once.
	[Fact]
	public void AchievementPickedInTheListIsClaimedOnce()
	{
		CMainPlayer pc = OpenAchievements(2);
		int diamonds = pc.Money;
		ClickGUI(SecondRow);
		ClickGUI(Claim);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
		Social.ClosePrompt();      // the reward shown
		ClickGUI(Claim);
		Assert.Equal(diamonds + CommonData.m_pAchievementTable.FindEntryByID(2).m_iRewardValue, pc.Money);
	}

	// Job 22: reaching level 5 completes "Growing Up" once; the toast shows it, then drops it.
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
