using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Accounts: register, log in / auto-login / log out, change the password, through the login panels.
public class AccountTests
{
	[Fact]
	public void RegisterOnTheLoginPanelLogsInAsTheNewCharacter()
	{
		Acct.Start();
		TestHost.Account a = TestHost.NewAccount("reg");
		Assert.True(CUILogin.Popup());
		EngineHost.RunFrames(2);

		// Group offset (107,-33): "create account", the account (an e-mail), password, again, nickname, confirm.
		TestHost.Click(400, 400);
		Acct.ClickType(440, 130, a.Acct);
		Acct.ClickType(440, 170, TestHost.Password);
		Acct.ClickType(440, 210, TestHost.Password);
		Acct.ClickType(440, 250, a.Name);
		TestHost.Click(350, 380);

		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Assert.Equal(a.Name, CAccount.characterName);
		Assert.Equal(a.Acct, CAccount.account);
		TestHost.LogOut();
	}

	// The title page's login button, "fast create" on the login menu, the form filled in field by field.
	[Fact]
	public void FastCreateFromTheTitlePageRegistersAndLogsIn()
	{
		Acct.Start();
		TestHost.Account a = TestHost.NewAccount("fast");
		GameObject page = Acct.TitlePage();
		EngineHost.RunFrames(2);

		page.SendMessage("OnLogin");
		GameObject menu = page.transform.Find("12LoginNode").GetChild(0).gameObject;
		menu.SendMessage("OnFastCreate");
		GameObject form = menu.transform.Find("6DialogNode").GetChild(0).gameObject;
		EngineHost.RunFrame();
		form.SendMessage("OnAgreeRuleActivate", true);
		Acct.Type(form, "9Nickname", a.Name + "\n");
		Acct.Type(form, "5Password", TestHost.Password + "\n");
		Acct.Type(form, "7ConfirmPasswd", TestHost.Password + "\n");
		Acct.Type(form, "3Account", a.Acct + "\n");
		// The account, filled in last, makes the form whole: OK is enabled.
		Assert.True(form.transform.Find("11OK").GetComponent<UIImageButton>().enabled);
		form.SendMessage("OnOK");

		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Assert.Equal(a.Name, CAccount.characterName);
		EngineHost.RunFrame();
		Assert.False(form);
		Assert.Equal(a.Name, page.transform.Find("5Login").GetComponent<UILabel>().text);
		TestHost.LogOut();
	}

	// A sign-up or password form that closes stops hearing the account, as the login dialog does; else every
	// later account message shows once more for each form closed before. One form of each kind is closed,
	// another opened: its account message shows once.
	[Fact]
	public void ClosedAccountFormsStopHearingTheAccount()
	{
		Acct.Start();
		GameObject page = Acct.TitlePage();
		page.SendMessage("OnLogin");
		GameObject menu = page.transform.Find("12LoginNode").GetChild(0).gameObject;
		menu.SendMessage("OnFastCreate");
		EngineHost.RunFrame();
		GameObject.Find("FastCreateAccount(Clone)").SendMessage("OnCancel");
		EngineHost.RunFrame();
		menu.SendMessage("OnFastCreate");
		EngineHost.RunFrame();
		// Not an e-mail: refused at once.
		Assert.Equal(1, TimesShown(() => CWebAPI.Register("plainname", "plainname", TestHost.Password, TestHost.Password, string.Empty)));

		GameObject login = Acct.LoginDialog();
		login.SendMessage("OnChangePW");
		EngineHost.RunFrame();
		GameObject.Find("ChangePW(Clone)").SendMessage("OnCancel");
		EngineHost.RunFrame();
		login.SendMessage("OnChangePW");
		EngineHost.RunFrame();
		// An account name with a space: refused at once.
		Assert.Equal(1, TimesShown(() => CAccount.ResetPassword("no account", TestHost.Password, "new" + TestHost.Password, "new" + TestHost.Password, string.Empty)));
	}

