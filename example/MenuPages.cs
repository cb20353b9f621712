// The start's orbit main page, level, arena, score and quest pages (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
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
}
