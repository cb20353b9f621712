// The start's fight scene and the model prefabs (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The prefab of the HP bar over a monster (built with the models, copied by the fight's HUD).
	const string HPBarPath = "NGUI/Prefabs/HUD/HPBar";

	// A fight: the main controller (tag "main_control", found by name too), the HUD root (K2HUD_Main with
	// its "ShopPanel"), the pause and HUD controllers, the monster arrow and wave-clear HUDs, the path
	// finders and the camera. MainController instantiates the "FightingRecord" prefab (Setup) when no
	// record is kept from before.
	static void FightScene()
	{
		// SmoothFollow is declared without "public", so it is named through the game's assembly.
		Tagged("MainCamera", Obj("Main Camera", typeof(Camera), typeof(MainController).Assembly.GetType("SmoothFollow")));
		GameObject pathFind = Obj("PathFind", typeof(PathFinder));
		Obj("FlyPathFind", typeof(PathFinder));
		Obj("PauseController", typeof(PauseController));
		Obj("Controller", typeof(HUDController));
		// The toast of a new achievement or quest, which the HUD controller hands the player.
		AchievementToast();
		Obj("HUDTip", typeof(HUDTip));
		// The wave-clear banner draws its two digits in two rects.
		Obj("HUDWaveClear", typeof(HUDWaveClear)).GetComponent<HUDWaveClear>().waveNumberRect = new Rect[2];
		GameObject hud = Obj("HUD", typeof(UIRoot), typeof(NGUIControlRoot), typeof(K2HUD_Main));
		K2HUD_Main main = hud.GetComponent<K2HUD_Main>();
		Obj("ShopPanel", hud);
		main.HUD_HPBar_Panel = Obj("HPBars", hud, typeof(UIPanel)).GetComponent<UIPanel>();
		main.m_HPBarRef = ((GameObject)Resources.Load(HPBarPath)).GetComponent<K2HUD_HPBar>();
		// The HUD's parts, inspector references of K2HUD_Main: the top-right stage and reward texts (used
		// without a check), the player's stats with the kill count and HP, the pad of attack and item buttons.
		GameObject tr = Obj("HUD_TR", hud, typeof(K2HUD_TR));
		main.HUD_TR = tr.GetComponent<K2HUD_TR>();
		main.HUD_TR.StageInfoLabel = Label("StageInfo", tr);
		main.HUD_TR.CoinBonusLabel = Label("CoinBonus", tr);
		GameObject stats = Obj("PlayerStats", hud, typeof(K2HUD_PlayerStats));
		main.PlayerStats = stats.GetComponent<K2HUD_PlayerStats>();
		main.PlayerStats.KillCountLabel = Obj("KillCount", stats, typeof(UILabel)).GetComponent<UILabel>();
		main.PlayerStats.HPPercentLabel = Obj("HPPercent", stats, typeof(UILabel)).GetComponent<UILabel>();
		main.MainPad = Obj("MainPad", hud, typeof(K2HUD_MainPad)).GetComponent<K2HUD_MainPad>();
		// The skill button with its gauge.
		main.MainPad.BluePadButton = Obj("BlueButton", main.MainPad.gameObject, typeof(K2HUD_MainPadButton)).GetComponent<K2HUD_MainPadButton>();
		main.MainPad.BluePadButton.EnergySprite = Obj("Energy", main.MainPad.BluePadButton.gameObject, typeof(UIFilledSprite)).GetComponent<UIFilledSprite>();
		// The stick the player moves with ("stick X Y FRAMES").
		Obj("hud_Joystick_button", hud, typeof(JoystickUI));
		// The scene a stage starts on: with it, a cleared stage opens the exit door rather than ending the fight.
		Tagged("main_control", Obj("MainController", typeof(DestroyController), typeof(MainController))).GetComponent<MainController>().StartSceneName = Application.loadedLevelName;
		// The ground's obstacles, which the path finder scans under "PathFind/Obstacles": a wall 3 units to the
		// side of the player's start, and a fenced well (its inside can't be reached) on the other side.
		GameObject obstacles = Obj("Obstacles", pathFind);
		foreach (float[] box in new float[][] { new float[] { 3f, 0f, 0.6f, 3f }, new float[] { -5f, 6f, 2.4f, 0.6f }, new float[] { -5f, 4f, 2.4f, 0.6f },
			new float[] { -6f, 5f, 0.6f, 2.4f }, new float[] { -4f, 5f, 0.6f, 2.4f } })
		{
			GameObject go = Obj("Box", obstacles, typeof(BoxCollider));
			go.transform.localPosition = new Vector3(box[0], 0f, box[1]);
			go.transform.localScale = new Vector3(box[2], 1f, box[3]);
		}
		// A crate the robot breaks (tag "bsobj"); the path finder scans it under "Collider" until it is broken.
		Tagged("bsobj", Obj("Crate", Obj("Collider"), typeof(BoxCollider))).transform.position = new Vector3(-3f, 0f, -3f);
		// The exit: the door hidden until the stage's last wave is cleared; the player walks into it.
		GameObject door = Tagged("teleport", Obj("TeleportDoor", typeof(BoxCollider), typeof(MainController).Assembly.GetType("TeleportManager")));
		door.transform.position = new Vector3(0f, 0f, 7f);
		door.transform.localScale = new Vector3(2f, 2f, 1f);
		door.GetComponent<BoxCollider>().isTrigger = true;
	}

	// A model (art that isn't here) as a blank prefab carrying what the game's prefabs carry: the tag, the
	// character controller, an Animation with a clip for every pose its pose tables name, the attributes, the
	// scripts, the APControl bone, and the animation handler's sound source (a copy of the sound player).
	static GameObject Model(string sPath, string sTag, CPoseTable[] poses, params Type[] scripts)
	{
		GameObject go = EngineHost.Prefab(sPath);
		go.tag = sTag;
		go.AddComponent<CharacterController>();
		Animation anim = go.AddComponent<Animation>();
		foreach (CPoseTable table in poses)
			foreach (KeyValuePair<int, CPoseEntry> row in table.m_mapEntry)
				foreach (string sClip in row.Value.m_sParams)
					if (row.Key != 0 && sClip.Length > 0 && !char.IsDigit(sClip[0]) && anim[sClip] == null)
					{
						AnimationClip clip = new AnimationClip();
						clip.name = sClip;
						anim.AddClip(clip, sClip);
					}
		go.AddComponent<CCharacterAttr>();
		foreach (Type t in scripts)
			go.AddComponent(t);
		PrefabPart(sPath, "APControl");
		go.GetComponent<AnimationHandler>().audioSource = ((GameObject)Resources.Load("blank_sound")).GetComponent<AudioSource>();
		return go;
	}

	// The models, once the tables are loaded: the player's base models (human and robot, with the poses of
	// their tables), the parts CPlayer builds from the item table, in each folder it picks by slot and
	// weapon, the monsters of the monster table (which take their attributes from it), the breakable scene
	// objects (the wave's barrel, and those DestroyController puts in the scene by name), which a hit breaks
	// but a wave doesn't wait for, and the items and gears dropped in a fight.
	static void ModelPrefabs()
	{
		GameObject sound = EngineHost.Prefab("blank_sound");
		sound.AddComponent<PlaySound>().audioSource = sound.AddComponent<AudioSource>();
		Assembly game = typeof(MainController).Assembly;
		CPoseTable[] human = { CommonData.m_pBoyPoseTable, CommonData.m_pGirlPoseTable };
		CPoseTable[] robot = { CommonData.m_pRobotPoseTable };
		CPoseTable[] monsters = { CommonData.m_pMonsterPoseTable };
		Type[] pc = { typeof(HealthController), typeof(SuperCharAnimation), typeof(SuperCharController) };
		foreach (string sBase in new string[] { "human_base", "human_base_skean", "human_base_hammer", "human_base_bow" })
			Model("PC/Base/" + sBase, "Player", human, pc);
		foreach (string sBase in new string[] { "robot_base", "robot_base_sword", "robot_base_knife", "robot_base_gun" })
			Model("PC/Base/" + sBase, "Player", robot, pc);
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
		foreach (CMonsterEntry monster in CommonData.m_pMonsterTable.m_mapEntry.Values)
		{
			if (Resources.Load(monster.m_sModel) != null)
				continue;
			if (monster.m_sModel.StartsWith("Monster/"))
				Model(monster.m_sModel, "corpse", monsters, typeof(HealthController), typeof(NPCController), game.GetType("NPCWalkAround"), typeof(NPCAI), game.GetType("NPCAnimation"));
			else
				Model(monster.m_sModel, "Untagged", monsters, typeof(DestroyModule));     // tagged "seobj" at its start
		}
		foreach (Dictionary<int, CDestroyObjectEntry> scene in CommonData.m_pDestroyObjectTable.m_mapEntry.Values)
			foreach (CDestroyObjectEntry entry in scene.Values)
				if (Resources.Load(entry.m_sObjectName) == null)
					Model(entry.m_sObjectName, "Untagged", monsters, typeof(DestroyModule));
		foreach (CGearEntry gear in CommonData.m_pGearTable.m_mapEntry.Values)
			EngineHost.Prefab(gear.m_sModelName);
		ShopPrefab();
		// The HP bar over a monster, which K2HUD_Main.CreateHUDHPBar copies into the HUD's bar panel.
		GameObject bar = EngineHost.Prefab(HPBarPath);
		bar.AddComponent<K2HUD_HPBar>().HPSprite = PrefabPart(HPBarPath, "HP", typeof(UIFilledSprite)).GetComponent<UIFilledSprite>();
	}

	// The shop inside the fight (K2HUD_Main.OpenShop puts a copy under "ShopPanel"): K2HUD_Shop with its
	// return and home buttons and coin label, the ShopMenu grid and the row prefab it adds a copy of for each
	// row of the store table's HUD shop ("nclick 0 OnButton2Click" buys with the first row's second button).
	static void ShopPrefab()
	{
		string sPath = "NGUI/Prefabs/HUD/SHOP";
		GameObject shop = EngineHost.Prefab(sPath);
		K2HUD_Shop hudShop = Inspector(shop.AddComponent<K2HUD_Shop>());
		hudShop.ReturnButton = PrefabPart(sPath, "Return", typeof(UISprite), typeof(UIImageButton)).GetComponent<UIImageButton>();
		hudShop.ReturnButton.target = hudShop.ReturnButton.GetComponent<UISprite>();
		hudShop.HomeButton = PrefabPart(sPath, "Home", typeof(UISprite), typeof(UIImageButton)).GetComponent<UIImageButton>();
		hudShop.HomeButton.target = hudShop.HomeButton.GetComponent<UISprite>();
		hudShop.CoinLabel = PrefabPart(sPath, "Coin", typeof(UILabel)).GetComponent<UILabel>();
		GameObject menuObj = PrefabPart(sPath, "ShopMenu", typeof(UIGrid), typeof(K2HUD_ShopMenuBase), typeof(K2HUD_ShopMenu));
		hudShop.HUD_ShopMenu = menuObj.GetComponent<K2HUD_ShopMenu>();
		hudShop.HUD_ShopMenu.DynamicMenu = menuObj.GetComponent<K2HUD_ShopMenuBase>();
		hudShop.HUD_ShopMenu.DynamicMenu.MenuItemReference = EngineHost.Prefab(sPath + "Item");
		Inspector(hudShop.HUD_ShopMenu.DynamicMenu.MenuItemReference.AddComponent<K2HUD_ShopMenuItem>());
	}

	// A child of the prefab at the path, kept out of the scene with it.
	static GameObject PrefabPart(string sPath, string name, params Type[] scripts)
	{
		GameObject go = EngineHost.Prefab(sPath + "/" + name);
		go.transform.parent = ((GameObject)Resources.Load(sPath)).transform;
		foreach (Type t in scripts)
			Inspector(go.AddComponent(t));
		return go;
	}
}
