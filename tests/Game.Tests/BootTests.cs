using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Boot, the loading screen with tips, languages, save data.
public class BootTests
{
	// A fresh engine and a save system as on a first start: no per-account keys, an empty shared list.
	static void FreshStart()
	{
		TestHost.Start();
		ForgetSaves();
	}

	// Forgets every save: the account keys, the shared keys (an empty shared list is read back) and PlayerPrefs.
	static void ForgetSaves()
	{
		MPlayerPrefab.DeleteAll();
		PlayerPrefs.SetString("Unique_KeyList", "[{},{},{}]");
		MPlayerPrefab.Init();
		PlayerPrefs.DeleteAll();
	}

	// Starts the game as the example does, from its first scene, until the title page; the scenes loaded.
	static string Boot()
	{
		string sScenes = string.Empty;
		EngineHost.SceneCreator = name => { sScenes += name + " "; Program.CreateScene(name); };
		Application.LoadLevel("OBBLoader");
		Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "LoginPage", 600));
		return sScenes;
	}

	static int LoadingTipIndex(LoadingPage page)
	{
		return TestHost.Field<int>(typeof(LoadingPage), "m_iLoadingTipIndex", page);
	}

	// ---- 1 Boot ----

	[Fact]
	public void EveryTableLoadsFromResources()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		Assert.NotEmpty(CommonData.m_pMiscTable.m_mapEntry);
		Assert.NotEmpty(CommonData.m_pUIContentTable.m_mapEntry);
		Assert.Equal(16, CommonData.m_mapMonsterEnter.Count);
		foreach (System.Reflection.FieldInfo f in typeof(CommonData).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{
			if (!typeof(GUtTableLoader).IsAssignableFrom(f.FieldType))
				continue;
			System.Reflection.FieldInfo rows = f.FieldType.GetField("m_mapEntry");
			Assert.True(rows == null || ((System.Collections.ICollection)rows.GetValue(f.GetValue(null))).Count > 0, f.Name + " is empty");
			// Each file's Dimension line gives the table its size.
			Assert.True(((GUtTableLoader)f.GetValue(null)).m_iNum > 0, f.Name + " has no Dimension line");
		}
		// The daily quests are dealt only when the quest table's size (from its file) counts six or more.
		Assert.Equal(CommonData.m_pQuestTable.m_mapEntry.Count, CommonData.m_pQuestTable.m_iNum);
		Assert.NotNull(CommonData.m_xmlDoc.DocumentElement);
		// An unknown key shows a marked placeholder, not an exception.
		Assert.Equal("*999999*", CommonData.UIContent(999999));
		Assert.Equal("*ITEM*-1*", CommonData.ItemName(-1));
	}

	// The expansion check finds the content here; the patch page sets up the save system and the language,
	// loads the tables (the server's bundle is empty, so the local ones stay) and checks the version; the
	// logo scene sets up the player record, plays the opening once and goes on to the login page.
	[Fact]
	public void BootGoesFromTheExpansionCheckThroughTheTablePatchAndTheLogoToLogin()
	{
		FreshStart();
		Assert.Equal("OBBLoader PredloadPage LogoPage LoginPage ", Boot());
		Assert.True(VersionCheck.Instance.m_bCheckSuccessed);
		Assert.Equal("Tap the skill button when the gauge is full.", CommonData.m_pLoadingTipTable.m_mapEntry[1].m_sTip);
		Assert.Equal("Done", MPlayerPrefab.GetString("FirstTime"));
		Assert.Equal("ENG", MutiLanguage.GetCurLanguage());
		Assert.Equal("Played", MPlayerPrefab.GetStringUnique("PlayVideo"));
		Assert.NotNull(GameObject.Find("PlayerRecord"));
		Assert.NotNull(GameObject.Find("AppStore"));
	}

	// Tables given to the server at a higher version reach the game, and so do tables given at a higher
	// version still.
	[Fact]
	public void ATablePatchOfAHigherVersionReachesTheGame()
	{
		FreshStart();
		string sTables = Path.Combine(Application.persistentDataPath, "..", "patch-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sTables);
		string sTip = Path.Combine(sTables, "loading_tip_table.csv");
		File.WriteAllText(sTip, "Table:loading_tip_table.csv\r\n1,Patched tip.\r\n");
		TestHost.Server.TableFolder = sTables;
		TestHost.Server.TableVersion = 3;
		try
		{
			Boot();
			Assert.Equal("Patched tip.", CommonData.m_pLoadingTipTable.m_mapEntry[1].m_sTip);
			Assert.Equal(3, MPlayerPrefab.GetIntUnique("LastPatchVersion"));

			File.WriteAllText(sTip, "Table:loading_tip_table.csv\r\n1,Tip of version 4.\r\n");
			TestHost.Server.TableVersion = 4;
			TestHost.Restart();
			Boot();
			Assert.Equal("Tip of version 4.", CommonData.m_pLoadingTipTable.m_mapEntry[1].m_sTip);
			Assert.Equal(4, MPlayerPrefab.GetIntUnique("LastPatchVersion"));
		}
		finally
		{
			TestHost.Server.TableFolder = null;
			TestHost.Server.TableVersion = 0;
			TestHost.Start();                   // a new device: the local tables again
			CommonData.ForceDownload();
		}
	}

	// With the web service down the tables can't be fetched: the patch page shows its retry dialog and stays;
	// its button asks again, and with the service back the start goes on.
	[Fact]
	public void WithTheServerDownThePatchPageOffersARetry()
	{
		FreshStart();
		TestHost.CloseCheckDialog();
		string sURL = CWebService.m_sBaseURL;
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		CWebService.m_sBaseURL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/";
		listener.Stop();
		TableUpdater.URL(string.Empty);         // as in a new process: the bundle's address follows the service's
		try
		{
			Application.LoadLevel("OBBLoader");
			Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsDisplay() && CUICheckDialog.DialogID == 2, 600));
			// Its button takes a press after 2 s (real time); the page stays meanwhile.
			float fShown = Time.realtimeSinceStartup;
			TestHost.RunUntil(() => Time.realtimeSinceStartup > fShown + 2f, 3000);
			Assert.Equal("PredloadPage", Application.loadedLevelName);

			CWebService.m_sBaseURL = sURL;
			Input.QueueClick(new Vector2(400, 280));    // the dialog's button
			Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "LogoPage", 600));
		}
		finally
		{
			CWebService.m_sBaseURL = sURL;
			TestHost.CloseCheckDialog();
		}
	}

	// The first start takes the device's language (Chinese shows the class rating for 3 s more); a later
	// start keeps the language chosen, whatever the device says.
	[Fact]
	public void FirstStartTakesTheDeviceLanguageAndLaterStartsKeepIt()
	{
		FreshStart();
		AndroidJavaObject.DeviceFacts["getDeviceLanguage"] = "zh_TW";
		try
		{
			Application.LoadLevel("LogoPage");
			Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "LoginPage", 300));
			Assert.Equal("TW", MutiLanguage.GetCurLanguage());
			Assert.InRange(Time.time, 8f, 8.5f);

			AndroidJavaObject.DeviceFacts["getDeviceLanguage"] = "en";
			Application.LoadLevel("LogoPage");
			Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "LoginPage", 300));
			Assert.Equal("TW", MutiLanguage.GetCurLanguage());
		}
		finally
		{
			AndroidJavaObject.DeviceFacts["getDeviceLanguage"] = "en";
			MutiLanguage.SetCurLanguage("ENG");
		}
	}

	// The data rows: a header, a dimension line, quotes dropped, "\n" made a line break, a repeated key
	// ignored, the full-width comma made a comma when asked.
	[Fact]
	public void TableTextIsParsedByItsRules()
	{
		CLoadingTipTable table = new CLoadingTipTable();
		Assert.True(table.ParseText("Table:t.csv\r\nDimension:2,3,4\r\n1,\"one\\ntwo\"\r\n1,again\r\n2,a，b\r\n", true));
		Assert.Equal(3, table.m_iRows);
		Assert.Equal(2, table.m_mapEntry.Count);
		Assert.Equal("one\ntwo", table.m_mapEntry[1].m_sTip);
		Assert.Equal("a,b", table.m_mapEntry[2].m_sTip);
		Assert.False(table.ParseText(string.Empty));
		Assert.Empty(table.m_mapEntry);
	}

	// version.txt holds the version code of the newest client; a newer one than the installed one asks
	// for an update. Being on the newest version earns the update reward, once (the shop gives it and
	// marks it collected).
	[Theory]
	[InlineData("0", false, false)]
	[InlineData("0", false, true)]
	[InlineData("1", true, false)]
	public void VersionCheckAsksForAnUpdateOnlyForANewerVersion(string sServerCode, bool bUpdate, bool bRewardCollected)
	{
		FreshStart();
		if (bRewardCollected)
			MPlayerPrefab.SetIntUnique("GotUpdateVersionReward_" + ServerInterface.VersionForReward(), 1);
		string sDefault = TestHost.Server.ClientVersion;
		TestHost.Server.ClientVersion = sServerCode;
		TestHost.CloseCheckDialog();
		try
		{
			VersionCheck check = VersionCheck.Instance;
			check.CheckVersion(ServerInterface.Version());
			Assert.True(TestHost.RunUntil(() => check.m_pWWW == null && (check.m_bCheckSuccessed || CUICheckDialog.IsPoping()), 300));

			Assert.Equal(!bUpdate, check.m_bCheckSuccessed);
			Assert.Equal(!bUpdate, CommonData.LastVersion);
			Assert.Equal(bUpdate, CUICheckDialog.IsPoping());
			Assert.Equal(bUpdate || bRewardCollected ? 0 : 1, MPlayerPrefab.GetIntUnique("UpdateVersionReward_" + ServerInterface.VersionForReward()));
		}
		finally
		{
			TestHost.Server.ClientVersion = sDefault;
			CommonData.LastVersion = true;
			TestHost.CloseCheckDialog();
		}
	}

	// ---- 2 Loading screen ----

	[Fact]
	public void LoadingPageShowsATipThenOpensTheNextPage()
	{
		FreshStart();
		MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");
		CommonData.LoadScene("LoadingPage");
		TestHost.RunUntil(() => Application.loadedLevelName == "LoadingPage", 5);
		LoadingPage page = GameObject.Find("TheMain").GetComponent<LoadingPage>();
		float fStart = Time.time;

		Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "OptionPage", 300));
		Assert.InRange(Time.time - fStart, 3f, 3.5f);
		Assert.Contains(LoadingTipIndex(page), CommonData.m_pLoadingTipTable.m_mapEntry.Keys);
		Assert.False(MPlayerPrefab.HasKey("NextLoadingPage"));
	}

	// No page named: the main menu; the fights (and the shop and a named main menu) wait a second longer.
	[Theory]
	[InlineData("", "NGUIMain", 3f)]
	[InlineData("Fighting_01", "Fighting_01", 4f)]
	public void LoadingPageDefaultsToTheMainMenuAndWaitsLongerForHeavyScenes(string sNext, string sExpected, float fWait)
	{
		FreshStart();
		MPlayerPrefab.SetString("NextLoadingPage", sNext);
		CommonData.LoadScene("LoadingPage");
		TestHost.RunUntil(() => Application.loadedLevelName == "LoadingPage", 5);
		float fStart = Time.time;

		Assert.True(TestHost.RunUntil(() => Application.loadedLevelName != "LoadingPage", 300));
		Assert.Equal(sExpected, Application.loadedLevelName);
		Assert.InRange(Time.time - fStart, fWait, fWait + 0.5f);
	}

	// Every tip of the table can come up, the last one too.
	[Fact]
	public void EveryLoadingTipCanBeShown()
	{
		FreshStart();
		bool bLastShown = false;
		for (int i = 0; i < 60 && !bLastShown; i++)
		{
			Application.LoadLevel("LoadingPage");
			EngineHost.RunFrame();
			bLastShown = LoadingTipIndex(GameObject.Find("TheMain").GetComponent<LoadingPage>()) == CommonData.m_pLoadingTipTable.m_mapEntry.Count;
		}
		Assert.True(bLastShown);
	}

	// ---- 3 Languages ----

	// The option page's language button goes ENG -> TW -> CN -> ENG; texts, the title page's NGUI captions,
	// level tips and the font name follow the language.
	[Fact]
	public void TextsAndNamesFollowTheChosenLanguage()
	{
		FreshStart();
		try
		{
			PressLanguageButton("TW", "確定", "標題 2103", "競技場");
			PressLanguageButton("CN", "确定", "标题 2103", "竞技场");
			PressLanguageButton("ENG", "OK", "Caption 2103", "Arena");
		}
		finally
		{
			MutiLanguage.SetCurLanguage("ENG");
		}
	}

	// One press of the language button, then the language it goes to, with its OK text, the title page's
	// caption, its font name and a level tip's name.
	static void PressLanguageButton(string sLanguage, string sOK, string sCaption, string sTip)
	{
		MutiLanguage.SetNextLanguage();
		Assert.Equal(sLanguage, MutiLanguage.GetCurLanguage());

		Application.LoadLevel("LoginPage");
		EngineHost.RunFrame();

		Assert.Equal(sOK, CommonData.UIContent(205002));
		Assert.Equal(sCaption, GameObject.Find("6MoreGame").GetComponent<UILabel>().text);
		Assert.Equal(sLanguage, MutiLanguage.GetCurFontName());
		AchievementCheck check = new AchievementCheck();
		check.CheckLevelTip(3);
		Assert.Equal(sTip, Assert.Single(check.m_NewLevelTipList).m_strTipName);
	}

	// The device language picks the game's language on the first start; anything else keeps it. An
	// unknown language is never stored.
	[Fact]
	public void DeviceLanguageCodesMapToTheGameLanguages()
	{
		FreshStart();
		try
		{
			MutiLanguage.CheckLanguage("zh-Hans");
			Assert.Equal("CN", MutiLanguage.GetCurLanguage());
			MutiLanguage.CheckLanguage("fr");
			Assert.Equal("CN", MutiLanguage.GetCurLanguage());
			MutiLanguage.CheckLanguage("en");
			Assert.Equal("ENG", MutiLanguage.GetCurLanguage());
			MutiLanguage.SetCurLanguage("JP");
			Assert.Equal("ENG", MutiLanguage.GetCurLanguage());
			Assert.Equal(string.Empty, MutiLanguage.GetFontName("JP"));
		}
		finally
		{
			MutiLanguage.SetCurLanguage("ENG");
		}
	}

	// ---- 4 Save data ----

	// A device that names its player but holds no account number for it gets one, and keeps it: the next
	// start reads the save made in between.
	[Fact]
	public void APlayerWithNoAccountNumberKeepsTheOneItGets()
	{
		FreshStart();
		PlayerPrefs.SetString("Unique_KeyList", "[{},{},{\"CurrentPlayer\":\"nomap@example.com\"}]");
		MPlayerPrefab.Init();
		MPlayerPrefab.SetInt("PC_Lv", 7);
		MPlayerPrefab.Save();
		MPlayerPrefab.Init();
		Assert.Equal(7, MPlayerPrefab.GetInt("PC_Lv"));
		ForgetSaves();
	}

	// A save of the older form, a key per account in PlayerPrefs, is carried into the key list slot by slot.
	[Fact]
	public void OlderSaveKeepsEachEquipmentSlot()
	{
		FreshStart();
		PlayerPrefs.SetString("Unique_KeyList", "[{},{},{}]");
		PlayerPrefs.SetString("0_PC_Name", "Player");
		PlayerPrefs.SetInt("0_PC_Equip0", 200000001);
		PlayerPrefs.SetInt("0_PC_Equip6", 100000002);
		PlayerPrefs.SetInt("0_PC_EquipItem1", 500000001);
		MPlayerPrefab.Init();
		Assert.Equal(200000001, MPlayerPrefab.GetInt("PC_Equip0"));
		Assert.Equal(100000002, MPlayerPrefab.GetInt("PC_Equip6"));
		Assert.Equal(500000001, MPlayerPrefab.GetInt("PC_EquipItem1"));
		Assert.Equal("Player", MPlayerPrefab.GetString("PC_Name"));
		ForgetSaves();
	}

	[Fact]
	public void SaveDataRoundTripsThroughTheEncryptedFile()
	{
		FreshStart();
		MPlayerPrefab.SetInt("PC_Lv", 7);
		MPlayerPrefab.SetFloat("Friend_XP_Bonus", 1.5f);
		MPlayerPrefab.SetString("PC_Name", "SaveTester");
		MPlayerPrefab.Save();

		string sFile = Path.Combine(Application.persistentDataPath, "0.txt");
		Assert.True(File.Exists(sFile));
		Assert.DoesNotContain("SaveTester", Encoding.ASCII.GetString(File.ReadAllBytes(sFile)));

		// The next start reads the file (not the copy in PlayerPrefs); then a key is deleted and saved.
		MPlayerPrefab.SetInt("PC_Lv", 1);
		PlayerPrefs.DeleteKey("0_KeyList");
		MPlayerPrefab.Init();
		Assert.Equal(7, MPlayerPrefab.GetInt("PC_Lv"));
		Assert.Equal(1.5f, MPlayerPrefab.GetFloat("Friend_XP_Bonus"));
		Assert.Equal("SaveTester", MPlayerPrefab.GetString("PC_Name"));

		MPlayerPrefab.DeleteKey("PC_Name");
		MPlayerPrefab.Save();
		MPlayerPrefab.Init();
		Assert.False(MPlayerPrefab.HasKey("PC_Name"));
		Assert.Equal(7, MPlayerPrefab.GetInt("PC_Lv"));
	}

	// A new account on the server stand-in, registered and logged in as the login page does.
	static void LogIn(string sAccount)
	{
		CAccount.Logout();
		CAccount.Register(sAccount, sAccount.Substring(0, 11), "secret1", "secret1", string.Empty);
		Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn, 300));
	}

	// Each character has its own key list: a second character starts empty after the restart the game
	// asks for, and going back restores the first one's data; a restored key list replaces the data.
	[Fact]
	public void EachAccountKeepsItsOwnSaveAndARestoreReplacesIt()
	{
		FreshStart();
		CAccount.Logout();
		string sA = "t1a" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
		string sB = "t1b" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
		try
		{
			LogIn(sA);
			Assert.False(MPlayerPrefab.bNeedRestartGame);
			MPlayerPrefab.SetInt("PC_Lv", 5);
			MPlayerPrefab.Save();

			LogIn(sB);
			Assert.True(MPlayerPrefab.bNeedRestartGame);
			MPlayerPrefab.RestartGame(true);         // the dialog's button
			Assert.Equal(1, MPlayerPrefab.GetInt("PC_Lv", 1));
			MPlayerPrefab.SetInt("PC_Lv", 2);
			MPlayerPrefab.Save();

			CAccount.Logout();
			CAccount.Authenticate(sA, "secret1");
			Assert.True(TestHost.RunUntil(() => CAccount.isLoggedIn, 300));
			Assert.True(MPlayerPrefab.bNeedRestartGame);
			MPlayerPrefab.RestartGame(true);
			Assert.Equal(5, MPlayerPrefab.GetInt("PC_Lv"));

			// A backup of this key list, then more play, then the backup is restored.
			string sBackup = MPlayerPrefab.GetKeyList();
			MPlayerPrefab.SetInt("PC_Lv", 6);
			MPlayerPrefab.Save();
			MPlayerPrefab.LoadGameFromiCloud(sBackup);
			Assert.Equal(5, MPlayerPrefab.GetInt("PC_Lv"));
			EngineHost.RunFrame();
			Assert.Equal("LogoPage", Application.loadedLevelName);
		}
		finally
		{
			CAccount.Logout();
			ForgetSaves();
		}
	}
}
