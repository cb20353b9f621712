using System;
using System.Collections.Generic;
using System.Reflection;
using App;
using UnityEngine;
using Xunit;

// Friends (FriendPage, HelpPage, CContactSystem, Contact.php), options (OptionUI backup to the server) and the
// platform services around the game (PlatformAPI), against the game server stand-in.
public class SocialTests
{
	// Where the friend page's parts are on the screen (the example's scene): the tabs (friends, invited,
	// inviters, search), the first entry's action button, the confirm box's Yes, the search box's text
	// field and Search button.
	static readonly Vector2 InvitersTab = new Vector2(304, 120), SearchTab = new Vector2(414, 120);
	static readonly Vector2 FirstEntryButton = new Vector2(389, 335), Yes = new Vector2(200, 480);
	static readonly Vector2 SearchField = new Vector2(450, 380), SearchButton = new Vector2(400, 550);

	[Fact]
	public void InvitedFriendAcceptedOnFriendPageShowsInBothLists()
	{
		TestHost.Start();
		TestHost.Account a = TestHost.Register("inv");
		TestHost.Account b = TestHost.Register("acc");

		// A finds B by name in the search tab and invites B from the result.
		Social.LogIn(a);
		Social.LoadScene("FriendPage");
		Social.ClosePrompt();
		bool bFound = false;
		Action<CContactSystem.eEvent, object> handler = (e, o) => { if (e == CContactSystem.eEvent.SearchResult) bFound = true; };
		CContactSystem.AddEventHandler(handler);
		TestHost.Click(SearchTab);
		TestHost.Click(SearchField);
		Input.QueueText(b.Name);
		EngineHost.RunFrames(2);
		TestHost.Click(SearchButton);
		Assert.True(TestHost.RunUntil(() => bFound));
		CContactSystem.RemoveEventHandler(handler);
		TestHost.Click(FirstEntryButton);
		TestHost.Click(Yes);
		Assert.True(TestHost.RunUntil(() => Social.List(eContactListType.FriendInvitee).ContainsKey(b.ID)));

		// B opens the friend page, which fetches B's lists: A is an inviter, whom B accepts in the
		// inviters tab (the entry shows A's model).
		Social.LogIn(b);
		Social.LoadScene("FriendPage");
		Assert.True(TestHost.RunUntil(() => Social.List(eContactListType.FriendInviter).ContainsKey(a.ID)));
		Social.ClosePrompt();
		TestHost.Click(InvitersTab);
		TestHost.Click(FirstEntryButton);
		TestHost.Click(Yes);
		Assert.True(TestHost.RunUntil(() => Social.List(eContactListType.Friend).ContainsKey(a.ID)));
		Assert.Equal(a.Name, Social.List(eContactListType.Friend)[a.ID].name);
		Assert.Empty(Social.List(eContactListType.FriendInviter));
		// The page counted its friends from the synced list.
		Assert.True(TestHost.RunUntil(() => FriendPage.GetFreindCount() == 1));

		// A's list shows B as a friend, no more as invited.
		Social.LogIn(a);
		Assert.True(Social.List(eContactListType.Friend).ContainsKey(b.ID));
		Assert.Empty(Social.List(eContactListType.FriendInvitee));
		TestHost.LogOut();
	}

	[Fact]
	public void FullFriendListRefusesInviteAndAccept()
	{
		TestHost.Start();
		TestHost.Account me = TestHost.Register("full");
		TestHost.Account inviter = TestHost.Register("knock");
		List<TestHost.Account> others = new List<TestHost.Account>();
		int iMax = CommonData.m_pPlayerLevelTable.m_mapEntry[1].m_iMaxFriendNum;
		for (int i = 0; i <= iMax; i++)
			others.Add(TestHost.Register("f" + i));
		Social.LogIn(inviter);
		Assert.True(CContactSystem.InviteFriend(me.ID));
		Assert.True(TestHost.RunUntil(() => Social.List(eContactListType.FriendInvitee).ContainsKey(me.ID)));

		// At level 1, pending invitations count toward the level's max friend number.
		Social.LogIn(me);
		MPlayerPrefab.SetInt("PC_Lv", 1);
		Assert.True(Social.List(eContactListType.FriendInviter).ContainsKey(inviter.ID));
		List<object> refused = new List<object>();
		Action<CContactSystem.eEvent, object> handler = (e, o) => { if (e == CContactSystem.eEvent.TooManyFriends) refused.Add(o); };
		CContactSystem.AddEventHandler(handler);
		try
		{
			for (int i = 0; i < iMax; i++)
				Assert.True(CContactSystem.InviteFriend(others[i].ID));
			Assert.True(TestHost.RunUntil(() => Social.List(eContactListType.FriendInvitee).Count == iMax));
			Assert.Empty(refused);

			// One more invitation, or accepting one, is refused before anything is sent.
			Assert.False(CContactSystem.InviteFriend(others[iMax].ID));
			Assert.False(CContactSystem.ReplyFriendInvitation(inviter.ID, true));
			Assert.Equal(new object[] { iMax, iMax }, refused.ToArray());
			Social.Sync();
			Assert.Equal(iMax, Social.List(eContactListType.FriendInvitee).Count);
			Assert.False(Social.List(eContactListType.FriendInvitee).ContainsKey(others[iMax].ID));
			Assert.Empty(Social.List(eContactListType.Friend));
		}
		finally
		{
			CContactSystem.RemoveEventHandler(handler);
			TestHost.LogOut();
		}
	}

