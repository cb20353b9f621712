// The start's NGUI main menu scene (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The NGUI main menu: K2UIMain on the UI root picks the tablet layout (1024x768) and shows the gender
	// select (which hides the lobby viewers; "nclick GenderSelect SelectMale" or SelectFemale chooses, as
	// does a double tap on "MaleStand" or "FemaleStand") or, with a gender
	// saved, the lobby; the page manager finds or makes "MainPlayer" itself. "PlayerStatic" (found by the
	// login reward) shows the player's money; the menus' items are their buttons ("nclick MainMenu OnClick
	// Play", then "nclick PlayModeMenu OnClick Normal", "nclick ChapterMenu OnClick Chapter1", "nclick MapMenu
	// OnClick Map1"; or Challenge, "nclick DifficultyMenu OnClick Difficulty1" and the Go button's "nclick
	// ChallengeMode ActivateChallengeMode"; or Continue and "nclick ContinueGameWindow Continue").
	public static void NGUIMainScene()
	{
		Obj("UILocalizer", typeof(K2UIControlLocalization), typeof(NGUIControlLocalizer));
		GameObject root = Obj("UI Root", typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2UIMain));
		GameObject viewersObj = Obj("PCViewers", root, typeof(K2UIPCViewers));
		K2UIPCViewers viewers = viewersObj.GetComponent<K2UIPCViewers>();
		viewers.HumanModel = Obj("HumanModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		viewers.RobotModel = Obj("RobotModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		iOSUIK2MainPageUIManager manager = Obj("iPadMainManager", root, typeof(iOSUIK2MainPageUIManager)).GetComponent<iOSUIK2MainPageUIManager>();
		manager.SystemUI = SystemUI(root);

		GameObject genderObj = Obj("GenderSelect", root, typeof(K2UIGenderSelectManager));
		K2UIGenderSelectManager gender = genderObj.GetComponent<K2UIGenderSelectManager>();
		K2UIGenderSelect genders = Obj("Genders", genderObj, typeof(K2UIGenderSelect)).GetComponent<K2UIGenderSelect>();
		gender.GenderSelect = genders;
		foreach (CMainPlayerLoader.DisplaySexType sex in new[] { CMainPlayerLoader.DisplaySexType.eMale, CMainPlayerLoader.DisplaySexType.eFemale })
		{
			bool bMale = sex == CMainPlayerLoader.DisplaySexType.eMale;
			GameObject stand = Obj(bMale ? "MaleStand" : "FemaleStand", genderObj, typeof(K2UIPCTransformControl), typeof(K2UIGenderSelectMessage));
			stand.GetComponent<K2UIGenderSelectMessage>().GenderSelectManager = gender;
			stand.GetComponent<K2UIGenderSelectMessage>().m_DisplaySexType = sex;
			// The stand's displayer loads the player model of its sex.
			CMainPlayerLoader loader = Inspector(stand.AddComponent<CMainPlayerLoader>());
			loader.m_DisplaySexType = sex;
			if (bMale)
			{
				genders.MaleModel = stand.GetComponent<K2UIPCTransformControl>();
				gender.PCMale = loader;
			}
			else
			{
				genders.FemaleModel = stand.GetComponent<K2UIPCTransformControl>();
				gender.PCFemale = loader;
			}
		}

		GameObject statics = Obj("PlayerStatic", root, typeof(iOSUIPlayerStatic));
		iOSUIPlayerStatic stats = statics.GetComponent<iOSUIPlayerStatic>();
		stats.CoinLabel = Obj("CoinLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.DiamondLabel = Obj("DiamondLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.LevelLabel = Obj("LevelLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.FameLabel = Obj("FameLabel", statics, typeof(UILabel)).GetComponent<UILabel>();

		GameObject menuObj = Obj("MainMenu", root, typeof(iOSUIMainMenu));
		iOSUIMainMenu menu = menuObj.GetComponent<iOSUIMainMenu>();
		menu.Menu = menuObj.GetComponent<NGUIMenuBase>();
		menu.Menu.Items = Items(menuObj, "Play", "Shop", "Friend", "Achievement", "Option");     // in the order of the item ids

		GameObject playObj = Obj("PlayModeMenu", root, typeof(iPadUIPlayModeMenu));
		iOSUIPlayModeMenu play = playObj.GetComponent<iOSUIPlayModeMenu>();
		play.Menu = playObj.GetComponent<NGUIMenuBase>();
		play.Menu.Items = Items(playObj, "Continue", "Normal", "Hero", "Challenge");

		// The level menu: a chapter list on a draggable panel, then the chapter's maps.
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

		// The challenge page: five difficulties, the reward and fee labels of the one selected.
		GameObject challengeObj = Obj("ChallengeMode", root, typeof(iOSUIChallengeModeManager));
		iOSUIChallengeModeManager challenge = challengeObj.GetComponent<iOSUIChallengeModeManager>();
		challenge.RewardedFameLabel = Obj("RewardedFameLabel", challengeObj, typeof(UILabel)).GetComponent<UILabel>();
		challenge.RewardedCoinLabel = Obj("RewardedCoinLabel", challengeObj, typeof(UILabel)).GetComponent<UILabel>();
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

		// The continue window: the saved chapter and wave, its Continue and Cancel buttons' messages.
		GameObject continueObj = Obj("ContinueGameWindow", root, typeof(iOSUIContinueGameWindow));
		iOSUIContinueGameWindow window = continueObj.GetComponent<iOSUIContinueGameWindow>();
		window.ChapterNameLabel = Label("ChapterNameLabel", continueObj);
		window.WaveCountLabel = Label("WaveCountLabel", continueObj);

		// Inspector references between the page's parts.
		K2UIMain main = root.GetComponent<K2UIMain>();
		main.attachedRoot = root.GetComponent<UIRoot>();
		main.iPadMainManager = manager;
		main.GenderSelectManager = gender;
		main.PCViewers = viewers;
		gender.PCViewers = viewers;
		manager.PCViewers = viewers;
		manager.PlayerStatic = stats;
		manager.MainMenu = menu;
		manager.PlayModeMenu = play;
		manager.LevelMenuManager = level;
		manager.ChallengeModeManager = challenge;
		manager.ContinueGameWindow = window;
		stats.ParentControl = manager;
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
		window.K2MainUIManger = manager;
	}

	// A menu's items: texts with the game's label control, in the order of the item ids.
	static GameObject[] Items(GameObject menu, params string[] names)
	{
		GameObject[] items = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
			items[i] = Label(names[i], menu).gameObject;
		return items;
	}

	// The page's system UI: a message box (title, text and a grid of buttons copied from a button prefab,
	// named by their index: "nclick 0" is the first) over a blocker.
	static NGUICommonSystemUI SystemUI(GameObject root)
	{
		GameObject system = Obj("SystemUI", root, typeof(NGUICommonSystemUI));
		GameObject boxObj = Obj("MessageBox", system, typeof(NGUIMessageBox));
		NGUIMessageBox box = boxObj.GetComponent<NGUIMessageBox>();
		box.TitleLabel = Obj("TitleLabel", boxObj, typeof(UILabel)).GetComponent<UILabel>();
		box.DescriptionLabel = Obj("DescriptionLabel", boxObj, typeof(UILabel)).GetComponent<UILabel>();
		GameObject buttonsObj = Obj("MessageButtons", boxObj, typeof(UIGrid), typeof(NGUIDynamicMenuBase), typeof(NGUIMessageBoxButtons));
		box.MessageButtons = buttonsObj.GetComponent<NGUIMessageBoxButtons>();
		box.MessageButtons.ParentControl = box;
		box.MessageButtons.DynamicMenu = buttonsObj.GetComponent<NGUIDynamicMenuBase>();
		GameObject button = EngineHost.Prefab("NGUI/Prefabs/MessageBoxButton");
		button.AddComponent<UILabel>();
		button.AddComponent<NGUIMessageBoxButton>().Label = button.GetComponent<UILabel>();
		buttonsObj.GetComponent<NGUIDynamicMenuBase>().MenuItemReference = button;
		NGUICommonSystemUI systemUI = system.GetComponent<NGUICommonSystemUI>();
		systemUI.MessageBox = box;
		return systemUI;
	}
}