	// How many times the message of the account event that the action sends shows as a system notice, once
	// no earlier notice is up: the one shown and those waiting.
	static int TimesShown(Action action)
	{
		// The notices run out on their object, which a fresh engine makes at its first use.
		Assert.NotNull(CUISystemMsg.Instance);
		Assert.True(TestHost.RunUntil(() => !TestHost.Field<bool>(typeof(CUISystemMsg), "m_bActive"), 10000));
		var events = Acct.Listen();
		action();
		events.Stop();
		string sMessage = (string)Assert.Single(events.List).Value;
		int iShown = TestHost.Field<string>(typeof(CUISystemMsg), "m_sMsg") == sMessage ? 1 : 0;
		foreach (CSystemMsg msg in TestHost.Field<Dictionary<int, CSystemMsg>>(typeof(CUISystemMsg), "m_mapMsg").Values)
		{
			if (msg.m_sMsg == sMessage) { iShown++; }
		}
		return iShown;
	}

	[Fact]
	public void RegisterIsRefusedForABadAccountAMismatchOrATakenName()
	{
		Acct.Start();
		TestHost.Account a = TestHost.NewAccount("taken");
		var events = Acct.Listen();

		// Not an e-mail: refused before any request.
		CWebAPI.Register("plainname", a.Name, TestHost.Password, TestHost.Password, string.Empty);
		Assert.Equal(CAccount.eState.none, CAccount.state);
		Assert.Equal(CommonData.UIContent(170018), events.Last(CAccount.eEvent.RegisterFail));

		CWebAPI.Register(a.Acct, a.Name, TestHost.Password, TestHost.Password + "x", a.Acct);
		Assert.True(TestHost.RunUntil(() => events.Count == 2));
		Assert.Equal(CommonData.UIContent(170032), events.Last(CAccount.eEvent.RegisterFail));

		a = TestHost.Register("taken");
		CWebAPI.Register(a.Acct, a.Name + "2", TestHost.Password, TestHost.Password, a.Acct);
		Assert.True(TestHost.RunUntil(() => events.Last(CAccount.eEvent.RegisterFail) == CommonData.UIContent(170007)));
		Assert.False(CAccount.isLoggedIn);
		events.Stop();
	}

	[Fact]
	public void LogInOnTheLoginDialogThenLogOut()
	{
		Acct.Start();
		TestHost.Account a = TestHost.Register("dlg");

		GameObject dlg = Acct.LoginDialog();
		Acct.Type(dlg, "3Account", a.Acct);
		Acct.Type(dlg, "5Password", TestHost.Password);
		dlg.SendMessage("OnLogin");

		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		Assert.Equal(a.Name, CAccount.characterName);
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
		TestHost.Account a = TestHost.Register("wrong");

		GameObject dlg = Acct.LoginDialog();
		Acct.Type(dlg, "3Account", a.Acct);
		dlg.SendMessage("OnLogin");
		Assert.Equal(CAccount.eState.none, CAccount.state);

		Acct.Type(dlg, "5Password", TestHost.Password + "x");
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
		TestHost.Account a = TestHost.Register("auto");

		GameObject dlg = Acct.LoginDialog();
		Acct.Type(dlg, "3Account", a.Acct);
		Acct.Type(dlg, "5Password", TestHost.Password);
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
		Assert.Equal(a.Name, page.transform.Find("5Login").GetComponent<UILabel>().text);
		TestHost.LogOut();
		Assert.False(CAccount.autoLogin);
	}

	[Fact]
	public void ChangePasswordThenLogInWithTheNewOne()
	{
		Acct.Start();
		TestHost.Account a = TestHost.Register("chpw");

		GameObject form = Acct.ChangePasswordForm();
		Acct.Type(form, "3Account", a.Acct);
		Acct.Type(form, "5Password", TestHost.Password);
		Acct.Type(form, "7NewPasswd", "new" + TestHost.Password);
		Acct.Type(form, "9ConfirmNewPasswd", "new" + TestHost.Password);
		Acct.Type(form, "11Email", a.Acct);
		form.SendMessage("OnOK");

		Assert.True(TestHost.RunUntil(() => !form));
		Assert.True(CAccount.Authenticate(a.Acct, TestHost.Password));
		Assert.True(TestHost.RunUntil(() => CAccount.state == CAccount.eState.none));
		Assert.False(CAccount.isLoggedIn);
		Assert.True(CAccount.Authenticate(a.Acct, "new" + TestHost.Password));
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		TestHost.LogOut();
	}