	[Fact]
	public void SearchByNameAndIDFindsPlayersAndRemovedFriendLeavesBothLists()
	{
		TestHost.Start();
		TestHost.Account a = TestHost.Register("srch");
		TestHost.Account b = TestHost.Register("found");
		Social.MakeFriends(a, b);
		Social.LogIn(a);

		Dictionary<string, CContactListEntry> found = null;
		Action<CContactSystem.eEvent, object> handler = (e, o) => { if (e == CContactSystem.eEvent.SearchResult) found = new Dictionary<string, CContactListEntry>((Dictionary<string, CContactListEntry>)o); };
		CContactSystem.AddEventHandler(handler);
		try
		{
			CContactSystem.SearchFriendByName(b.Name.ToUpperInvariant());
			Assert.True(TestHost.RunUntil(() => found != null));
			Assert.Equal(new[] { b.ID }, found.Keys);
			Assert.Equal(b.Name, found[b.ID].name);
			found = null;
			CContactSystem.SearchFriendByID(b.ID);
			Assert.True(TestHost.RunUntil(() => found != null));
			Assert.Equal(new[] { b.ID }, found.Keys);
			found = null;
			CContactSystem.SearchFriendByName("nobody" + Guid.NewGuid().ToString("N"));
			Assert.True(TestHost.RunUntil(() => found != null));
			Assert.Empty(found);
		}
		finally
		{
			CContactSystem.RemoveEventHandler(handler);
		}

		// Remove on B's entry in the friends tab, and Yes.
		Assert.True(Social.List(eContactListType.Friend).ContainsKey(b.ID));
		Social.LoadScene("FriendPage");
		Social.ClosePrompt();
		TestHost.Click(FirstEntryButton);
		TestHost.Click(Yes);
		Assert.True(TestHost.RunUntil(() => !Social.List(eContactListType.Friend).ContainsKey(b.ID)));
		Social.LogIn(b);
		Assert.Empty(Social.List(eContactListType.Friend));
		TestHost.LogOut();
	}

	[Fact]
	public void HiredHelperGetsHonourOnceForEachHire()
	{
		TestHost.Start();
		TestHost.Account helper = TestHost.Register("help");
		TestHost.Account friend = TestHost.Register("pal");
		TestHost.Account stranger = TestHost.Register("strg");
		Social.MakeFriends(helper, friend);

		// The friend opens the helper page: the helper is among the friend helpers. A won fight with a hired
		// helper reports the hire when it starts and the hired count when it ends (MainController).
		Social.LogIn(friend);
		Dictionary<string, CContactListEntry>[] helpers = null;
		Action<CContactSystem.eEvent, object> handler = (e, o) => { if (e == CContactSystem.eEvent.HelperListResult) helpers = (Dictionary<string, CContactListEntry>[])o; };
		CContactSystem.AddEventHandler(handler);
		try
		{
			Social.LoadScene("HelpPage");
			Assert.True(TestHost.RunUntil(() => helpers != null));
			Assert.True(helpers[0].ContainsKey(helper.ID));
			Assert.False(helpers[1].ContainsKey(helper.ID));
		}
		finally
		{
			CContactSystem.RemoveEventHandler(handler);
		}
		// The friend hires the helper for the next fight: Hire on the helper's entry (listed after the
		// strangers) and Yes.
		Social.ClosePrompt();
		CUIScrollMenu list = GameObject.Find("FriendScrollMenu").GetComponent<CUIScrollMenu>();
		int iRow = helpers[1].Count;
		list.GotoRow(iRow);
		Assert.True(TestHost.RunUntil(() => list.fOffsetY == -iRow * list.m_fGridHeight, 3000));
		TestHost.Click(FirstEntryButton);
		TestHost.Click(Yes);
		Assert.Equal(helper.ID, MPlayerPrefab.GetString("Friend_ID"));
		CContactSystem.HireFriend(helper.ID);
		CContactSystem.UpdateHiredCount(helper.ID);
		TestHost.RunUntil(() => false, 20);
		Social.LogIn(stranger);
		CContactSystem.HireFriend(helper.ID);
		CContactSystem.UpdateHiredCount(helper.ID);
		TestHost.RunUntil(() => false, 20);

		// The helper collects: 100 honour for the friend's hire and 50 for the stranger's, once.
		Social.LogIn(helper);
		int iRewards = 0;
		Action<CContactSystem.eEvent, object> rewarded = (e, o) => { if (e == CContactSystem.eEvent.GetHelperReward) iRewards++; };
		CContactSystem.AddEventHandler(rewarded);
		try
		{
			int iBefore = Social.FriendPoint();
			CContactSystem.GetAndResetHiredCount();
			Assert.True(TestHost.RunUntil(() => iRewards == 1));
			Assert.Equal(iBefore + 150, Social.FriendPoint());
			CContactSystem.GetAndResetHiredCount();
			TestHost.RunUntil(() => false, 30);
			Assert.Equal(1, iRewards);
			Assert.Equal(iBefore + 150, Social.FriendPoint());
		}
		finally
		{
			CContactSystem.RemoveEventHandler(rewarded);
			TestHost.LogOut();
		}
	}

