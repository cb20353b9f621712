using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 5, 6, 7: register, log in / auto-login / log out, change the password, through the login panels.
public class AccountTests
{
	[Fact]
	public void RegisterOnTheLoginPanelLogsInAsTheNewCharacter()
	{
		Acct.Start();
		var a = Acct.New();
		Assert.True(CUILogin.Popup());
		EngineHost.RunFrames(2);

		// Group offset (107,-33): "create account", the account (an e-mail), password, again, nickname, confirm.
		Acct.Click(400, 400);
		Acct.ClickType(440, 130, a.Name);
		Acct.ClickType(440, 170, a.Password);
		Acct.ClickType(440, 210, a.Password);
		Acct.ClickType(440, 250, a.Nick);
		Acct.Click(350, 380);

		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Assert.Equal(a.Nick, CAccount.characterName);
		Assert.Equal(a.Name, CAccount.account);
		Acct.LogOut();
	}

	// The title page's login button, "fast create" on the login menu, the form filled in field by field.
	[Fact]
	public void FastCreateFromTheTitlePageRegistersAndLogsIn()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.LoginPrefabs();
		GameObject page = Acct.TitlePage();
		EngineHost.RunFrames(2);

		page.SendMessage("OnLogin");
		GameObject menu = page.transform.Find("12LoginNode").GetChild(0).gameObject;
		menu.SendMessage("OnFastCreate");
		GameObject form = menu.transform.Find("6DialogNode").GetChild(0).gameObject;
		EngineHost.RunFrame();
		form.SendMessage("OnAgreeRuleActivate", true);
		Acct.Type(form, "3Account", a.Name + "\n");
		Acct.Type(form, "5Password", a.Password + "\n");
		Acct.Type(form, "7ConfirmPasswd", a.Password + "\n");
		Acct.Type(form, "9Nickname", a.Nick + "\n");
		form.SendMessage("OnOK");

		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Assert.Equal(a.Nick, CAccount.characterName);
		EngineHost.RunFrame();
		Assert.False(form);
		Assert.Equal(a.Nick, page.transform.Find("5Login").GetComponent<UILabel>().text);
		Acct.LogOut();
	}

	// A sign-up or password form that closes stops hearing the account, as the login dialog does; else every
	// later account message shows once more for each form closed before.
	[Fact]
	public void ClosedAccountFormsStopHearingTheAccount()
	{
		Acct.Start();
		var handlers = (System.Collections.IList)typeof(CAccount).GetField("m_fnEventHandlerList",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Application.LoadLevel("LoginPage");
		EngineHost.RunFrames(3);
		GameObject.Find("LoginPage").SendMessage("OnLogin");
		GameObject.Find("LoginMain(Clone)").SendMessage("OnFastCreate");
		EngineHost.RunFrame();
		int iOpen = handlers.Count;
		GameObject.Find("FastCreateAccount(Clone)").SendMessage("OnCancel");
		EngineHost.RunFrame();
		Assert.Equal(iOpen - 1, handlers.Count);

		GameObject form = Acct.ChangePasswordForm();
		int iWithForm = handlers.Count;
		form.SendMessage("OnCancel");
		EngineHost.RunFrame();
		Assert.Equal(iWithForm - 1, handlers.Count);
	}

	[Fact]
	public void RegisterIsRefusedForABadAccountAMismatchOrATakenName()
	{
		Acct.Start();
		var a = Acct.New();
		var events = Acct.Listen();

		// Not an e-mail: refused before any request.
		CWebAPI.Register("plainname", a.Nick, a.Password, a.Password, string.Empty);
		Assert.Equal(CAccount.eState.none, CAccount.state);
		Assert.Equal(CommonData.UIContent(170018), events.Last(CAccount.eEvent.RegisterFail));

		CWebAPI.Register(a.Name, a.Nick, a.Password, a.Password + "x", a.Name);
		Assert.True(TestHost.RunUntil(() => events.Count == 2));
		Assert.Equal(CommonData.UIContent(170032), events.Last(CAccount.eEvent.RegisterFail));

		Acct.Register(a);
		Acct.LogOut();
		CWebAPI.Register(a.Name, a.Nick + "2", a.Password, a.Password, a.Name);
		Assert.True(TestHost.RunUntil(() => events.Last(CAccount.eEvent.RegisterFail) == CommonData.UIContent(170007)));
		Assert.False(CAccount.isLoggedIn);
		events.Stop();
	}

	[Fact]
	public void LogInOnTheLoginDialogThenLogOut()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		Acct.LogOut();

		GameObject dlg = Acct.LoginDialog();
		Acct.Type(dlg, "3Account", a.Name);
		Acct.Type(dlg, "5Password", a.Password);
		dlg.SendMessage("OnLogin");

		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Assert.Equal(a.Nick, CAccount.characterName);
		EngineHost.RunFrame();
		Assert.False(dlg);

		CWebAPI.Logout();
		Assert.False(CAccount.isLoggedIn);
		Assert.Equal(string.Empty, CAccount.account);
	}

	[Fact]
	public void LoginDialogRefusesAWrongPasswordAndSendsNothingForAnEmptyField()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		Acct.LogOut();

		GameObject dlg = Acct.LoginDialog();
		Acct.Type(dlg, "3Account", a.Name);
		dlg.SendMessage("OnLogin");
		Assert.Equal(CAccount.eState.none, CAccount.state);

		Acct.Type(dlg, "5Password", a.Password + "x");
		dlg.SendMessage("OnLogin");
		Assert.Equal(CAccount.eState.authing, CAccount.state);
		Assert.True(TestHost.RunUntil(() => CAccount.state == CAccount.eState.none));
		Assert.False(CAccount.isLoggedIn);
		Assert.Equal(string.Empty, Acct.Field(dlg, "5Password").text);
		Assert.True(dlg);
	}

	[Fact]
	public void AutoLoginOnTheTitlePageAfterARestart()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		Acct.LogOut();

		GameObject dlg = Acct.LoginDialog();
		Acct.Type(dlg, "3Account", a.Name);
		Acct.Type(dlg, "5Password", a.Password);
		dlg.SendMessage("OnAutoLoginActivate", true);
		dlg.SendMessage("OnLogin");
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));

		// The application quits logged in, then the title page comes up again.
		EngineHost.Quit();
		CWebRequestManager.isAsyncMode = true;
		Assert.False(CAccount.isLoggedIn);
		GameObject page = Acct.TitlePage();
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		EngineHost.RunFrame();
		Assert.Equal(a.Nick, page.transform.Find("5Login").GetComponent<UILabel>().text);
		Acct.LogOut();
		Assert.False(CAccount.autoLogin);
	}

	[Fact]
	public void ChangePasswordThenLogInWithTheNewOne()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		Acct.LogOut();

		GameObject form = Acct.ChangePasswordForm();
		Acct.Type(form, "3Account", a.Name);
		Acct.Type(form, "5Password", a.Password);
		Acct.Type(form, "7NewPasswd", "new" + a.Password);
		Acct.Type(form, "9ConfirmNewPasswd", "new" + a.Password);
		Acct.Type(form, "11Email", a.Name);
		form.SendMessage("OnOK");

		Assert.True(TestHost.RunUntil(() => !form));
		Assert.True(CAccount.Authenticate(a.Name, a.Password));
		Assert.True(TestHost.RunUntil(() => CAccount.state == CAccount.eState.none));
		Assert.False(CAccount.isLoggedIn);
		Assert.True(CAccount.Authenticate(a.Name, "new" + a.Password));
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Acct.LogOut();
	}

	[Fact]
	public void ChangePasswordRefusesAnEmptyFieldAndAWrongOldPassword()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		Acct.LogOut();
		var events = Acct.Listen();

		GameObject form = Acct.ChangePasswordForm();
		Acct.Type(form, "3Account", a.Name);
		Acct.Type(form, "5Password", "wrong" + a.Password);
		Acct.Type(form, "7NewPasswd", "new" + a.Password);
		Acct.Type(form, "9ConfirmNewPasswd", "new" + a.Password);
		form.SendMessage("OnOK");
		Assert.Equal(CAccount.eState.none, CAccount.state);
		Assert.Equal(0, events.Count);

		Acct.Type(form, "11Email", a.Name);
		form.SendMessage("OnOK");
		Assert.Equal(CAccount.eState.reset_password, CAccount.state);
		Assert.True(TestHost.RunUntil(() => events.Count == 1));
		Assert.NotNull(events.Last(CAccount.eEvent.ResetPasswordFail));
		Assert.Equal(string.Empty, Acct.Field(form, "7NewPasswd").text);
		Assert.True(form);
		events.Stop();

		Assert.True(CAccount.Authenticate(a.Name, a.Password));
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Acct.LogOut();
	}

	// Job 23: in the lobby, the player bar's reward button opens the login reward; today's login day
	// (from the server) makes the day-1 reward claimable once, and the bar shows the new silver.
	[Fact]
	public void DailyLoginRewardIsClaimedOnceForTheLoginDay()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		MPlayerPrefab.SetInt("PC_Gender", 1);
		Application.LoadLevel("NGUIMain");
		TestHost.RunUntil(() => false, 3);
		CMainPlayer pc = GameObject.Find("iPadMainManager").GetComponent<iOSUIK2MainPageUIManager>().m_PC;
		int iSilver = pc.Silver;

		// Day 1 is the first row of the reward list (frame 140,160): 100 silver.
		GameObject.Find("PlayerStatic").SendMessage("OpenLoginReward");
		Assert.True(Acct.ClickUntil(150, 170, () => pc.Silver != iSilver));
		Assert.Equal(iSilver + 100, pc.Silver);
		Assert.Equal(1, MPlayerPrefab.GetInt("LoginRewardReceived1", 0));

		// The reward prompt is closed (it takes clicks after 2 s), then the row is clicked again: nothing more.
		Assert.True(Acct.ClickUntil(512, 700, () => !CUIPrompt.IsActive, 400));
		Acct.ClickUntil(150, 170, () => false, 3);
		Assert.Equal(iSilver + 100, pc.Silver);
		GameObject.Find("PlayerStatic").SendMessage("OnBackButtonClick");
		Assert.Equal((iSilver + 100).ToString(), GameObject.Find("CoinLabel").GetComponent<UILabel>().text);
		Acct.LogOut();
	}

	// Job 25: the news reaches a player who is not logged in.
	[Fact]
	public void NewsPopsUpAsABulletin()
	{
		Acct.Start();
		CommonData.DownloadBulletin = true;
		CBulltinSystem.Instance.News();
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsPoping()));
		Assert.False(CommonData.DownloadBulletin);
	}

	// Job 27: a web service call syncs the server time and its answer is read set by set, row by row.
	[Fact]
	public void WebServiceAnswerSyncsTimeAndIsReadSetBySet()
	{
		Acct.Start();
		var b = Acct.New();
		Acct.Register(b);
		string sFriendID = CAccount.characterID;
		Acct.LogOut();
		var a = Acct.New();
		Acct.Register(a);

		CWebServiceResult result = null;
		CWebAPI.InviteFriend(sFriendID, r => CWebAPI.GetContactList(r2 => result = r2));
		Assert.True(TestHost.RunUntil(() => result != null));
		Assert.True(CWebService.isTimeSynced);
		Assert.InRange((CWebService.serverTime - DateTime.Now).TotalSeconds, -60, 60);

		// Friends (none), invitees (b), inviters (none).
		DBResultSet rs = result.dbResultSet;
		Assert.Equal(3, rs.ResultCount());
		Assert.False(rs.FetchRow());
		Assert.True(rs.HasMoreResult());
		Assert.True(rs.FetchRow());
		Assert.Equal(b.Nick, rs.GetField<string>("CharacterName"));
		Assert.Equal(sFriendID, rs.GetField<string>(0));
		Assert.False(rs.FetchRow());
		Assert.True(rs.HasMoreResult());
		Assert.False(rs.FetchRow());
		Assert.False(rs.HasMoreResult());
		Acct.LogOut();
	}

	// Job 27: once the server asks for a newer version, the player is logged out and nothing more is sent.
	[Fact]
	public void VersionGateLogsOutAndStopsRequests()
	{
		Acct.Start();
		var a = Acct.New();
		Acct.Register(a);
		var required = typeof(CWebService).GetField("m_versionRequired", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		object old = required.GetValue(null);
		try
		{
			TestHost.Server.RequiredVersion = "9.0.0";
			CWebServiceResult result = null;
			CWebAPI.GetLoginDays(r => result = r);
			Assert.True(TestHost.RunUntil(() => result != null));
			Assert.True(CWebService.isNewVersionRequired);
			Assert.Equal("9.0.0", CWebService.versionRequired);
			Assert.False(CAccount.isLoggedIn);
			Assert.False(CWebService.CheckVersion(false));

			// Answered at once, without the server, even after the server lets old versions in again.
			TestHost.Server.RequiredVersion = null;
			result = null;
			CWebService.Request("Announcement.php", null, r => result = r);
			Assert.Equal("9.0.0", result.jsonValue.Get<string>("VersionRequired"));
		}
		finally
		{
			TestHost.Server.RequiredVersion = null;
			required.SetValue(null, old);
		}
	}
}

