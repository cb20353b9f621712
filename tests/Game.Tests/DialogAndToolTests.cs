/*
 * Exercises the game's dialogs and prompts, its HTML helper, the system message queue, the NGUI
 * message box, the JSON serializer and the debug scene's tools. Each test boots the engine through
 * TestHost and drives it frame by frame with queued clicks, keys and text, reading private fields
 * through TestHost.Field to see what is shown. Much of this state is static and outlives a test,
 * so each test restores what it changes: the scene creator, the console writers, saved keys and
 * the profiler overlay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GLib;
using UnityEngine;
using Xunit;

// Dialogs and prompts, the JSON serializer, the debug tools.
public class DialogAndToolTests
{
	[Fact]
	public void LoginCheckDialogLeftButtonGoesToTheLoginPage()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		// The scene creator is cleared for the duration of the test and put back in finally, so
		// later tests get the original creator again.
		System.Action<string> oldCreator = EngineHost.SceneCreator;
		EngineHost.SceneCreator = null;
		try
		{
			// Taken before the dialog opens, because WaitUntilCheckDialogTakesClicks measures its
			// wait from this moment.
			float fPopupTime = Time.realtimeSinceStartup;
			CWebAPI.CheckLogin();
			TestHost.WaitUntilCheckDialogTakesClicks(fPopupTime);

			// Buttons side by side (SetButtonPosType(1)); the left one answers true.
			Rect rOK = TestHost.Field<Rect>(typeof(CUICheckDialog), "m_vOKTextPos");
			// Both button rects share one y, which shows the side-by-side layout, so the OK rect
			// is the left button.
			Assert.Equal(TestHost.Field<Rect>(typeof(CUICheckDialog), "m_vCancelTextPos").y, rOK.y);
			Input.QueueClick(TestHost.CentreOnScreen(rOK));
			Assert.True(TestHost.RunUntil(() => Application.loadedLevelName == "LoadingPage", 5000));
			// NextLoadingPage names the scene that LoadingPage opens next.
			Assert.Equal("LoginPage", MPlayerPrefab.GetString("NextLoadingPage", string.Empty));
			Assert.False(CUICheckDialog.IsPoping());
		}
		finally
		{
			EngineHost.SceneCreator = oldCreator;
			// Deleted so a later test does not inherit this destination.
			MPlayerPrefab.DeleteKey("NextLoadingPage");
		}
	}

	[Fact]
	public void CheckDialogIgnoresEarlyClicksCancelGivesFalseAndTextFieldKeepsSixteenChars()
	{
		TestHost.Start();
		bool? bResult = null;
		float fPopupTime = Time.realtimeSinceStartup;
		CUICheckDialog.Popup("Name", "Your name?", "OK", "Cancel", true, b => bResult = b);
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsVisible(), 100));

		// Clicked while it fades in: nothing happens.
		Input.QueueClick(TestHost.CheckDialogPart("m_vOKTextPos"));
		// A condition that never holds just runs the given number of frames, here three.
		TestHost.RunUntil(() => false, 3);
		Assert.Null(bResult);
		Assert.False(CUICheckDialog.IsClosing());

		TestHost.WaitUntilCheckDialogTakesClicks(fPopupTime);
		Input.QueueClick(TestHost.CheckDialogPart("m_vTextFieldPos"));
		Input.QueueText("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
		TestHost.RunUntil(() => false, 3);
		// Twenty-six letters were typed and only the first sixteen are kept.
		Assert.Equal("ABCDEFGHIJKLMNOP", CUICheckDialog.GetTextFeildString());

		Input.QueueClick(TestHost.CheckDialogPart("m_vCancelTextPos"));
		Assert.True(TestHost.RunUntil(() => bResult != null, 5000));
		Assert.False(bResult.Value);
	}

	[Fact]
	public void PromptByIdShowsItsHtmlOnceAndAClickClosesIt()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);    // the boot has loaded prompt.xml
		// Reset clears the per-account "already shown" marks, so ID 17 can pop up in this run.
		CUIPrompt.Reset();
		bool bClosed = false;
		float fPopupTime = Time.realtimeSinceStartup;

		Assert.True(CUIPrompt.Popup(17, () => bClosed = true));
		// Runs frames until more than 2.1 s of real time have passed since the popup, and only
		// then reads the shown HTML.
		Assert.True(TestHost.RunUntil(() => Time.realtimeSinceStartup > fPopupTime + 2.1f, 5000));
		string sShown = TestHost.Field<string>(typeof(CUIPrompt), "m_sHTML");
		Assert.Contains("Tip: quests reward silver and items.", sShown);
		// What is shown is exactly the text that GetHTML returns for the same ID.
		Assert.Equal(CUIPrompt.GetHTML(17), sShown);

		Input.QueueClick(new Vector2(512f, 384f));
		Assert.True(TestHost.RunUntil(() => bClosed, 5000));
		Assert.False(CUIPrompt.IsActive);

		// Shown once per account; an unknown ID shows nothing and marks nothing.
		Assert.True(CUIPrompt.HasKey(17));
		// A second Popup for an ID already marked returns false and shows nothing.
		Assert.False(CUIPrompt.Popup(17));
		Assert.False(CUIPrompt.Popup(424242));
		Assert.False(CUIPrompt.HasKey(424242));
		CUIPrompt.Reset();
		Assert.False(CUIPrompt.HasKey(17));
	}

	// 333 rolls in steps of 3 that pass it; the last number still ends on its result.
	[Fact]
	public void ScorePromptRollsEachNumberUpToItsResultBeforeAClickCloses()
	{
		TestHost.Start();
		// Standard error is captured so the test can require that the rolling logs nothing; it is
		// restored in finally.
		System.IO.TextWriter oldError = System.Console.Error;
		System.IO.StringWriter error = new System.IO.StringWriter();
		System.Console.SetError(error);
		try
		{
			bool bClosed = false;
			// %SILVER and %HONOR take the list's values in order, 250 and then 333.
			CUIPrompt.Popup("<font color='#FFFFFF'>Silver %SILVER Friendship %HONOR</font>", () => bClosed = true, new ArrayList { 250, 333 });
			// The rolling index reads -1 once every number has reached its result.
			Assert.True(TestHost.RunUntil(() => TestHost.Field<int>(typeof(CUIPrompt), "m_iScoreRollingIndex") == -1, 10000));
			Assert.Equal("<font color='#FFFFFF'>Silver 250 Friendship 333</font>", TestHost.Field<string>(typeof(CUIPrompt), "m_sHTML"));

			Input.QueueClick(new Vector2(512f, 384f));
			Assert.True(TestHost.RunUntil(() => bClosed, 5000));
			Assert.Equal(string.Empty, error.ToString());
		}
		finally
		{
			System.Console.SetError(oldError);
		}
	}

	[Fact]
	public void HtmlPrintsUIContentTextAndReadsColours()
	{
		TestHost.Start();
		XmlDocument doc = new XmlDocument();
		// The source uses single quotes and a uicontent element that stands for a localized UI
		// string.
		doc.LoadXml("<prompt id='1'><font face='1_ENG' color='#FF000080'>Got <uicontent id='1104'/></font><br/><img src='Icon/Resources/A0008'/></prompt>");

		string sHTML = CUIHtml.PrintHTML(doc.DocumentElement);
		// The uicontent element is replaced by CommonData.UIContent(1104), attributes come out in
		// double quotes, and empty elements are written as "<br />".
		Assert.Equal("<font face=\"1_ENG\" color=\"#FF000080\">Got " + CommonData.UIContent(1104) + "</font><br /><img src=\"Icon/Resources/A0008\" />", sHTML);
		Assert.Equal(string.Empty, CUIHtml.PrintHTML(null));

		// #RRGGBBAA form: FF gives red 1, and 80 = 128 gives alpha 128/255.
		Assert.Equal(new Color(1f, 0f, 0f, 128f / 255f), CUIHtml.ColorFromHtml("#FF000080"));
		// Without '#' the text still parses, and a missing alpha pair gives alpha 1.
		Assert.Equal(new Color(0f, 1f, 0f, 1f), CUIHtml.ColorFromHtml("00FF00"));
		// Five digits and non-hex digits both fall back to white.
		Assert.Equal(Color.white, CUIHtml.ColorFromHtml("#12345"));
		Assert.Equal(Color.white, CUIHtml.ColorFromHtml("#GG0000"));
	}

	[Fact]
	public void SystemMessagesShowOneAtATimeAndQueueAtMostFive()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		// A notice of an earlier test may still be up (the state is static): let it run out first.
		Assert.NotNull(CUISystemMsg.Instance);
		// Waits until no earlier notice is active, so "first" is the one shown next.
		Assert.True(TestHost.RunUntil(() => !TestHost.Field<bool>(typeof(CUISystemMsg), "m_bActive"), 10000));
		CUISystemMsg.Popup("first");
		// Six more popups, "msg 2" through "msg 7", arrive while "first" is showing.
		for (int i = 2; i <= 7; i++)
			CUISystemMsg.Popup("msg " + i);
		// One frame is enough for "first" to become the shown message.
		EngineHost.RunFrame();
		Assert.Equal("first", TestHost.Field<string>(typeof(CUISystemMsg), "m_sMsg"));

		// Each notice stays 3 s (real time); the ring holds five waiting ones, so "msg 7" is dropped.
		Assert.True(TestHost.RunUntil(() => TestHost.Field<string>(typeof(CUISystemMsg), "m_sMsg") == "msg 2", 5000));
		var waiting = TestHost.Field<Dictionary<int, CSystemMsg>>(typeof(CUISystemMsg), "m_mapMsg");
		// Worked count: "msg 2" to "msg 6" fill the five waiting slots and "msg 7" finds none;
		// once "msg 2" is shown, four remain. OrderBy is there because dictionary order is not
		// fixed.
		Assert.Equal(new[] { "msg 3", "msg 4", "msg 5", "msg 6" }, waiting.Values.Select(m => m.m_sMsg).OrderBy(m => m));
	}

	[Fact]
	public void NGUIMessageBoxReportsTheClickedButtonAndThenShowsTheQueuedBox()
	{
		TestHost.Start();
		Application.LoadLevel("NGUIMain");
		// Three frames let the scene build SystemUI before it is looked up.
		EngineHost.RunFrames(3);
		NGUICommonSystemUI systemUI = GameObject.Find("SystemUI").GetComponent<NGUICommonSystemUI>();
		NGUIMessageBox box = systemUI.MessageBox;
		NGUIDynamicMenuBase menu = box.MessageButtons.DynamicMenu;

		var events = new List<NGUICommonSystemUI.EMessageBoxButtonEvent>();
		// OKCancel builds two menu items, and the second one is Cancel.
		systemUI.ShowMessageBox("Not enough coins", "Shop", NGUIMessageBox.EButtonsType.OKCancel, (id, e) => events.Add(e));
		Assert.Equal("Not enough coins", box.DescriptionLabel.text);
		Assert.Equal(2, menu.Items.Count);
		Assert.Equal("Cancel", ((GameObject)menu.Items[1]).GetComponent<NGUIMessageBoxButton>().Caption);
		// A second box waits while the first is up.
		systemUI.ShowMessageBox("Locked", "Level");
		EngineHost.RunFrame();
		// The second box only waits; even after a frame the first one's text stays.
		Assert.Equal("Not enough coins", box.DescriptionLabel.text);

		((GameObject)menu.Items[1]).SendMessage("OnClick");
		Assert.Equal(new[] { NGUICommonSystemUI.EMessageBoxButtonEvent.Cancel }, events);
		EngineHost.RunFrames(2);
		Assert.Equal("Locked", box.DescriptionLabel.text);
		// The queued box, shown without a button type, has a single button.
		Assert.Single(menu.Items);
	}

	[Fact]
	public void SerializerRoundTripsABillingStatus()
	{
		JSONObject jso = new JSONObject();
		// With true, Make gives a writer; with false (as below), it gives a GUtJsSerializeRead
		// over the same JSONObject.
		GUtJsSerializer writer = GUtJsSerializer.Make(jso, true);
		string sCode = "0", sProduct = "diamond_100";
		int iCount = 3;
		float fPrice = 0.99f;
		bool bSandbox = true;
		long lTime = 1386000001L;
		JSONObject extra = new JSONObject();
		extra.AddField("uid", "77");
		Assert.True(writer.WriteMode());
		writer.Serialize("code", ref sCode);
		writer.Serialize("productID", ref sProduct);
		writer.Serialize("count", ref iCount);
		writer.Serialize("price", ref fPrice);
		writer.Serialize("sandbox", ref bSandbox);
		writer.Serialize("time", ref lTime);
		// A JSONObject is stored as a nested object.
		writer.Serialize("extra", ref extra);

		GUtJsSerializeRead reader = (GUtJsSerializeRead)GUtJsSerializer.Make(jso, false);
		Assert.False(reader.WriteMode());
		Assert.Equal("0", reader.ReadString("code", "-1"));
		Assert.Equal("diamond_100", reader.ReadString("productID", string.Empty));
		Assert.Equal(3, reader.ReadInteger("count", -1));
		Assert.Equal(0.99f, reader.ReadFloat("price", -1f));
		Assert.Equal(1386000001L, reader.ReadLong("time", -1L));
		bool bRead = false;
		// On a reader, Serialize fills the ref from the field and returns true when it could read
		// it.
		Assert.True(reader.Serialize("sandbox", ref bRead));
		Assert.True(bRead);
		// ReadObject gives the nested JSONObject, which is then wrapped in a new reader.
		Assert.Equal("77", new GUtJsSerializeRead(reader.ReadObject("extra")).ReadString("uid", "-1"));
	}

	[Fact]
	public void SerializerReadGivesTheDefaultForMissingOrMistypedFields()
	{
		// Each field has the wrong type for the read that follows.
		GUtJsSerializeRead reader = new GUtJsSerializeRead(new JSONObject("{\"count\":\"5\",\"code\":7,\"n\":2.9,\"list\":[1,2],\"flag\":1}"));
		// The string "5" is not read as an integer, so the default comes back.
		Assert.Equal(-1, reader.ReadInteger("count", -1));
		Assert.Equal("-1", reader.ReadString("code", "-1"));
		Assert.Equal("x", reader.ReadString("missing", "x"));
		// 2.9 read as an integer gives 2: the value is truncated, not rounded.
		Assert.Equal(2, reader.ReadInteger("n", -1));
		Assert.Equal(2, reader.ReadObject("list").list.Count);
		// A number read as an object gives an object with an empty list.
		Assert.Empty(reader.ReadObject("code").list);
		bool b = false;
		// 1 is not a bool, so Serialize returns false and leaves b untouched.
		Assert.False(reader.Serialize("flag", ref b));
		Assert.False(b);
	}

	// The debug scene "Test" (LoadingPage opens it on F12), as the start builds it. Its MDetected turns the
	// profiler's overlay on for the rest of the run, so each test turns it off at its end.
	static void OpenTestScene()
	{
		TestHost.Start();
		Application.LoadLevel("Test");
		// One frame lets the scene's objects start.
		EngineHost.RunFrame();
	}

	[Fact]
	public void DetectedF12KeyGoesBackToTheLogoPage()
	{
		OpenTestScene();
		Assert.NotNull(GameObject.Find("#Daemon").GetComponent<MProfile>());

		// Pressing F12 alone changes nothing; only on release does LogoPage load.
		Input.SetKey(KeyCode.F12, true);
		EngineHost.RunFrame();
		Assert.Equal("Test", Application.loadedLevelName);
		Input.SetKey(KeyCode.F12, false);
		EngineHost.RunFrame();
		Assert.Equal("LogoPage", Application.loadedLevelName);
		// The Detected object is gone once LogoPage loads.
		Assert.Null(GameObject.Find("Detected"));
		MProfile.Active(false);
	}

	[Fact]
	public void ProfilerOverlayTextureButtonListsTheLoadedTextures()
	{
		OpenTestScene();
		// Loaded so alpha_50 is among the textures the list prints.
		Resources.Load("Common/alpha_50", typeof(Texture));
		MProfile profile = GameObject.Find("#Daemon").GetComponent<MProfile>();
		Rect rWindow = TestHost.Field<Rect>(typeof(MProfile), "m_rWindowRect", profile);

		// The button's listing goes to standard output, which is captured here and restored in
		// finally.
		System.IO.TextWriter oldOut = System.Console.Out;
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.Console.SetOut(output);
		try
		{
			// The "m" button, second in the row right of the overlay window.
			Input.QueueClick(new Vector2(rWindow.xMax + 22f + 11f, rWindow.yMin + 11f));
			EngineHost.RunFrames(2);
		}
		finally
		{
			System.Console.SetOut(oldOut);
		}
		Assert.Contains("Textures(", output.ToString());
		// The listing marks alpha_50 as new, allowing any whitespace between the two words.
		Assert.Matches(@"new\s+alpha_50", output.ToString());
		MProfile.Active(false);
	}

	[Fact]
	public void AchievementTesterToastButtonQueuesAToast()
	{
		OpenTestScene();
		AchievementTester script = GameObject.Find("AchievementTester").GetComponent<AchievementTester>();
		Assert.NotNull(script.PC);
		// Counted before the click, because earlier toasts may already be queued.
		int iBefore = script.PC.NewAchievementList.Count;

		// The tester's "test toast" button.
		Input.QueueClick(new Vector2(400f, 700f));
		EngineHost.RunFrames(2);
		Assert.Equal(iBefore + 1, script.PC.NewAchievementList.Count);
		// The queued entry is the table's own achievement 3 object, not a copy.
		Assert.Same(CommonData.m_pAchievementTable.m_mapEntry[3], script.PC.NewAchievementList[iBefore]);
		// Turns the overlay off, which the Test scene left on.
		MProfile.Active(false);
	}
}