	[Fact]
	public void BackupSavedFromOptionsLoadsBack()
	{
		TestHost.Start();
		TestHost.Account acct = TestHost.Register("bak");
		Social.LogIn(acct);
		MPlayerPrefab.SetInt("PC_Lv", 7);
		Social.LoadScene("OptionPage");

		// Backup, then Load before any backup was saved: the game says there is none, and offers nothing.
		Social.ClickRow("Options", 3);
		Social.DialogClick(380, 367);
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsDisplay()));
		Assert.Contains(CommonData.UIContent(12039), EngineHost.GUITexts);
		Assert.False(CUIiCloudDialog.IsVisible());
		Social.DialogClick(380, 367);      // its OK

		// Backup, then Save and Yes: the save data goes to the server.
		Social.ClickRow("Options", 3);
		Social.DialogClick(130, 367);
		Social.DialogClick(130, 367);
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsPoping()));
		Social.DialogClick(380, 367);      // OK on "saved"

		// Later, with other data here: Backup, Load, and Yes on the loaded backup (it shows its level).
		MPlayerPrefab.SetInt("PC_Lv", 3);
		MPlayerPrefab.Save();
		Social.ClickRow("Options", 3);
		Social.DialogClick(380, 367);
		Assert.True(TestHost.RunUntil(() => CUIiCloudDialog.IsVisible()));
		// The game restarts from the logo scene with the loaded keys (what the restarted scenes go on to
		// do with the device's account is not tested here).
		int iLvAtRestart = 0;
		EngineHost.SceneCreator = name =>
		{
			if (name == "LogoPage" && iLvAtRestart == 0)
				iLvAtRestart = MPlayerPrefab.GetInt("PC_Lv");
			Program.CreateScene(name);
		};
		Social.DialogClick(130, 367);
		Assert.Equal(7, iLvAtRestart);
		TestHost.LogOut();
	}

	[Fact]
	public void OptionsToggleSoundAndAskToLogInBeforeBackup()
	{
		TestHost.Start();
		TestHost.LogOut();
		Social.LoadScene("OptionPage");
		Assert.True(PlaySound.IsSoundEnabled);
		Social.ClickRow("Options", 1);
		Assert.False(PlaySound.IsSoundEnabled);
		Social.ClickRow("Options", 1);
		Assert.True(PlaySound.IsSoundEnabled);

		// Backup without a login: the "please login first" prompt, no backup dialog.
		Social.ClickRow("Options", 3);
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsPoping(), 10));
		Assert.False(CUIiCloudDialog.IsVisible());
	}

	[Fact]
	public void ScreenshotIsSavedToTheDeviceAlbumOnlyWhenThereIsOne()
	{
		TestHost.Start();
		string sShot = "shot-" + Guid.NewGuid().ToString("N") + ".jpg";
		// Where a missing album path would put the file ("" + "/" + name).
		string sNoAlbum = System.IO.Path.Combine(System.IO.Path.GetPathRoot(Application.persistentDataPath), sShot);
		string sSaved = null;
		try
		{
			// A device whose plug-in names no album: the shot is taken and nothing is written.
			AndroidJavaObject.DeviceFacts["getAlbumPath"] = null;
			PlatformAPI.takeScreenShotAndSaveToAlbum(sShot);
			EngineHost.RunFrames(2);
			Assert.False(System.IO.File.Exists(sNoAlbum));

			// The plug-in names its album folder: the shot is saved there.
			AndroidJavaObject.DeviceFacts.Remove("getAlbumPath");
			sSaved = new AndroidJavaClass("android.plugin.AndroidPlugin").CallStatic<string>("getAlbumPath") + "/" + sShot;
			PlatformAPI.takeScreenShotAndSaveToAlbum(sShot);
			EngineHost.RunFrames(2);
			Assert.True(new System.IO.FileInfo(sSaved).Length > 0);
		}
		finally
		{
			AndroidJavaObject.DeviceFacts.Remove("getAlbumPath");
			if (sSaved != null)
				System.IO.File.Delete(sSaved);
			System.IO.File.Delete(sNoAlbum);
		}
	}
}

