using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide host, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the host's part for the tests: a copy of Resources/ whose server addresses point at a game server
// stand-in started in this process on a free loopback port, the engine started on it, and frames run.
public static class TestHost
{
	static GameServer.Server s_server;
	static string s_sResources;

	public static GameServer.Server Server { get { Start(); return s_server; } }

	// A fresh engine (no live objects, empty PlayerPrefs) on the shared data and server.
	public static void Start()
	{
		if (s_server == null)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			s_server = new GameServer.Server(port);
			s_server.Start();

			string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			s_sResources = Path.Combine(root, "Resources");
			CopyFolder(Path.Combine(AppContext.BaseDirectory, "Resources"), s_sResources);
			foreach (string name in new[] { "WebService.txt", "Platform.txt" })
			{
				File.WriteAllText(Path.Combine(s_sResources, name), "http://127.0.0.1:" + port + "/");
			}
		}
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "game-tests-data-" + Guid.NewGuid().ToString("N"));
		EngineHost.Init(s_sResources, data, 1024, 768);
		PlayerPrefs.DeleteAll();
		Program.Setup();
	}

	// A fresh engine and an empty save (the save system keeps its keys in memory too), tables loaded.
	public static void StartWithEmptySave()
	{
		Start();
		MPlayerPrefab.DeleteAll();
		Assert.True(CommonData.ReadyToUse);
	}

	// The game quit and started again on the same device: PlayerPrefs and the saved files are kept.
	public static void Restart()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		EngineHost.Init(s_sResources, Application.persistentDataPath, 1024, 768);
		Program.Setup();
	}

	// Runs frames until the condition holds, giving the web requests real time to come back.
	public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) { return true; }
			EngineHost.RunFrame();
			System.Threading.Thread.Sleep(2);
		}
		return condition();
	}

	// A click at a point of the 1024x768 screen (top-left origin), apart from the one before as a user's are
	// (0.2 s of real time: a list gliding into place has settled): pressed in the next frame, then a few
	// frames for the game to answer.
	public static void Click(float x, float y)
	{
		float fUntil = Time.realtimeSinceStartup + 0.2f;
		RunUntil(() => Time.realtimeSinceStartup > fUntil, 1000);
		Input.QueueClick(new Vector2(x, y));
		RunUntil(() => false, 5);
	}

	public static void Click(Vector2 p)
	{
		Click(p.x, p.y);
	}

	// A click on the middle of an IMGUI rect.
	public static void Click(Rect r)
	{
		Click(CentreOnScreen(r));
	}

	// Clicks at the point until the condition holds.
	public static bool ClickUntil(float x, float y, Func<bool> condition, int maxClicks = 200)
	{
		for (int i = 0; i < maxClicks && !condition(); i++)
		{
			Click(x, y);
		}
		return condition();
	}

	// Where the middle of an IMGUI rect (in the game's 1024x768 layout) is on the screen, through the
	// game's GUI matrix.
	public static Vector2 CentreOnScreen(Rect r)
	{
		Vector3 v = CUICommon.GUIMatrix.MultiplyPoint3x4(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
		return new Vector2(v.x, v.y);
	}

	// A private field of a game class (e.g. the rect a dialog hands to its GUI.Button); obj null for a static one.
	public static T Field<T>(Type type, string name, object obj = null)
	{
		return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(obj);
	}

	// Where a part of the check dialog is on the screen: the rect it hands to its GUI.Button or text field
	// ("m_vOKTextPos", "m_vCancelTextPos", "m_vTextFieldPos").
	public static Vector2 CheckDialogPart(string sPart)
	{
		return CentreOnScreen(Field<Rect>(typeof(CUICheckDialog), sPart));
	}

	// Runs frames until the check dialog shows and its buttons take clicks (2 s after the popup, real time).
	public static void WaitUntilCheckDialogTakesClicks(float fPopupTime)
	{
		Assert.True(RunUntil(() => CUICheckDialog.IsDisplay() && Time.realtimeSinceStartup > fPopupTime + 2.1f, 5000));
	}

	// Closes a check dialog left up (its state is shared by the whole game: one left open by an earlier test
	// would block the page) and waits until it is gone.
	public static void CloseCheckDialog()
	{
		if (CUICheckDialog.IsPoping())
		{
			CUICheckDialog.Close();
			Assert.True(RunUntil(() => !CUICheckDialog.IsPoping(), 1000));
		}
	}

	// A player as the pages make one: on its own object, loaded from the save (a new player without one). No
	// scene holds it; the game's scripts make it with these same lines (CWebAPI.UpdatePlayerData).
	public static CMainPlayer LoadPlayer()
	{
		CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
		pc.LoadData();
		return pc;
	}

	// An account on the server stand-in: the account name (an e-mail), the character's name, and the
	// character's ID once registered.
	public class Account
	{
		public string Acct, Name, ID;
	}

	public const string Password = "secret123";

	// A new account, not registered yet, whose names fit the sign-up forms' fields (an account of up to 20
	// characters, a name of up to 14): the prefix has at most 6.
	public static Account NewAccount(string sPrefix)
	{
		string sTag = sPrefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		return new Account { Acct = sTag + "@t.io", Name = sTag };
	}

	// A fresh account through the game's registration (which logs it in); logged out again after.
	public static Account Register(string sPrefix)
	{
		LogOut();
		Account acct = NewAccount(sPrefix);
		MPlayerPrefab.SetStringUnique("CurrentPlayer", string.Empty);
		CWebAPI.Register(acct.Acct, acct.Name, Password, Password, acct.Acct);
		Assert.True(RunUntil(() => CAccount.isLoggedIn), "register " + acct.Acct);
		acct.ID = CAccount.characterID;
		LogOut();
		return acct;
	}

	// Logs in as the account, as on a device that kept no earlier player (no "restart the game" prompt).
	public static void LogIn(Account acct)
	{
		LogOut();
		MPlayerPrefab.SetStringUnique("CurrentPlayer", string.Empty);
		Assert.True(CAccount.Authenticate(acct.Acct, Password));
		Assert.True(RunUntil(() => CAccount.isLoggedIn), "login " + acct.Acct);
		Assert.Equal(acct.ID, CAccount.characterID);
	}

	public static void LogOut()
	{
		CWebAPI.Logout();
		RunUntil(() => CAccount.state == CAccount.eState.none, 10);
	}

	static void CopyFolder(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
		{
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		foreach (string dir in Directory.GetDirectories(from))
		{
			CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}
}
