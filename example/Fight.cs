// The start's fight scene and the model prefabs (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// A fight: the main controller (tag "main_control", found by name too), the HUD root (K2HUD_Main with
	// its "ShopPanel"), the pause and HUD controllers, the monster arrow and wave-clear HUDs, the path
	// finders and the camera. MainController instantiates the "FightingRecord" prefab when no record is
	// kept from before; the prefab isn't here, so its object is made then.
	static void FightScene()
	{
		// SmoothFollow is declared without "public", so it is named through the game's assembly.
		Tagged("MainCamera", Obj("Main Camera", typeof(Camera), typeof(MainController).Assembly.GetType("SmoothFollow")));
		if (GameObject.Find("FightingRecord") == null)
			Obj("FightingRecord", typeof(FightingRecord));
		Obj("PathFind", typeof(PathFinder));
		Obj("FlyPathFind", typeof(PathFinder));
		Obj("PauseController", typeof(PauseController));
		Obj("Controller", typeof(HUDController));
		Obj("HUDTip", typeof(HUDTip));
		// The wave-clear banner draws its two digits in two rects.
		Obj("HUDWaveClear", typeof(HUDWaveClear)).GetComponent<HUDWaveClear>().waveNumberRect = new Rect[2];
		GameObject hud = Obj("HUD", typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2HUD_Main));
		Obj("ShopPanel", hud);
		// The HUD's parts, inspector references of K2HUD_Main: the top-right stage and reward texts (used
		// without a check), the player's stats with the kill count, the pad of attack and item buttons.
		K2HUD_Main main = hud.GetComponent<K2HUD_Main>();
		GameObject tr = Obj("HUD_TR", hud, typeof(K2HUD_TR));
		main.HUD_TR = tr.GetComponent<K2HUD_TR>();
		main.HUD_TR.StageInfoLabel = Label("StageInfo", tr);
		main.HUD_TR.CoinBonusLabel = Label("CoinBonus", tr);
		GameObject stats = Obj("PlayerStats", hud, typeof(K2HUD_PlayerStats));
		main.PlayerStats = stats.GetComponent<K2HUD_PlayerStats>();
		main.PlayerStats.KillCountLabel = Obj("KillCount", stats, typeof(UILabel)).GetComponent<UILabel>();
		main.MainPad = Obj("MainPad", hud, typeof(K2HUD_MainPad)).GetComponent<K2HUD_MainPad>();
		Tagged("main_control", Obj("MainController", typeof(DestroyController), typeof(MainController)));
	}

	// The models (art that isn't here) as blank placeholders, once the tables are loaded: the player's base
	// models with the scripts the code finds on them (the fight's also move), the parts CPlayer builds from
	// the item table, in each folder it picks by slot and weapon, the monsters (which take their attributes
	// from the monster table) and the items and gears dropped in a fight.
	static void ModelPrefabs()
	{
		foreach (string sBase in new string[] { "human_base", "human_base_skean", "human_base_hammer", "human_base_bow", "robot_base", "robot_base_sword", "robot_base_knife", "robot_base_gun" })
		{
			GameObject model = EngineHost.Prefab("PC/Base/" + sBase);
			model.AddComponent<CCharacterAttr>();
			model.AddComponent<SuperCharController>();
		}
		foreach (ItemTableEntry item in CommonData.m_pItemTable.m_mapEntry.Values)
		{
			foreach (string sName in new string[] { item.m_sModelName, item.m_sFemaleModelName })
			{
				if (sName.Length < 7)
					continue;
				foreach (string sFolder in new string[] { sName.Substring(0, 7), sName.Substring(0, 4), "weapon/skean", "weapon/hammer", "weapon/bow", "weapon/sword", "weapon/knife", "weapon/gun" })
					EngineHost.Prefab("PC/" + sFolder + "/" + sName);
			}
			EngineHost.Prefab("SceneObject/" + item.m_sModelName);
		}
		// A monster: its attributes, AI, movement and animation scripts; the animation plays its sounds on a
		// copy of a sound-player prefab.
		GameObject sound = EngineHost.Prefab("blank_sound");
		sound.AddComponent<PlaySound>().audioSource = sound.AddComponent<AudioSource>();
		Assembly game = typeof(MainController).Assembly;
		foreach (CMonsterEntry monster in CommonData.m_pMonsterTable.m_mapEntry.Values)
		{
			if (Resources.Load(monster.m_sModel) != null)
				continue;
			GameObject model = EngineHost.Prefab(monster.m_sModel);
			model.AddComponent<Animation>();
			Part(model, "APControl");
			model.AddComponent<CCharacterAttr>();
			model.AddComponent<NPCController>();
			model.AddComponent(game.GetType("NPCWalkAround"));
			if (monster.m_sModel.StartsWith("Monster/"))
				model.AddComponent<NPCAI>();     // a monster thinks; a scene object (a barrel) doesn't
			((AnimationHandler)model.AddComponent(game.GetType("NPCAnimation"))).audioSource = sound.GetComponent<AudioSource>();
		}
		foreach (CGearEntry gear in CommonData.m_pGearTable.m_mapEntry.Values)
			EngineHost.Prefab(gear.m_sModelName);
	}
}
