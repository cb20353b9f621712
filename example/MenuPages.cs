// The start's orbit main page, level, arena, score and quest pages (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The old orbit main page ("TheMain" is found by LevelMenu and MNetDelegate); its stations are the
	// objects MainPage looks up by name, placed on a ring of control points named by number: "1" in front
	// of the camera (screen centre, "click 512 384"), "2" to the right (845, 384), "3" to the left (179, 384).
	// A tap on a side station turns it to the front, a tap on the front one opens its page.
	static void MainPageScene()
	{
		Tagged("MainCamera", Obj("Main Camera", typeof(Camera))).transform.position = new Vector3(0, 0, -3);
		Obj("mainpage_fire");
		// The stations are particle icons, tapped through their colliders; their renderer's second material
		// is tinted, the third is the lock.
		GameObject[] stations = { Obj("2.1_LevelPage_01", typeof(BoxCollider)), Obj("2.2_ArenaPage_01", typeof(BoxCollider)),
			Obj("2.5_Continue", typeof(BoxCollider)) };
		foreach (GameObject station in stations)
			station.AddComponent<ParticleRenderer>().materials = new Material[] { new Material(), new Material(), new Material() };
		GameObject points = Obj("ControlPoints");
		Obj("1", points).transform.position = Vector3.zero;
		Obj("2", points).transform.position = new Vector3(2, 0, 1);
		Obj("3", points).transform.position = new Vector3(-2, 0, 1);
		// The level station's menu: a strip of ten onslaught grids (400 x 400, the first one's inner button at
		// (200, 384) once the strip has settled), then an onslaught's six sections (the first at (240, 287)).
		GameObject levelMenu = Obj("LevelMenu");
		ScrollMenu(levelMenu, "Onslaught");
		CUIScrollMenu strip = levelMenu.GetComponent<CUIScrollMenu>();
		strip.m_rFrameRect = new Rect(112, 184, 800, 400);
		strip.m_iColCount = 10;
		strip.m_fGridWidth = strip.m_fGridHeight = 400;
		Inspector(levelMenu.AddComponent<LevelMenu>()).m_tGrids[0] = new Texture2D(400, 400);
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
		// The skin's bottom-bar buttons are sized by their background pictures (160 x 100, from y 650):
		// shop at (220, 700), event (400, 700), options (580, 700), more games (760, 700).
		foreach (string sStyle in new string[] { "ShopBtn", "EventBtn", "OptionBtn", "MoreGamesBtn" })
			page.m_Skin.GetStyle(sStyle).normal.background = Art("ScenePageData/MainPage/ENG/" + sStyle, 160, 100);
		go.GetComponent<MainPageMenu>().height = 650;
	}

	// ArenaPage sets the textures of the "_BG", "_Stela" and arrow GUITextures.
	static void ArenaScene()
	{
		foreach (string sName in new string[] { "_BG", "_Stela", "k10_p07", "k10_p08" })
			Obj(sName, typeof(GUITexture));
		Inspector(PageWithViewers(typeof(ArenaPage)).AddComponent<ArenaShowcase>());
	}

	// LevelPage tells its two scroll menus apart by name; each has a column for each of the ten onslaughts.
	// The stage menu shows an onslaught's six stages as 100 x 100 icons in two rows from (35, 415): stage
	// 1 at (85, 465), stage 2 at (195, 465), ...; a locked stage shows the lock icon and starts nothing.
	static void LevelScene()
	{
		GameObject go = PageWithViewers(typeof(LevelPage));
		ScrollMenu(go, "Onslaught");
		ScrollMenu(go, "Stage");
		foreach (CUIScrollMenu menu in go.GetComponents(typeof(CUIScrollMenu)))
		{
			menu.m_rFrameRect = menu.m_sName == "Stage" ? new Rect(0, 390, 500, 240) : new Rect(60, 180, 377, 180);
			menu.m_iColCount = 10;
			menu.m_fGridWidth = menu.m_rFrameRect.width;
			menu.m_fGridHeight = menu.m_rFrameRect.height;
		}
		LevelPage page = go.GetComponent<LevelPage>();
		page.m_tLockedStageIcon = Art("ScenePageData/LevelPage_01/ENG/stage_lock", 100, 100);
		for (int i = 0; i < page.m_aStageIcons.Length; i++)
			page.m_aStageIcons[i] = Art("ScenePageData/LevelPage_01/ENG/stage_" + (i + 1), 100, 100);
	}

	// A picture of the engine's assets where the page looks it up by name (Resources, in the page's language
	// folder): blank, but of the art's size, so that the buttons drawn at its size can be pressed.
	static Texture2D Art(string path, int iWidth, int iHeight)
	{
		Texture2D tex = (Texture2D)Resources.Load(path, typeof(Texture));
		tex.LoadImage(new Texture2D(iWidth, iHeight).EncodeToPNG());
		return tex;
	}

	// The fight's record is kept from the fight; ScorePage instantiates its prefab (Setup) when there is none. The
	// page fills the KUI tree under it, found by name: the place and waves cleared, a title and a value for
	// silver, exp, perfects, kills, max combo, friend exp and friend points (labels whose style carries the
	// font the page swaps for the language's), the monster list copied from its bar template (an icon: the
	// page fills a bar's name and count only once its icon art loads, which it doesn't here), the player's
	// bar and the button back to the shop (460, 700).
	static void ScoreScene()
	{
		GameObject page = Page(typeof(ScorePage));
		PageLabel("ClearInfo_Wave", page, new Rect(100, 120, 400, 40));
		PageLabel("ClearInfo_ClearAmount", page, new Rect(100, 160, 400, 40));
		for (int i = 1; i <= 7; i++)
		{
			PageLabel("ScoreTitle" + i, page, new Rect(100, 200 + 50 * i, 200, 40));
			PageLabel("ScoreValue" + i, page, new Rect(300, 200 + 50 * i, 200, 40));
		}
		GameObject drag = PagePart<KUIDragPoint>("NPCInfoDragPoint", page, new Rect(600, 200, 300, 400));
		GameObject list = PagePart<KUIBase>("NPCInfoBarList", drag, new Rect(0, 0, 300, 400));
		GameObject bar = PagePart<KUIBase>("TemplateNPCInfoBar", list, new Rect(0, 0, 300, 80));
		PagePart<KUITexture>("NPCIcon", bar, new Rect(0, 0, 80, 80));
		PagePart<KUIWrap>("PlayerHUDWrap", page, new Rect(0, 0, 1024, 768));
		PagePart<KUITextureButton>("ReturnSceneBtn", page, new Rect(400, 670, 120, 60));
	}

	// A shown part of a page's KUI tree, at its rect inside its parent's (a root part with no parent).
	static GameObject PagePart<T>(string name, GameObject parent, Rect rect) where T : KUIBase
	{
		T part = Obj(name, parent, typeof(T)).GetComponent<T>();
		part.m_Rect = rect;
		part.m_bVisible = true;
		return part.gameObject;
	}

	static void PageLabel(string name, GameObject parent, Rect rect)
	{
		PagePart<KUILabel>(name, parent, rect).GetComponent<KUILabel>().m_CustomStyle.font = (Font)Resources.Load("Font/0_ENG", typeof(Font));
	}

	// The quest page fills the KUI parts it finds by name: the list of the day's quests (a bar copied from
	// its template for each, under the list's drag point; a tap on a bar's button shows that quest: the
	// first at (260, 260), the second at (260, 380)), the chosen quest's name, text and reward, the reward
	// bars for 3, 4 and 5 finished quests and the friend box.
	static void QuestScene()
	{
		GameObject info = Obj("QuestInfo", typeof(KUIBase));
		PageLabel("QuestNameLabel", info, new Rect(500, 200, 400, 40));
		PageLabel("QuestContentLabel", info, new Rect(500, 250, 400, 120));
		foreach (string sReward in new string[] { "Reward1", "Reward2" })
		{
			GameObject reward = PagePart<KUIBase>(sReward, info, new Rect(500, sReward == "Reward1" ? 400 : 460, 300, 60));
			PagePart<KUITexture>("QuestRewardTexture", reward, new Rect(0, 0, 60, 60));
			PageLabel("QuestRewardLabel", reward, new Rect(70, 0, 200, 60));
		}
		GameObject rewards = Obj("RewardInfo", typeof(KUIBase));
		for (int i = 1; i <= 3; i++)
		{
			GameObject bar = PagePart<KUIBase>("Bar" + i, rewards, new Rect(500 + 150 * (i - 1), 560, 140, 100));
			PageLabel("QuestRewardLebel", bar, new Rect(0, 0, 140, 30));
			PageLabel("QuestRewardValueLabel", bar, new Rect(60, 40, 80, 30));
			PagePart<KUITexture>("QuestRewardCompletedTexture", bar, new Rect(0, 0, 140, 100));
			PagePart<KUITexture>("QusetRewardIcon", bar, new Rect(0, 40, 60, 60));
		}
		GameObject title = Obj("TitleBox", typeof(KUIBase));
		PageLabel("ContentLabel", title, new Rect(60, 60, 600, 40));
		PageLabel("FriendInfoLabel", title, new Rect(60, 110, 600, 40));
		PagePart<KUITexture>("AddMoreRequestTexture", title, new Rect(700, 60, 200, 80));
		GameObject template = PagePart<KUIBase>("TemplateQuestListBar", null, new Rect(0, 0, 400, 120));
		PageLabel("NameLabel", template, new Rect(20, 20, 300, 40));
		PageLabel("CompletedPersentLabel", template, new Rect(320, 20, 80, 40));
		PagePart<KUITexture>("CompletedTexture", template, new Rect(320, 20, 60, 60));
		PagePart<KUITextureButton>("Bound", template, new Rect(0, 0, 400, 120));
		Obj("TemplateQuestListChain", typeof(KUIBase));

		GameObject page = Page(typeof(QuestPage));
		GameObject list = PagePart<KUIDragPoint>("QuestListDragPoint", page, new Rect(60, 200, 400, 360));
		PagePart<KUIBase>("AFirstDraw", list, new Rect(0, 0, 400, 360));
		PagePart<KUIWrap>("PlayerHUDWrap", page, new Rect(0, 0, 1024, 768));
	}

	// The news page fills its five-day reward track (each day's reward label and its open and done marks,
	// under "DailyRewardMap"); its return button (460, 700) goes back to the orbit main page.
	static void NewsScene()
	{
		GameObject page = Page(typeof(NewsPage));
		GameObject map = PagePart<KUIBase>("DailyRewardMap", page, new Rect(60, 200, 900, 200));
		for (int i = 1; i <= 5; i++)
		{
			GameObject day = PagePart<KUIBase>("DailyReward" + i, map, new Rect(180 * (i - 1), 0, 160, 200));
			PagePart<KUITexture>("symbol1", day, new Rect(0, 0, 160, 120));
			PagePart<KUITexture>("symbol2", day, new Rect(0, 0, 160, 120));
			PageLabel("RewardLabel", day, new Rect(0, 130, 160, 40));
		}
		PagePart<KUIWrap>("PlayerHUDWrap", page, new Rect(0, 0, 1024, 768));
		PagePart<KUITextureButton>("ReturnSceneBtn", page, new Rect(400, 670, 120, 60));
	}

	// The debug scene that LoadingPage opens on F12 (CommonData.LoadTestScene): the key watcher MDetected
	// (it turns the profiler on; F12 goes back to LogoPage) and the achievement tester with the KUI parts
	// it finds by name: the player's and the remaining achievements, each listed from the bar template,
	// and its buttons to clear all achievements (160, 700) and to send a test toast (400, 700), which the
	// toast shows in the tester's wrap.
	static void TestScene()
	{
		Obj("Detected", typeof(MDetected));
		AchievementToast();
		GameObject bar = PagePart<KUIBase>("TemplateAchievementBar", null, new Rect(0, 0, 400, 60));
		PagePart<KUITexture>("Icon", bar, new Rect(0, 0, 60, 60));
		PageLabel("NameLabel", bar, new Rect(70, 0, 330, 60));
		GameObject tester = Obj("AchievementTester", typeof(AchievementTester));
		foreach (string sList in new string[] { "PlayerAchievementDragPoint", "RemainingAchievementDragPoint" })
		{
			GameObject list = PagePart<KUIDragPoint>(sList, tester, new Rect(sList.StartsWith("Player") ? 60 : 540, 100, 400, 480));
			PagePart<KUIBase>("AFirstDraw", list, new Rect(0, 0, 400, 480));
		}
		PagePart<KUITextureButton>("ClearAllAchievementBtn", tester, new Rect(100, 670, 120, 60));
		PagePart<KUITextureButton>("TestTostBtn", tester, new Rect(340, 670, 120, 60));
		PagePart<KUIWrap>("ToastWrap", tester, new Rect(0, 0, 1024, 768));
	}
}
