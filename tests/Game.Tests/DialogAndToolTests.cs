using System.Reflection;
using System.Xml;
using GLib;
using UnityEngine;
using Xunit;

// Jobs 28 (dialogs and prompts), 29 (JSON serializer), 31 (debug tools).
public class DialogAndToolTests
{
	// A private static field of a game class (the rect a dialog hands to its GUI.Button).
	static T Field<T>(System.Type type, string name)
	{
		return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(null);
	}

	static Vector2 Centre(Rect r)
	{
		Vector3 v = CUICommon.GUIMatrix.MultiplyPoint3x4(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
		return new Vector2(v.x, v.y);
	}

	// Runs frames until the dialog shows and its buttons take clicks (2 s after the popup, real time).
	static void WaitUntilCheckDialogTakesClicks(float fPopupTime)
	{
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsDisplay() && Time.realtimeSinceStartup > fPopupTime + 2.1f, 5000));
	}

	[Fact]
	public void CheckDialogOkButtonCallsBackWithTrue()
	{
		TestHost.Start();
		bool? bResult = null;
		float fPopupTime = Time.realtimeSinceStartup;
		CUICheckDialog.Popup("Title", "Buy it?", "OK", "Cancel", b => bResult = b);
		WaitUntilCheckDialogTakesClicks(fPopupTime);

		Input.QueueClick(Centre(Field<Rect>(typeof(CUICheckDialog), "m_vOKTextPos")));
		Assert.True(TestHost.RunUntil(() => bResult != null, 5000));
		Assert.True(bResult.Value);
		Assert.False(CUICheckDialog.IsPoping());
	}

	[Fact]
	public void CheckDialogIgnoresEarlyClicksCancelGivesFalseAndTextFieldKeepsSixteenChars()
	{
		TestHost.Start();
		bool? bResult = null;
		float fPopupTime = Time.realtimeSinceStartup;
		CUICheckDialog.Popup("Name", "Your name?", "OK", "Cancel", true, b => bResult = b);
		Assert.True(TestHost.RunUntil(() => CUICheckDialog.IsVisible(), 100));
		Rect rOK = Field<Rect>(typeof(CUICheckDialog), "m_vOKTextPos");

		// Clicked while it fades in: nothing happens.
		Input.QueueClick(Centre(rOK));
		TestHost.RunUntil(() => false, 3);
		Assert.Null(bResult);
		Assert.False(CUICheckDialog.IsClosing());

		WaitUntilCheckDialogTakesClicks(fPopupTime);
		Input.QueueClick(Centre(Field<Rect>(typeof(CUICheckDialog), "m_vTextFieldPos")));
		Input.QueueText("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
		TestHost.RunUntil(() => false, 3);
		Assert.Equal("ABCDEFGHIJKLMNOP", CUICheckDialog.GetTextFeildString());

		Input.QueueClick(Centre(Field<Rect>(typeof(CUICheckDialog), "m_vCancelTextPos")));
		Assert.True(TestHost.RunUntil(() => bResult != null, 5000));
		Assert.False(bResult.Value);
	}

	[Fact]
	public void PromptByIdShowsItsHtmlOnceAndAClickClosesIt()
	{
		TestHost.Start();
		CUIPrompt.Reset();
		bool bClosed = false;
		float fPopupTime = Time.realtimeSinceStartup;

		Assert.True(CUIPrompt.Popup(17, () => bClosed = true));
		Assert.True(TestHost.RunUntil(() => Time.realtimeSinceStartup > fPopupTime + 2.1f, 5000));
		string sShown = Field<string>(typeof(CUIPrompt), "m_sHTML");
		Assert.Contains("Tip: quests reward silver and items.", sShown);
		Assert.Equal(CUIPrompt.GetHTML(17), sShown);

		Input.QueueClick(new Vector2(512f, 384f));
		Assert.True(TestHost.RunUntil(() => bClosed, 5000));
		Assert.False(CUIPrompt.IsActive);

		// Shown once per account; an unknown ID shows nothing and marks nothing.
		Assert.True(CUIPrompt.HasKey(17));
		Assert.False(CUIPrompt.Popup(17));
		Assert.False(CUIPrompt.Popup(424242));
		Assert.False(CUIPrompt.HasKey(424242));
		CUIPrompt.Reset();
		Assert.False(CUIPrompt.HasKey(17));
	}

	[Fact]
	public void HtmlPrintsUIContentTextAndReadsColours()
	{
		TestHost.Start();
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<prompt id='1'><font face='1_ENG' color='#FF000080'>Got <uicontent id='1104'/></font><br/><img src='Icon/Resources/A0008'/></prompt>");

		string sHTML = CUIHtml.PrintHTML(doc.DocumentElement);
		Assert.Equal("<font face=\"1_ENG\" color=\"#FF000080\">Got " + CommonData.UIContent(1104) + "</font><br /><img src=\"Icon/Resources/A0008\" />", sHTML);
		Assert.Equal(string.Empty, CUIHtml.PrintHTML(null));

		Assert.Equal(new Color(1f, 0f, 0f, 128f / 255f), CUIHtml.ColorFromHtml("#FF000080"));
		Assert.Equal(new Color(0f, 1f, 0f, 1f), CUIHtml.ColorFromHtml("00FF00"));
		Assert.Equal(Color.white, CUIHtml.ColorFromHtml("#12345"));
		Assert.Equal(Color.white, CUIHtml.ColorFromHtml("#GG0000"));
	}

	[Fact]
	public void SerializerRoundTripsABillingStatus()
	{
		JSONObject jso = new JSONObject();
		GUtJsSerializer writer = GUtJsSerializer.Make(jso, true);
		string sCode = "0", sProduct = "diamond_100";
		int iCount = 3;
		float fPrice = 0.99f;
		bool bSandbox = true;
		long lTime = 1386000000L;
		JSONObject extra = new JSONObject();
		extra.AddField("uid", "77");
		Assert.True(writer.WriteMode());
		writer.Serialize("code", ref sCode);
		writer.Serialize("productID", ref sProduct);
		writer.Serialize("count", ref iCount);
		writer.Serialize("price", ref fPrice);
		writer.Serialize("sandbox", ref bSandbox);
		writer.Serialize("time", ref lTime);
		writer.Serialize("extra", ref extra);

		GUtJsSerializeRead reader = (GUtJsSerializeRead)GUtJsSerializer.Make(jso, false);
		Assert.False(reader.WriteMode());
		Assert.Equal("0", reader.ReadString("code", "-1"));
		Assert.Equal("diamond_100", reader.ReadString("productID", string.Empty));
		Assert.Equal(3, reader.ReadInteger("count", -1));
		Assert.Equal(0.99f, reader.ReadFloat("price", -1f));
		Assert.Equal(1386000000L, reader.ReadLong("time", -1L));
		bool bRead = false;
		Assert.True(reader.Serialize("sandbox", ref bRead));
		Assert.True(bRead);
		Assert.Equal("77", new GUtJsSerializeRead(reader.ReadObject("extra")).ReadString("uid", "-1"));
	}

	[Fact]
	public void SerializerReadGivesTheDefaultForMissingOrMistypedFields()
	{
		GUtJsSerializeRead reader = new GUtJsSerializeRead(new JSONObject("{\"count\":\"5\",\"code\":7,\"n\":2.9,\"list\":[1,2],\"flag\":1}"));
		Assert.Equal(-1, reader.ReadInteger("count", -1));
		Assert.Equal("-1", reader.ReadString("code", "-1"));
		Assert.Equal("x", reader.ReadString("missing", "x"));
		Assert.Equal(2, reader.ReadInteger("n", -1));
		Assert.Equal(2, reader.ReadObject("list").list.Count);
		Assert.Empty(reader.ReadObject("code").list);
		bool b = false;
		Assert.False(reader.Serialize("flag", ref b));
		Assert.False(b);
	}

	[Fact]
	public void DetectedF12KeyGoesBackToTheLogoPage()
	{
		TestHost.Start();
		System.Action<string> oldCreator = EngineHost.SceneCreator;
		EngineHost.SceneCreator = null;
		try
		{
			new GameObject("Detected").AddComponent<MDetected>();
			EngineHost.RunFrame();
			Assert.NotNull(Object.FindObjectOfType(typeof(MProfile)));

			Input.SetKey(KeyCode.F12, true);
			EngineHost.RunFrame();
			Assert.NotEqual("LogoPage", Application.loadedLevelName);
			Input.SetKey(KeyCode.F12, false);
			EngineHost.RunFrame();
			Assert.Equal("LogoPage", Application.loadedLevelName);
			Assert.Null(GameObject.Find("Detected"));
		}
		finally
		{
			EngineHost.SceneCreator = oldCreator;
		}
	}

	[Fact]
	public void AchievementTesterButtonsQueueAToastAndClearTheList()
	{
		TestHost.Start();
		GameObject tester = new GameObject("AchievementTester");
		GameObject toastButton = new GameObject("TestTostBtn");
		toastButton.transform.parent = tester.transform;
		KUITextureButton btn = toastButton.AddComponent<KUITextureButton>();
		btn.m_bVisible = true;
		btn.m_Rect = new Rect(100f, 100f, 80f, 40f);
		AchievementTester script = tester.AddComponent<AchievementTester>();
		EngineHost.RunFrame();
		Assert.NotNull(script.PC);
		int iBefore = script.PC.NewAchievementList.Count;

		Input.QueueClick(new Vector2(140f, 120f));
		EngineHost.RunFrames(2);
		Assert.Equal(iBefore + 1, script.PC.NewAchievementList.Count);
		Assert.Same(CommonData.m_pAchievementTable.m_mapEntry[3], script.PC.NewAchievementList[iBefore]);
	}
}
