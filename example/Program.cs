// The start: plays the Unity host's part for the game. It sets the engine stand-in going, creates the
// script objects of each scene the code loads (only the game's own scripts, under the names and tags the
// code looks them up by; no art), then runs frames while reading commands from standard input. The prefabs the
// code loads are the host's too: the login panels rebuilt from the game's own scripts, blank placeholders for
// the models.
//
//   dotnet run --project example [-- persistentDataFolder]
//
// Commands: frames N | click X Y | nclick NAME [MESSAGE [SENDER]] | key KEYCODE | type TEXT | ls | scene | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

static class Program
{
	// The scene being built: its objects stay inactive until all exist, then awake in this order, as the
	// scripts of a loaded Unity scene only awake once the whole scene is there.
	static List<GameObject> s_vBuilding = new List<GameObject>();
	// The object NGUI has selected (the last one pressed); it gets the typed text, as NGUI's camera sends it.
	static GameObject s_selected;
	static bool s_bModels;

	static void Main(string[] args)
	{
		string sDataPath = args.Length > 0 ? args[0]
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameExample");
		EngineHost.Init(Path.Combine(AppContext.BaseDirectory, "Resources"), sDataPath, 1024, 768);
		EngineHost.SceneCreator = CreateScene;
		LoginPrefabs();

		// The first scene: OBBLoader (expansion check) and PredloadPage (table patch) both go on to it, and
		// LogoPage loads the tables itself on first use.
		Application.LoadLevel("LogoPage");

		string sLine;
		while ((sLine = Console.ReadLine()) != null)
		{
			if (!RunCommand(sLine.Trim()))
				return;
		}
		// No more input: run the game for a while (20 s), then quit.
		RunFrames(600);
		Quit();
	}