// Accounts for the tests and the login panels built as their prefabs hold them: the controller on the
// dialog's root, a label (or an input) child for each name the controller looks up.
static class Acct
{
	public class Info
	{
		public string Name, Nick, Password;
	}

	public class Events
	{
		public List<KeyValuePair<CAccount.eEvent, object>> List = new List<KeyValuePair<CAccount.eEvent, object>>();
		public Action<CAccount.eEvent, object> Handler;
		public int Count { get { return List.Count; } }

		public string Last(CAccount.eEvent e)
		{
			for (int i = List.Count - 1; i >= 0; i--)
			{
				if (List[i].Key == e) { return (string)List[i].Value; }
			}
			return null;
		}

		public void Stop()
		{
			CAccount.RemoveEventHandler(Handler);
		}
	}

	// A fresh engine, logged out.
	public static void Start()
	{
		TestHost.Start();
		if (CAccount.isLoggedIn)
		{
			LogOut();
		}
		// As on a fresh device: no earlier player (logging in as another one asks for a restart).
		MPlayerPrefab.SetStringUnique("CurrentPlayer", string.Empty);
		if (CUICheckDialog.IsPoping())
		{
			CUICheckDialog.Close();
			Assert.True(TestHost.RunUntil(() => !CUICheckDialog.IsPoping()));
		}
	}