// Logins through CAccount with the account's lists, the scenes and the dialogs' clicks.
static class Social
{
	// Logs in as the account (TestHost.LogIn) and fetches its lists.
	public static void LogIn(TestHost.Account acct)
	{
		TestHost.LogIn(acct);
		Sync();
	}

	// The account's lists from the server, as the friend page fetches them when it opens.
	public static void Sync()
	{
		bool bSynced = false;
		Action<CContactSystem.eEvent, object> handler = (e, o) => { if (e == CContactSystem.eEvent.Synced) bSynced = true; };
		CContactSystem.AddEventHandler(handler);
		CContactSystem.GetContactList();
		Assert.True(TestHost.RunUntil(() => bSynced));
		CContactSystem.RemoveEventHandler(handler);
	}

	// A invites B, B accepts.
	public static void MakeFriends(TestHost.Account a, TestHost.Account b)
	{
		LogIn(a);
		Assert.True(CContactSystem.InviteFriend(b.ID));
		Assert.True(TestHost.RunUntil(() => List(eContactListType.FriendInvitee).ContainsKey(b.ID)));
		LogIn(b);
		Assert.True(CContactSystem.ReplyFriendInvitation(a.ID, true));
		Assert.True(TestHost.RunUntil(() => List(eContactListType.Friend).ContainsKey(a.ID)));
		TestHost.LogOut();
	}

	// The honour (friend points) in the player's save, read as the hire reward does (CContactSystem).
	public static int FriendPoint()
	{
		CMainPlayer player = TestHost.LoadPlayer();
		int iPoints = player.FriendPoint;
		UnityEngine.Object.DestroyImmediate(player.gameObject);
		return iPoints;
	}

	public static Dictionary<string, CContactListEntry> List(eContactListType e)
	{
		return CContactSystem.contactListManager.GetContactList(e);
	}

	// A click on the middle of a row of the scene's scroll menu of that inspector name, where it is now.
	public static void ClickRow(string sMenu, int iRow)
	{
		EngineHost.RunFrames(10);
		foreach (CUIScrollMenu menu in GameObject.Find("TheMain").GetComponents(typeof(CUIScrollMenu)))
		{
			if (menu.m_sName != sMenu)
				continue;
			Rect frame = menu.m_rFrameRect;
			float y = frame.y + menu.fOffsetY + (frame.height - menu.m_fGridHeight) * 0.5f + iRow * (menu.m_fGridHeight + menu.m_fGridSpanY) + menu.m_fGridHeight * 0.5f;
			TestHost.Click(frame.x + menu.fOffsetX + frame.width * 0.5f, y);
		}
	}

	// A click on a dialog's button once the dialog may take it (the dialogs ignore clicks for up to two seconds
	// of real time after they show), then its fade-out (up to a second) to the end.
	public static void DialogClick(float x, float y)
	{
		float fUntil = Time.realtimeSinceStartup + 2.1f;
		TestHost.RunUntil(() => Time.realtimeSinceStartup > fUntil, 5000);
		TestHost.Click(x, y);
		fUntil = Time.realtimeSinceStartup + 1.1f;
		TestHost.RunUntil(() => Time.realtimeSinceStartup > fUntil, 5000);
	}

	// The scene as the game loads it, built by the example.
	public static void LoadScene(string sName)
	{
		Application.LoadLevel(sName);
		EngineHost.RunFrames(2);
	}

	// The page's hint, shown on a first visit, takes every click until a click closes it.
	public static void ClosePrompt()
	{
		if (!TestHost.RunUntil(() => CUIPrompt.IsActive, 10))
			return;
		for (int i = 0; i < 3 && CUIPrompt.IsActive; i++)
			DialogClick(512, 700);
		Assert.False(CUIPrompt.IsActive);
	}
}