	// Frames at the device's pace (30 a second), so that web replies and the game's real-time fades keep step
	// with the game time.
	static void RunFrames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineHost.RunFrame();
			System.Threading.Thread.Sleep(33);
		}
	}

	static bool RunCommand(string sLine)
	{
		string[] words = sLine.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		string sArg = words.Length > 1 ? words[1] : string.Empty;
		string[] args = sArg.Split(' ', StringSplitOptions.RemoveEmptyEntries);

		switch (words[0])
		{
		case "frames":
			RunFrames(args.Length > 0 ? int.Parse(args[0]) : 1);
			break;
		case "click":
			// Pressed in the next frame, released in the one after.
			Input.QueueClick(new Vector2(float.Parse(args[0]), float.Parse(args[1])));
			EngineHost.RunFrames(2);
			break;
		case "nclick":
			// NGUI's OnClick to the object (pressing it selects it, as NGUI does). A second word names another
			// message, as the scene's button message components send to their target ("nclick LoginPage
			// OnStartGame"); a third names the button they send it from ("nclick MainMenu OnClick Shop").
			GameObject go = Find(args[0]);
			GameObject sender = args.Length > 2 ? Find(args[2]) : null;
			if (go == null)
				Console.WriteLine("no live object " + args[0]);
			else if (sender != null)
				go.SendMessage(args[1], sender, SendMessageOptions.DontRequireReceiver);
			else if (args.Length > 1)
				go.SendMessage(args[1], SendMessageOptions.DontRequireReceiver);
			else
			{
				if (s_selected != go)
				{
					if (s_selected != null)
						s_selected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					s_selected = go;
					go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
				}
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			EngineHost.RunFrame();
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), args[0], true);
			Input.SetKey(key, true);
			EngineHost.RunFrame();
			Input.SetKey(key, false);
			EngineHost.RunFrame();
			break;
		case "type":
			// To the focused IMGUI text field and to the selected NGUI input; "\n" is Enter (submits the input).
			sArg = sArg.Replace("\\n", "\n");
			Input.QueueText(sArg);
			if (s_selected != null)
				s_selected.SendMessage("OnInput", sArg, SendMessageOptions.DontRequireReceiver);
			EngineHost.RunFrame();
			break;
		case "ls":
			foreach (GameObject obj in SceneObjects())
				PrintObject(obj);
			break;
		case "scene":
			Console.WriteLine(Application.loadedLevelName);
			break;
		case "quit":
			Quit();
			return false;
		default:
			Console.WriteLine("commands: frames N | click X Y | nclick NAME [MESSAGE [SENDER]] | key KEYCODE | type TEXT | ls | scene | quit");
			break;
		}
		return true;
	}

	static void Quit()
	{
		// OnApplicationQuit to every script, then PlayerPrefs are saved.
		EngineHost.Quit();
	}

	// The live objects of the scene, without the parts of the prefabs the host built.
	static List<GameObject> SceneObjects()
	{
		List<GameObject> live = new List<GameObject>(EngineHost.LiveObjects);
		HashSet<GameObject> roots = new HashSet<GameObject>(live);
		return live.FindAll(go => roots.Contains(go.transform.root.gameObject));
	}

	// The newest active scene object of the name (a panel's copy rather than one left from before), or
	// the object at a path ("Login(Clone)/3Account").
	static GameObject Find(string name)
	{
		if (name.Contains('/'))
			return GameObject.Find(name);
		return SceneObjects().FindLast(go => go.name == name && go.active);
	}

	static void PrintObject(GameObject go)
	{
		string sLine = (go.transform.parent != null ? go.transform.parent.name + "/" : string.Empty) + go.name;
		if (go.tag != "Untagged")
			sLine += " [" + go.tag + "]";
		if (!go.active)
			sLine += " (inactive)";
		foreach (Component c in go.GetComponents(typeof(Component)))
		{
			if (c is Transform)
				continue;
			sLine += " " + c.GetType().Name;
			UILabel label = c as UILabel;
			if (label != null)
				sLine += "=\"" + label.text + "\"";
		}
		Console.WriteLine(sLine);
	}

	// ---- the scenes ----

	// A scene object with the game's scripts on it, added in order, their saved fields filled in
	// (Inspector). It stays inactive until the whole scene is built, so the inspector references set below
	// are in place before the scripts awake.
	static GameObject Obj(string name, GameObject parent, params Type[] scripts)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		if (parent != null)
			go.transform.parent = parent.transform;
		foreach (Type t in scripts)
		{
			Component c = go.AddComponent(t);
			if (c is MonoBehaviour)
				Inspector(c);
		}
		s_vBuilding.Add(go);
		return go;
	}

	static GameObject Obj(string name, params Type[] scripts)
	{
		return Obj(name, null, scripts);
	}

	static GameObject Tagged(string tag, GameObject go)
	{
		go.tag = tag;
		return go;
	}

	// An NGUI text with the game's label control on it (its inspector points the control at the text).
	static NGUIControlLabel Label(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent, typeof(UILabel), typeof(NGUIControlLabel));
		NGUIControlLabel label = go.GetComponent<NGUIControlLabel>();
		label.LabelReference = go.GetComponent<UILabel>();
		return label;
	}

	// What a scene's saved script fields hold: no list and no text is null (Unity saves them empty), and
	// the art the inspector points at (textures, GUI skins), whose sizes, styles and frames the code reads,
	// is a blank stand-in with no picture; a texture list gets ten blank frames.
	static T Inspector<T>(T script) where T : Component
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(script) != null || f.IsInitOnly || f.IsNotSerialized)
				continue;
			if (f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D))
				f.SetValue(script, new Texture2D(0, 0));
			else if (f.FieldType == typeof(GUISkin))
				f.SetValue(script, new GUISkin());
			else if (f.FieldType == typeof(string))
				f.SetValue(script, string.Empty);
			else if (f.FieldType == typeof(Texture[]))
			{
				Texture[] frames = new Texture[10];
				for (int i = 0; i < frames.Length; i++)
					frames[i] = new Texture2D(0, 0);
				f.SetValue(script, frames);
			}
			else if (f.FieldType.IsArray)
				f.SetValue(script, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		}
		return script;
	}

	// An IMGUI scroll menu, told apart from the others on its object by its inspector name.
	static void ScrollMenu(GameObject go, string sName)
	{
		Inspector(go.AddComponent<CUIScrollMenu>()).m_sName = sName;
	}

	static void CreateScene(string name)
	{
		if (!s_bModels && CommonData.m_pItemTable.m_mapEntry.Count > 0)
		{
			ModelPrefabs();
			s_bModels = true;
		}
		if (name == "LogoPage")
			LogoScene();
		else if (name == "LoginPage")
			LoginScene();
		else if (name == "LoadingPage")
			LoadingScene();
		else if (name == "NGUIMain")
			NGUIMainScene();
		else if (name == "MainPage")
			MainPageScene();
		else if (name.StartsWith("Fighting_") || name == "ZenFighting" || name == "Tutorial")
			FightScene();
		else if (name == "ShopPage")
			ShopScene();
		else if (name == "ArenaPage")
			ArenaScene();
		else if (name == "LevelPage")
			LevelScene();
		else if (name == "FriendPage")
			FriendScene(typeof(FriendPage));
		else if (name == "HelpPage")
			FriendScene(typeof(HelpPage));
		else if (name == "ScorePage")
			ScoreScene();
		else if (name == "QuestPage")
			QuestScene();
		else if (name == "NewsPage")
			Page(typeof(NewsPage));
		else if (name == "OptionPage")
			OptionScene();
		else if (name == "AchievementViewPage")
			AchievementScene();
		else if (name == "SuggestPage")
			Obj("TheMain", typeof(SuggestPage));
		else
			Console.WriteLine("(scene " + name + " holds no scripts)");    // "empty", and the debug "Test"

		foreach (GameObject go in s_vBuilding.ToArray())
			go.active = true;
		s_vBuilding.Clear();
	}

	// The logo, then the opening movie (MovieLogoPage), then LoginPage. "Logo" is where MNetDelegate sends
	// the bulletin reply. LogoPage.Start makes "GameCenter" itself (IGameCenter.Instance) and instantiates
	// the "AppStore" prefab when no such object lives; the prefab isn't here, so its object is made once.
	static void LogoScene()
	{
		if (GameObject.Find("AppStore") == null)
			Obj("AppStore", typeof(IAppStore));
		Obj("Logo", typeof(LogoPage), typeof(MovieLogoPage));
	}

	// The loading screen with tips; LoadingPage.Start plays its sound at the "Camera" object.
	static void LoadingScene()
	{
		Obj("Camera", typeof(Camera));
		Obj("TheMain", typeof(LoadingPage));
	}

	// The title page: an NGUI root holding the page controller and the labels it finds by name, and the
	// "UILocalizer" that pushes the captions to every root at Start (the login dialogs find it by name).
	// Its buttons call the controller through NGUI's button messages: "nclick LoginPage OnStartGame",
	// "OnLogin", "OnMoreGame", "OnReport", "OnPlayerInfo".
	static void LoginScene()
	{
		Obj("UILocalizer", typeof(K2UIControlLocalization), typeof(NGUIControlLocalizer));
		GameObject root = Obj("UI Root", typeof(UIRoot), typeof(NGUIControlRoot));
		GameObject page = Obj("LoginPage", root, typeof(CLoginPageUIController));
		foreach (string sLabel in new string[] { "3Start", "5Login", "6MoreGame", "13Report", "7BlackWarning", "8Warning" })
			Label(sLabel, page);
		Obj("BlackText", page.transform.Find("6MoreGame").gameObject, typeof(UILabel));
		Obj("3Text", page.transform.Find("5Login").gameObject);
		Obj("12LoginNode", page);
	}

	// The NGUI main menu: K2UIMain on the UI root picks the tablet layout (1024x768) and shows the gender
	// select (which hides the lobby viewers; "nclick GenderSelect SelectMale" or SelectFemale chooses) or,
	// with a gender saved, the lobby; the page manager finds or makes "MainPlayer" itself. "PlayerStatic"
	// (found by the login reward) shows the player's money; the main menu's items are its buttons
	// ("nclick MainMenu OnClick Shop").
	static void NGUIMainScene()
	{
		Obj("UILocalizer", typeof(K2UIControlLocalization), typeof(NGUIControlLocalizer));
		GameObject root = Obj("UI Root", typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2UIMain));
		GameObject viewersObj = Obj("PCViewers", root, typeof(K2UIPCViewers));
		K2UIPCViewers viewers = viewersObj.GetComponent<K2UIPCViewers>();
		viewers.HumanModel = Obj("HumanModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		viewers.RobotModel = Obj("RobotModel", viewersObj, typeof(K2UIPCTransformControl)).GetComponent<K2UIPCTransformControl>();
		iOSUIK2MainPageUIManager manager = Obj("iPadMainManager", root, typeof(iOSUIK2MainPageUIManager)).GetComponent<iOSUIK2MainPageUIManager>();
		GameObject genderObj = Obj("GenderSelect", root, typeof(K2UIGenderSelectManager));
		K2UIGenderSelectManager gender = genderObj.GetComponent<K2UIGenderSelectManager>();
		gender.GenderSelect = Obj("Genders", genderObj, typeof(K2UIGenderSelect)).GetComponent<K2UIGenderSelect>();
		GameObject statics = Obj("PlayerStatic", root, typeof(iOSUIPlayerStatic));
		iOSUIPlayerStatic stats = statics.GetComponent<iOSUIPlayerStatic>();
		stats.CoinLabel = Obj("CoinLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.DiamondLabel = Obj("DiamondLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.LevelLabel = Obj("LevelLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		stats.FameLabel = Obj("FameLabel", statics, typeof(UILabel)).GetComponent<UILabel>();
		GameObject menuObj = Obj("MainMenu", root, typeof(iOSUIMainMenu));
		iOSUIMainMenu menu = menuObj.GetComponent<iOSUIMainMenu>();
		menu.Menu = menuObj.GetComponent<NGUIMenuBase>();
		menu.Menu.Items = new GameObject[5];
		string[] items = { "Play", "Shop", "Friend", "Achievement", "Option" };     // in the order of the item ids
		for (int i = 0; i < items.Length; i++)
			menu.Menu.Items[i] = Label(items[i], menuObj).gameObject;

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
		menu.K2MainUIManager = manager;
	}

	// The old orbit main page ("TheMain" is found by LevelMenu and MNetDelegate); its stations are the
	// objects MainPage looks up by name, placed on a path of control points named by number.
	static void MainPageScene()
	{
		Tagged("MainCamera", Obj("Main Camera", typeof(Camera)));
		Obj("mainpage_fire");
		// The stations are particle icons; their renderer's second material is tinted, the third is the lock.
		GameObject[] stations = { Obj("2.1_LevelPage_01"), Obj("2.2_ArenaPage_01"), Obj("2.5_Continue") };
		foreach (GameObject station in stations)
			station.AddComponent<ParticleRenderer>().materials = new Material[] { new Material(), new Material(), new Material() };
		GameObject points = Obj("ControlPoints");
		foreach (string sPoint in new string[] { "1", "2", "3" })
			Obj(sPoint, points);
		GameObject levelMenu = Obj("LevelMenu");
		ScrollMenu(levelMenu, "Onslaught");
		Inspector(levelMenu.AddComponent<LevelMenu>());
		GameObject go = Obj("TheMain", typeof(CUIOrbitMenu), typeof(MainPage), typeof(MainPageMenu));

		// Inspector references MainPage.Awake/Start use: the pop-up menu's three marker objects and the
		// horizontal orbit menu's path and stations.
		MainPage page = go.GetComponent<MainPage>();
		page.m_objCurrentPos = Obj("CurrentPos", go);
		page.m_objHidePos = Obj("HidePos", go);
		page.m_objShowPos = Obj("ShowPos", go);
		CUIOrbitMenu orbit = go.GetComponent<CUIOrbitMenu>();
		orbit.ControlPoints = points;
		orbit.Station = stations;
		orbit.StationToCP = new int[] { 1, 2, 3 };
		// The skin's bottom-bar buttons are sized by their background pictures.
		foreach (string sStyle in new string[] { "ShopBtn", "EventBtn", "OptionBtn", "MoreGamesBtn" })
			page.m_Skin.GetStyle(sStyle).normal.background = new Texture2D(0, 0);
	}

	// A fight: the main controller (tag "main_control", found by name too), the HUD root (K2HUD_Main with
	// its "ShopPanel"), the pause and HUD controllers, the monster arrow and wave-clear HUDs, the path
	// finders and the camera. MainController instantiates the "FightingRecord" prefab when no record is
	// kept from before; the prefab isn't here, so its object is made then.
	static void FightScene()
	{
		// SmoothFollow is declared without "public", so it is named through the game's assembly.
		Tagged("MainCamera", Obj("Main Camera", typeof(Camera), typeof(MainController).Assembly.GetType("SmoothFollow")));
		if (GameObject.Find("FightingRecord") == null)
			Obj("FightingRecord", typeof(FightingRecord));
		Obj("PathFind", typeof(PathFinder));
		Obj("FlyPathFind", typeof(PathFinder));
		Obj("PauseController", typeof(PauseController));
		Obj("Controller", typeof(HUDController));
		Obj("HUDTip", typeof(HUDTip));
		// The wave-clear banner draws its two digits in two rects.
		Obj("HUDWaveClear", typeof(HUDWaveClear)).GetComponent<HUDWaveClear>().waveNumberRect = new Rect[2];
		GameObject hud = Obj("HUD", typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2HUD_Main));
		Obj("ShopPanel", hud);
		// The HUD's parts, inspector references of K2HUD_Main: the top-right stage and reward texts (used
		// without a check), the player's stats with the kill count, the pad of attack and item buttons.
		K2HUD_Main main = hud.GetComponent<K2HUD_Main>();
		GameObject tr = Obj("HUD_TR", hud, typeof(K2HUD_TR));
		main.HUD_TR = tr.GetComponent<K2HUD_TR>();
		main.HUD_TR.StageInfoLabel = Label("StageInfo", tr);
		main.HUD_TR.CoinBonusLabel = Label("CoinBonus", tr);
		GameObject stats = Obj("PlayerStats", hud, typeof(K2HUD_PlayerStats));
		main.PlayerStats = stats.GetComponent<K2HUD_PlayerStats>();
		main.PlayerStats.KillCountLabel = Obj("KillCount", stats, typeof(UILabel)).GetComponent<UILabel>();
		main.MainPad = Obj("MainPad", hud, typeof(K2HUD_MainPad)).GetComponent<K2HUD_MainPad>();
		Tagged("main_control", Obj("MainController", typeof(DestroyController), typeof(MainController)));
	}

	// IMGUI pages: the page's scripts on "TheMain", the player's bar on "PlayerHUD".
	static GameObject Page(params Type[] scripts)
	{
		Obj("PlayerHUD", typeof(MPlayerHUD));
		return Obj("TheMain", scripts);
	}

	// Pages that show the player through the viewer cameras they find by name.
	static GameObject PageWithViewers(Type page)
	{
		Obj("PCViewerCamera", typeof(Camera), typeof(MPlayerViewer));
		Obj("PCSFXViewerCamera", typeof(Camera), typeof(MPlayerViewer));
		return Page(page);
	}

	static void ShopScene()
	{
		Obj("ScrollPoint", typeof(ScrollPoints));
		Obj("ScrollPointMarket", typeof(ScrollPoints));
		Obj("TypeScrollMenu", typeof(CUIScrollMenu));
		Obj("ShopScrollMenu", typeof(CUIScrollMenu));
		Obj("ShopScrollMenuMarket", typeof(CUIScrollMenu));
		Obj("ShowcaseBoard", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBoardMarket", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBuyItem", typeof(StoreShowcaseBoard));
		Obj("ShowcaseBuyItemMarket", typeof(StoreShowcaseBoard));
		Obj("AchievementPushToast", typeof(AchievementPushToast));
		Inspector(PageWithViewers(typeof(StorePage)).AddComponent<StoreShowcase>());
	}

	// ArenaPage sets the textures of the "_BG", "_Stela" and arrow GUITextures.
	static void ArenaScene()
	{
		foreach (string sName in new string[] { "_BG", "_Stela", "k10_p07", "k10_p08" })
			Obj(sName, typeof(GUITexture));
		Inspector(PageWithViewers(typeof(ArenaPage)).AddComponent<ArenaShowcase>());
	}

	// LevelPage tells its two scroll menus apart by name.
	static void LevelScene()
	{
		GameObject go = PageWithViewers(typeof(LevelPage));
		ScrollMenu(go, "Onslaught");
		ScrollMenu(go, "Stage");
	}

	static void FriendScene(Type page)
	{
		Obj("ScrollPoint", typeof(ScrollPoints));
		Obj("FriendScrollMenu", typeof(CUIScrollMenu));
		Obj("TypeScrollMenu", typeof(CUIScrollMenu));
		PageWithViewers(page);
	}

	// The fight's record is kept from the fight; ScorePage instantiates its prefab when there is none.
	static void ScoreScene()
	{
		if (GameObject.Find("FightingRecord") == null)
			Obj("FightingRecord", typeof(FightingRecord));
		Page(typeof(ScorePage));
	}

	static void QuestScene()
	{
		foreach (string sName in new string[] { "QuestInfo", "RewardInfo", "TitleBox" })
			Obj(sName);
		Page(typeof(QuestPage));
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

	static void AchievementScene()
	{
		Obj("Background", typeof(GUITexture));
		Obj("Gear", typeof(GUITexture));
		Obj("LeftScrollMenu", typeof(CUIScrollMenu));
		Obj("AchievementPushToast", typeof(AchievementPushToast));
		// AchievementView uses the scroll points, tool bar and info panel on its own object.
		Page(typeof(ScrollPoints), typeof(KUIToolBar), typeof(UIAchevementInfo), typeof(AchievementView));
	}

	// ---- the prefabs ----

	// A panel prefab of the login scene: NGUI texts with the game's label control under the names its
	// controller finds them by.
	static GameObject Panel(string path, params string[] labels)
	{
		GameObject panel = EngineHost.Prefab(path);
		foreach (string sLabel in labels)
			Part(panel, sLabel, typeof(UILabel), typeof(NGUIControlLabel)).GetComponent<NGUIControlLabel>().LabelReference = panel.transform.Find(sLabel).GetComponent<UILabel>();
		return panel;
	}

	static GameObject Part(GameObject parent, string name, params Type[] scripts)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in scripts)
			go.AddComponent(t);
		return go;
	}

	// An NGUI input (with its text, label control and frame sprite) telling the panel of each submit.
	static void Field(GameObject panel, string name, string sSubmit)
	{
		GameObject go = Part(panel, name, typeof(UILabel), typeof(NGUIControlLabel), typeof(UIInput));
		go.GetComponent<NGUIControlLabel>().LabelReference = go.GetComponent<UILabel>();
		go.GetComponent<UIInput>().eventReceiver = panel;
		go.GetComponent<UIInput>().functionName = sSubmit;
		Part(go, "Background", typeof(UISlicedSprite));
	}

	// A checkbox on the panel's text, telling the panel of each change.
	static void Checkbox(GameObject panel, string name, string sMessage)
	{
		UICheckbox box = panel.transform.Find(name).gameObject.AddComponent<UICheckbox>();
		box.eventReceiver = panel;
		box.functionName = sMessage;
		box.startsChecked = false;
	}

	// The title page's login menu ("nclick LoginMain(Clone) OnLogin" or OnFastCreate), its login dialog
	// (type into 3Account and 5Password, then "nclick Login(Clone) OnLogin") and its sign-up form
	// (3Account, 5Password, 7ConfirmPasswd, 9Nickname, each typed with \n at the end; then
	// "nclick FastCreateAccount(Clone) OnOK"), with the form's check marks.
	static void LoginPrefabs()
	{
		GameObject menu = Panel("NGUI/Prefabs/LoginMain", "1TitleText", "2DescText", "3Login", "4FastCreate");
		Part(menu, "6DialogNode");
		menu.AddComponent<CLoginMainUIController>();

		GameObject login = Panel("NGUI/Prefabs/Login", "1TitleText", "2AccountText", "4PasswordText", "6AutoLogin", "7ForgetPW", "8ChangePW", "9Login");
		Field(login, "3Account", "OnAccountInputSubmit");
		Field(login, "5Password", "OnPasswdInputSubmit");
		Checkbox(login, "6AutoLogin", "OnAutoLoginActivate");
		login.AddComponent<CLoginUIController>();

		GameObject form = Panel("NGUI/Prefabs/FastCreateAccount", "1TitleText", "2AccountText", "4PasswordText", "6ConfirmPasswdText", "8NicknameText",
			"10AgreeRule", "11OK", "13GameContract", "14MemberContract");
		form.transform.Find("11OK").gameObject.AddComponent<UIImageButton>();
		Checkbox(form, "10AgreeRule", "OnAgreeRuleActivate");
		foreach (string sMark in new string[] { "15CheckAccount", "16CheckPasswd", "17CheckConfirmPasswd", "18CheckNickname" })
			Part(form, sMark);
		Field(form, "3Account", "OnAccountInputSubmit");
		Field(form, "5Password", "OnPasswdInputSubmit");
		Field(form, "7ConfirmPasswd", "OnConfirmPasswdInputSubmit");
		Field(form, "9Nickname", "OnNicknameInputSubmit");
		form.AddComponent<CFastCreateAccountUIController>();
		EngineHost.Prefab("NGUI/Prefabs/CheckOK");
		EngineHost.Prefab("NGUI/Prefabs/CheckFail");
	}

	// The models (art that isn't here) as blank placeholders, once the tables are loaded: the player's base
	// models with the scripts the code finds on them (the fight's also move), the parts CPlayer builds from
	// the item table, in each folder it picks by slot and weapon, the monsters (which take their attributes
	// from the monster table) and the items and gears dropped in a fight.
	static void ModelPrefabs()
	{
		foreach (string sBase in new string[] { "human_base_shop", "robot_base_shop" })
			EngineHost.Prefab("PC/Base/" + sBase).AddComponent<CCharacterAttr>();
		foreach (string sBase in new string[] { "human_base", "human_base_skean", "human_base_hammer", "human_base_bow", "robot_base", "robot_base_sword", "robot_base_knife", "robot_base_gun" })
		{
			GameObject model = EngineHost.Prefab("PC/Base/" + sBase);
			model.AddComponent<CCharacterAttr>();
			model.AddComponent<SuperCharController>();
		}
		foreach (ItemTableEntry item in CommonData.m_pItemTable.m_mapEntry.Values)
		{
			foreach (string sName in new string[] { item.m_sModelName, item.m_sFemaleModelName })
			{
				if (sName.Length < 7)
					continue;
				foreach (string sFolder in new string[] { sName.Substring(0, 7), sName.Substring(0, 4), "weapon/skean", "weapon/hammer", "weapon/bow", "weapon/sword", "weapon/knife", "weapon/gun" })
					EngineHost.Prefab("PC/" + sFolder + "/" + sName);
			}
			EngineHost.Prefab("SceneObject/" + item.m_sModelName);
		}
		// A monster: its attributes, AI, movement and animation scripts; the animation plays its sounds on a
		// copy of a sound-player prefab.
		GameObject sound = EngineHost.Prefab("blank_sound");
		sound.AddComponent<PlaySound>().audioSource = sound.AddComponent<AudioSource>();
		Assembly game = typeof(MainController).Assembly;
		foreach (CMonsterEntry monster in CommonData.m_pMonsterTable.m_mapEntry.Values)
		{
			if (Resources.Load(monster.m_sModel) != null)
				continue;
			GameObject model = EngineHost.Prefab(monster.m_sModel);
			model.AddComponent<Animation>();
			Part(model, "APControl");
			model.AddComponent<CCharacterAttr>();
			model.AddComponent<NPCController>();
			model.AddComponent(game.GetType("NPCWalkAround"));
			if (monster.m_sModel.StartsWith("Monster/"))
				model.AddComponent<NPCAI>();     // a monster thinks; a scene object (a barrel) doesn't
			((AnimationHandler)model.AddComponent(game.GetType("NPCAnimation"))).audioSource = sound.GetComponent<AudioSource>();
		}
		foreach (CGearEntry gear in CommonData.m_pGearTable.m_mapEntry.Values)
			EngineHost.Prefab(gear.m_sModelName);
	}
}