	[Fact]
	public void ChangePasswordRefusesAnEmptyFieldAndAWrongOldPassword()
	{
		Acct.Start();
		TestHost.Account a = TestHost.Register("chbad");
		var events = Acct.Listen();

		GameObject form = Acct.ChangePasswordForm();
		Acct.Type(form, "3Account", a.Acct);
		Acct.Type(form, "5Password", "wrong" + TestHost.Password);
		Acct.Type(form, "7NewPasswd", "new" + TestHost.Password);
		Acct.Type(form, "9ConfirmNewPasswd", "new" + TestHost.Password);
		form.SendMessage("OnOK");
		Assert.Equal(CAccount.eState.none, CAccount.state);
		Assert.Equal(0, events.Count);

		Acct.Type(form, "11Email", a.Acct);
		form.SendMessage("OnOK");
		Assert.Equal(CAccount.eState.reset_password, CAccount.state);
		Assert.True(TestHost.RunUntil(() => events.Count == 1));
		Assert.NotNull(events.Last(CAccount.eEvent.ResetPasswordFail));
		Assert.Equal(string.Empty, Acct.Field(form, "7NewPasswd").text);
		Assert.True(form);
		events.Stop();

		Assert.True(CAccount.Authenticate(a.Acct, TestHost.Password));
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn));
		TestHost.LogOut();
	}

	// In the lobby, the player bar's reward button opens the login reward; today's login day
	// (from the server) makes the day-1 reward claimable once, and the bar shows the new silver.
	[Fact]
	public void DailyLoginRewardIsClaimedOnceForTheLoginDay()
	{
		Acct.Start();
		TestHost.LogIn(TestHost.Register("day"));
		MPlayerPrefab.SetInt("PC_Gender", 1);
		Application.LoadLevel("NGUIMain");
		TestHost.RunUntil(() => false, 3);
		CMainPlayer pc = GameObject.Find("iPadMainManager").GetComponent<iOSUIK2MainPageUIManager>().m_PC;
		int iSilver = pc.Silver;

		// Day 1 is the first row of the reward list (frame 140,160): 100 silver.
		GameObject.Find("PlayerStatic").SendMessage("OpenLoginReward");
		Assert.True(TestHost.ClickUntil(150, 170, () => pc.Silver != iSilver));
		Assert.Equal(iSilver + 100, pc.Silver);
		Assert.Equal(1, MPlayerPrefab.GetInt("LoginRewardReceived1", 0));

		// The reward prompt is closed (it takes clicks after 2 s), then the row is clicked again: nothing more.
		Assert.True(TestHost.ClickUntil(512, 700, () => !CUIPrompt.IsActive, 400));
		TestHost.ClickUntil(150, 170, () => false, 3);
		Assert.Equal(iSilver + 100, pc.Silver);
		GameObject.Find("PlayerStatic").SendMessage("OnBackButtonClick");
		Assert.Equal((iSilver + 100).ToString(), GameObject.Find("CoinLabel").GetComponent<UILabel>().text);
		TestHost.LogOut();
	}

	// The news that the server's operator posted reaches a player who is not logged in: a message as
	// a bulletin; then a picture news, whose picture (beside the news file) opens the scene its item names.
	[Fact]
	public void NewsPopsUpAsABulletinAndAPictureNewsOpensItsScene()
	{
		Acct.Start();
		string sNews = System.IO.Path.Combine(Application.persistentDataPath, "..", "news-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(sNews);
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(sNews, "spring.png"), new Texture2D(64, 32).EncodeToPNG());
		string sFile = System.IO.Path.Combine(sNews, "news.json");
		System.IO.File.WriteAllText(sFile, "{\"message\":\"The arena is open.\"}");
		TestHost.Server.NewsFile = sFile;
		try
		{
			CommonData.DownloadBulletin = true;
			CBulltinSystem.Instance.News();
			Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsDisplay()));
			Assert.Contains("The arena is open.", EngineHost.GUITexts);
			Assert.False(CommonData.DownloadBulletin);
			TestHost.CloseCheckDialog();

			System.IO.File.WriteAllText(sFile, "{\"data\":[{\"Pic\":\"spring.png\",\"scene\":\"NewsPage\"}]}");
			CBulltinSystem.Instance.News();
			Assert.True(TestHost.RunUntil(() => GameObject.Find("BulltinDialogObj") != null));
			Assert.True(TestHost.ClickUntil(512, 382, () => Application.loadedLevelName == "LoadingPage", 20));
			Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "NewsPage", 600));
		}
		finally
		{
			TestHost.Server.NewsFile = null;
		}
	}

	// A web service call syncs the server time and its answer is read set by set, row by row.
	[Fact]
	public void WebServiceAnswerSyncsTimeAndIsReadSetBySet()
	{
		Acct.Start();
		TestHost.Account b = TestHost.Register("invd");
		TestHost.LogIn(TestHost.Register("invr"));

		CWebServiceResult result = null;
		CWebAPI.InviteFriend(b.ID, r => CWebAPI.GetContactList(r2 => result = r2));
		Assert.True(TestHost.RunUntil(() => result != null));
		Assert.True(CWebService.isTimeSynced);
		Assert.InRange((CWebService.serverTime - DateTime.Now).TotalSeconds, -60, 60);

		// Friends (none), invitees (b), inviters (none).
		DBResultSet rs = result.dbResultSet;
		Assert.Equal(3, rs.ResultCount());
		Assert.False(rs.FetchRow());
		Assert.True(rs.HasMoreResult());
		Assert.True(rs.FetchRow());
		Assert.Equal(b.Name, rs.GetField<string>("CharacterName"));
		Assert.Equal(b.ID, rs.GetField<string>(0));
		Assert.False(rs.FetchRow());
		Assert.True(rs.HasMoreResult());
		Assert.False(rs.FetchRow());
		Assert.False(rs.HasMoreResult());
		TestHost.LogOut();
	}

	// Once the server asks for a newer version, the player is logged out and nothing more is sent.
	[Fact]
	public void VersionGateLogsOutAndStopsRequests()
	{
		Acct.Start();
		TestHost.LogIn(TestHost.Register("gate"));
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

// The account's events heard by the tests, and the title page and its login panels opened through the
// example's scene and prefabs as a player opens them.
static class Acct
{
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
			TestHost.LogOut();
		}
		// As on a fresh device: no earlier player (logging in as another one asks for a restart).
		MPlayerPrefab.SetStringUnique("CurrentPlayer", string.Empty);
		TestHost.CloseCheckDialog();
	}

	public static Events Listen()
	{
		var events = new Events();
		events.Handler = (e, o) => events.List.Add(new KeyValuePair<CAccount.eEvent, object>(e, o));
		CAccount.AddEventHandler(events.Handler);
		return events;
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

	// The title page as the game loads it (the LoginPage scene).
	public static GameObject TitlePage()
	{
		Application.LoadLevel("LoginPage");
		EngineHost.RunFrame();
		return GameObject.Find("LoginPage");
	}

	// The login dialog as a player opens it: the title page, its login menu, then the menu's login caption.
	public static GameObject LoginDialog()
	{
		GameObject page = TitlePage();
		page.SendMessage("OnLogin");
		GameObject menu = page.transform.Find("12LoginNode").GetChild(0).gameObject;
		menu.SendMessage("OnLogin");
		EngineHost.RunFrame();
		return menu.transform.Find("6DialogNode").GetChild(0).gameObject;
	}

	// The change-password form as a player opens it: the title page (LoginPage scene), its login menu, the
	// login dialog, then the dialog's change-password caption.
	public static GameObject ChangePasswordForm()
	{
		GameObject login = LoginDialog();
		Transform dialogs = login.transform.parent;
		login.SendMessage("OnChangePW");
		EngineHost.RunFrame();
		return dialogs.Find("ChangePW(Clone)").gameObject;
	}
}