	public static Info New()
	{
		string id = Guid.NewGuid().ToString("N").Substring(0, 8);
		return new Info { Name = "a" + id + "@t.io", Nick = "n" + id, Password = "pw" + id };
	}

	public static Events Listen()
	{
		var events = new Events();
		events.Handler = (e, o) => events.List.Add(new KeyValuePair<CAccount.eEvent, object>(e, o));
		CAccount.AddEventHandler(events.Handler);
		return events;
	}

	// Registers (which logs in with the new account).
	public static void Register(Info a)
	{
		CWebAPI.Register(a.Name, a.Nick, a.Password, a.Password, a.Name);
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn), "register " + a.Name);
	}

	public static void LogOut()
	{
		CWebAPI.Logout();
		TestHost.RunUntil(() => CAccount.state == CAccount.eState.none, 10);
	}

	public static void Click(float x, float y)
	{
		Input.QueueClick(new Vector2(x, y));
		EngineHost.RunFrames(2);
	}

	// Clicks at the point until the condition holds (each click takes two frames).
	public static bool ClickUntil(float x, float y, Func<bool> condition, int maxClicks = 200)
	{
		for (int i = 0; i < maxClicks && !condition(); i++)
		{
			Click(x, y);
			System.Threading.Thread.Sleep(10);
		}
		return condition();
	}

	public static void ClickType(float x, float y, string text)
	{
		Input.QueueClick(new Vector2(x, y));
		Input.QueueText(text);
		EngineHost.RunFrames(2);
	}

	public static UIInput Field(GameObject dlg, string name)
	{
		return dlg.transform.Find(name).GetComponent<UIInput>();
	}

	// Typed into the field as NGUI does: the click selects it, then the text comes in.
	public static void Type(GameObject dlg, string name, string text)
	{
		GameObject field = dlg.transform.Find(name).gameObject;
		field.SendMessage("OnClick");
		field.SendMessage("OnInput", text);
	}

	static GameObject Child(GameObject parent, string name, bool bInput)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<UILabel>();
		go.AddComponent<NGUIControlLabel>();
		if (bInput)
		{
			go.AddComponent<UIInput>();
			var frame = new GameObject("Background");
			frame.transform.parent = go.transform;
			frame.AddComponent<UISlicedSprite>();
		}
		return go;
	}

	// The object the login dialogs find by name at Start.
	static void Localizer()
	{
		if (GameObject.Find("UILocalizer") == null)
		{
			var loc = new GameObject("UILocalizer");
			loc.AddComponent<K2UIControlLocalization>();
			loc.AddComponent<NGUIControlLocalizer>();
		}
	}

	static GameObject Dialog<T>(string name, string[] labels, string[] inputs) where T : Component
	{
		Localizer();
		var dlg = new GameObject(name);
		foreach (string s in labels) { Child(dlg, s, false); }
		foreach (string s in inputs) { Child(dlg, s, true); }
		dlg.AddComponent<T>();
		return dlg;
	}

	public static GameObject LoginDialog()
	{
		GameObject dlg = Dialog<CLoginUIController>("Login",
			new[] { "1TitleText", "2AccountText", "4PasswordText", "6AutoLogin", "7ForgetPW", "8ChangePW", "9Login" },
			new[] { "3Account", "5Password" });
		dlg.GetComponent<CLoginUIController>().init(new GameObject("LoginMain"), dlg);
		EngineHost.RunFrame();
		return dlg;
	}

	// The change-password form as a player opens it: the title page (LoginPage scene), its login menu, the
	// login dialog, then the dialog's change-password caption.
	public static GameObject ChangePasswordForm()
	{
		Application.LoadLevel("LoginPage");
		EngineHost.RunFrame();
		GameObject page = GameObject.Find("LoginPage");
		page.SendMessage("OnLogin");
		GameObject menu = page.transform.Find("12LoginNode").GetChild(0).gameObject;
		menu.SendMessage("OnLogin");
		Transform dialogs = menu.transform.Find("6DialogNode");
		dialogs.GetChild(0).gameObject.SendMessage("OnChangePW");
		EngineHost.RunFrame();
		return dialogs.Find("ChangePW(Clone)").gameObject;
	}

	// The prefabs of the login menu and its "fast create" form (the form's inputs tell it of each submit).
	public static void LoginPrefabs()
	{
		EngineHost.Prefab("NGUI/Prefabs/CheckOK");
		EngineHost.Prefab("NGUI/Prefabs/CheckFail");
		GameObject menu = EngineHost.Prefab("NGUI/Prefabs/LoginMain");
		foreach (string s in new[] { "1TitleText", "2DescText", "3Login", "4FastCreate" }) { Child(menu, s, false); }
		new GameObject("6DialogNode").transform.parent = menu.transform;
		menu.AddComponent<CLoginMainUIController>();

		GameObject form = EngineHost.Prefab("NGUI/Prefabs/FastCreateAccount");
		foreach (string s in new[] { "1TitleText", "2AccountText", "4PasswordText", "6ConfirmPasswdText", "8NicknameText", "10AgreeRule", "11OK", "13GameContract", "14MemberContract" })
		{
			Child(form, s, false);
		}
		form.transform.Find("11OK").gameObject.AddComponent<UIImageButton>();
		foreach (string s in new[] { "15CheckAccount", "16CheckPasswd", "17CheckConfirmPasswd", "18CheckNickname" })
		{
			new GameObject(s).transform.parent = form.transform;
		}
		string[] inputs = { "3Account", "5Password", "7ConfirmPasswd", "9Nickname" };
		string[] submits = { "OnAccountInputSubmit", "OnPasswdInputSubmit", "OnConfirmPasswdInputSubmit", "OnNicknameInputSubmit" };
		for (int i = 0; i < inputs.Length; i++)
		{
			UIInput input = Child(form, inputs[i], true).GetComponent<UIInput>();
			input.eventReceiver = form;
			input.functionName = submits[i];
		}
		form.AddComponent<CFastCreateAccountUIController>();
	}

	// The title page (LoginPage scene): the page controller and the labels it finds by name.
	public static GameObject TitlePage()
	{
		var root = new GameObject("UI Root");
		var page = new GameObject("LoginPage");
		page.transform.parent = root.transform;
		foreach (string s in new[] { "3Start", "5Login", "6MoreGame", "13Report", "7BlackWarning", "8Warning" })
		{
			Child(page, s, false);
		}
		Child(page.transform.Find("6MoreGame").gameObject, "BlackText", false);
		new GameObject("3Text").transform.parent = page.transform.Find("5Login");
		new GameObject("12LoginNode").transform.parent = page.transform;
		Localizer();
		page.AddComponent<CLoginPageUIController>();
		return page;
	}
}
