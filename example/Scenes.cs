// The start's scenes and prefabs (see Program.cs): the building helpers, the dispatch of a loaded scene to its
// builder, the logo, loading and title scenes and the title page's login panels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The scene being built: its objects stay inactive until all exist, then awake in this order, as the
	// scripts of a loaded Unity scene only awake once the whole scene is there.
	static List<GameObject> s_vBuilding = new List<GameObject>();
	static bool s_bModels;

	// ---- the scenes ----

	// After EngineHost.Init (which forgets the prefabs): the host builds each scene the code loads, and the
	// prefabs the engine's assets hold. The tests start the engine through this too.
	public static void Setup()
	{
		EngineHost.SceneCreator = CreateScene;
		s_bModels = false;
		LoginPrefabs();
		// The objects the game instantiates from a prefab when none lives: the billing object that LogoPage
		// and PredloadPage keep, and the fight's record that MainController and ScorePage keep.
		Inspector(EngineHost.Prefab("ScenePageData/LogoPage/AppStore").AddComponent<IAppStore>());
		Inspector(EngineHost.Prefab("ScenePageData/FightingHUD/FightingRecord").AddComponent<FightingRecord>());
	}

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
	public static T Inspector<T>(T script) where T : Component
	{
		if (!(script is MonoBehaviour))
			return script;
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(script) != null || f.IsInitOnly || f.IsNotSerialized)
				continue;
			if (f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D))
				f.SetValue(script, new Texture2D(0, 0));
			else if (f.FieldType == typeof(GUISkin))
				f.SetValue(script, new GUISkin());
			else if (f.FieldType == typeof(GUIStyle))
				f.SetValue(script, new GUIStyle());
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

	public static void CreateScene(string name)
	{
		if (!s_bModels && CommonData.m_pItemTable.m_mapEntry.Count > 0)
		{
			ModelPrefabs();
			ShopModelPrefabs();
			s_bModels = true;
		}
		if (name == "OBBLoader")
			Obj("OBBLoader", typeof(OBBLoader)).GetComponent<OBBLoader>().NextScene = "PredloadPage";
		else if (name == "PredloadPage")
			PredloadScene();
		else if (name == "LogoPage")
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
		else if (name == "ArenaPage_01")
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
			NewsScene();
		else if (name == "OptionPage")
			OptionScene();
		else if (name == "AchievementViewPage")
			AchievementScene();
		else if (name == "SuggestPage")
			Obj("TheMain", typeof(SuggestPage));
		else if (name == "Test")
			TestScene();
		else
			Console.WriteLine("(scene " + name + " holds no scripts)");    // "empty"

		foreach (GameObject go in s_vBuilding.ToArray())
			go.active = true;
		s_vBuilding.Clear();
	}

	// The logo, then the opening movie (MovieLogoPage), then LoginPage. "Logo" is where MNetDelegate sends
	// the bulletin reply. LogoPage.Start makes "GameCenter" itself (IGameCenter.Instance) and instantiates
	// the "AppStore" prefab (Setup) when no such object lives.
	static void LogoScene()
	{
		Obj("Logo", typeof(LogoPage), typeof(MovieLogoPage));
	}

	// The table patch and version check page. Its Start, as LogoPage's, instantiates the "AppStore" prefab
	// when no such object lives, and makes "GameCenter" itself.
	static void PredloadScene()
	{
		Obj("TheMain", typeof(PredloadPage));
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
	// (type into 3Account and 5Password, then "nclick Login(Clone) OnLogin"), the dialog's change-password
	// form ("nclick Login(Clone) OnChangePW", then ChangePW(Clone)/3Account, 5Password, 7NewPasswd,
	// 9ConfirmNewPasswd, 11Email and "nclick ChangePW(Clone) OnOK") and its sign-up form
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

		GameObject change = Panel("NGUI/Prefabs/ChangePW", "1TitleText", "2AccountText", "4PasswordText", "6NewPasswdText", "8ConfirmNewPasswdText",
			"10EmailText", "12OK", "13Cancel");
		Field(change, "3Account", "OnAccountInputSubmit");
		Field(change, "5Password", "OnPasswdInputSubmit");
		Field(change, "7NewPasswd", "OnNewPasswdInputSubmit");
		Field(change, "9ConfirmNewPasswd", "OnConfirmNewPasswdInputSubmit");
		Field(change, "11Email", "OnEmailInputSubmit");
		change.AddComponent<CChangePWUIController>();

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
}
