using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The fight (Fighting_01) and the shop inside it, on the example's fight scene and model prefabs: the chosen
// wave and its monster table, a hit's damage, a monster's death and what it pays, the combo, the drop roll,
// the revive, the monsters' behaviour conditions and the HUD shop; the last test runs a whole stage's last
// wave through the game's own loop.
public class FightTests
{
	// Level 1, onslaught 1, wave 1 of Fighting_01, loaded as LevelPage leaves it, by a player who has read
	// the fight's first tip.
	internal static MainController StartFight(Action before = null)
	{
		TestHost.StartWithEmptySave();
		MPlayerPrefab.SetInt("Selected_Level", 1);
		MPlayerPrefab.SetInt("Selected_Onslaught", 1);
		MPlayerPrefab.SetInt("Selected_Wave", 1);
		MPlayerPrefab.SetInt("QuestID_1", 1);     // "Defeat 20 monsters."
		MPlayerPrefab.SetInt("QuestID_2", 3);     // "Make a 10 hit combo."
		MPlayerPrefab.SetInt("QuestID_3", 7);     // "Earn 500 silver."
		MPlayerPrefab.SetInt("Prompt_10001", 1);
		if (before != null)
			before();
		Application.LoadLevel("Fighting_01");
		TestHost.RunUntil(() => false, 5);
		return GameObject.FindWithTag("main_control").GetComponent<MainController>();
	}

	// An attribute's index (the game's CHAR_ATTR is internal), by its name in CCharacterAttr.m_AttrString.
	static int A(string sName)
	{
		return Array.IndexOf(CCharacterAttr.m_AttrString, sName);
	}

	static FightingRecord Record
	{
		get { return GameObject.Find("FightingRecord").GetComponent<FightingRecord>(); }
	}

	// MainController.Start takes the level, onslaught and wave that LevelPage chose, keeps them as the
	// continue point and picks the level's monster table ("level_1_NN"); its waves come out in batches.
	[Fact]
	public void FightStartsAtTheChosenWaveOfItsLevelTable()
	{
		StartFight();
		Assert.Equal(1, MPlayerPrefab.GetInt("Continue_Level"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Continue_Onslaught"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Continue_Wave"));
		Assert.Equal(1, Record.GetTableIndex());
		Assert.Equal(1, Record.GetMonsterWave());

		MonsterEnterTable table = CommonData.m_mapMonsterEnter["level_1_01"];
		MonsterEnterBatchData first = table.GetMonsterEnterData(1, 1);       // at the wave's start
		Assert.Single(first.m_vEntry);
		Assert.Equal(10101, first.m_vEntry[0].m_iMonsterID);
		Assert.Equal(3, first.m_vEntry[0].m_iValue);
		MonsterEnterBatchData second = table.GetMonsterEnterData(1, 2);      // once the field is clear
		Assert.Equal(-1.0f, second.m_fTime);
		Assert.Equal(90001, second.m_vEntry[0].m_iSceneEntityID);
		Assert.Equal(new Rect(-5, -5, 10, 10), second.m_vEntry[0].m_EnterRect);
		Assert.Null(table.GetMonsterEnterData(1, 3));                         // the wave has no more
	}

	// A monster killed by the player's hits (HealthController.OnApplyDamage -> MainController.MonsterDead)
	// pays the fight record and counts for the daily kill and silver quests.
	[Fact]
	public void KilledMonsterPaysTheFightAndTheDailyQuests()
	{
		MainController mc = StartFight();
		CMainPlayer pc = mc.GetPlayer();
		int iSilver = pc.Silver;

		// The player's hits (SuperCharController._ExecuteHit) until a goblin of the wave (10101: 100 HP,
		// 5 silver, 10 exp) dies.
		Assert.True(TestHost.RunUntil(() => GameObject.FindGameObjectsWithTag("corpse").Length > 0, 60));
		CCharacterAttr goblin = GameObject.FindGameObjectsWithTag("corpse")[0].GetComponent<CCharacterAttr>();
		CCharacterAttr attacker = pc.Model.GetComponent<CCharacterAttr>();
		while (goblin.HP > 0)
			goblin.SendMessage("OnApplyDamage", FightingFomula.ComputerDamage("", attacker, goblin));

		int iPaid = Mathf.RoundToInt(5 * Record.fRewardRate);
		Assert.Equal(1, Record.iKillMonsterCount);
		Assert.Equal(1, Record.iTotalKill);
		Assert.Equal(iPaid, Record.iSilver);
		Assert.Equal(10, Record.iExp);
		Assert.True(pc.Silver >= iSilver + iPaid);        // plus a drop of 50 silver or an item
		Assert.Equal(1, MPlayerPrefab.GetInt("Daily_Total_Kill"));
		Assert.Equal(1, MPlayerPrefab.GetInt("Daily_Sword_kill_" + Record.iScene_Level));   // weapon type 1
		Assert.Equal(5, MPlayerPrefab.GetInt("Quest_1"));        // 1 of 20
		Assert.Equal(iPaid * 100 / 500, MPlayerPrefab.GetInt("Quest_7"));

		// A dead monster takes no more damage and is not paid twice.
		goblin.SendMessage("OnApplyDamage", 10);
		Assert.Equal(1, Record.iTotalKill);
	}

	// SuperCharController._ExecuteHit: the pose's attack rate and the attacker's rate add to the multiplier
	// and the target's Def takes its share; the pose's penetration against the target's armour decides
	// whether the target is hurt (knocked back by the pose's distance), unless the hit forces it.
	[Fact]
	public void HitDamageAndHurtFollowThePose()
	{
		// The player hits a goblin of the wave, their attributes set for the sums.
		CCharacterAttr attacker = StartFight().GetPlayer().Model.GetComponent<CCharacterAttr>();
		Assert.True(TestHost.RunUntil(() => GameObject.FindGameObjectsWithTag("corpse").Length > 0, 60));
		CCharacterAttr target = GameObject.FindGameObjectsWithTag("corpse")[0].GetComponent<CCharacterAttr>();
		attacker.SetAttr(A("Atk"), 100);
		attacker.SetAttr(A("AtkRate"), 2500);
		target.SetAttr(A("Def"), 5000);
		// pose rate 10000: (1 + 0.25 + 1) * 100 * (1 - 0.5), truncated
		Assert.Equal(112, FightingFomula.ComputerDamage("boy_katana_atk01", attacker, target));

		attacker.SetAttr(A("Penetrate"), 5);
		attacker.SetAttr(A("PenetrateRate"), 0);
		target.SetAttr(A("Armor"), 5);
		CHurtInfo hurt = FightingFomula.ComputerHurtPose("boy_katana_atk01", target, attacker, false);
		Assert.True(hurt.m_bHurt);
		Assert.Equal(0.5f, hurt.m_fDistance);

		target.SetAttr(A("Armor"), 6);
		Assert.False(FightingFomula.ComputerHurtPose("boy_katana_atk01", target, attacker, false).m_bHurt);
		hurt = FightingFomula.ComputerHurtPose("", target, attacker, true);
		Assert.True(hurt.m_bHurt);
		Assert.Equal(0.3f, hurt.m_fDistance);      // a forced hurt always knocks back
	}

	// SuperCharController.updateScore hands its hits to the combo; a normal hit charges the change gauge,
	// a skill hit does not; the best combo goes to the record and the daily combo quest.
	[Fact]
	public void ComboCountsHitsAndKeepsTheBest()
	{
		MainController mc = StartFight();
		CMainPlayer pc = mc.GetPlayer();
		int iGauge = pc.ChangeGauge;

		mc.UpdateComboCount(0, false);
		Assert.Equal(0, mc.comboValue);
		mc.UpdateComboCount(3, false);
		int iCharged = pc.ChangeGauge - iGauge;
		Assert.Equal((int)(3 * pc.ChangeGaugeChargeSpeed), iCharged);
		mc.UpdateComboCount(4, true);
		Assert.Equal(iCharged, pc.ChangeGauge - iGauge);
		Assert.Equal(7, mc.comboValue);
		Assert.Equal(7, Record.iMaxComboValue);
		Assert.Equal(7, MPlayerPrefab.GetInt("Daily_Combo"));
		Assert.Equal(7, MPlayerPrefab.GetInt("Daily_Combo_1"));
		Assert.Equal(70, MPlayerPrefab.GetInt("Quest_3"));       // 7 of 10 hits
	}

	// A dead monster's drop (monster_table drop ID 1): one of drop 1's contents, 50 silver or item
	// 500000001, is picked and given; an unknown drop gives nothing.
	[Fact]
	public void DropGivesOneOfItsContents()
	{
		MainController mc = StartFight();
		CMainPlayer pc = mc.GetPlayer();
		int iSilver = pc.Silver;
		int iItems = pc.GetItemCount(500000001);

		int iType = mc.DropItem(1);
		if (iType == 1)
			Assert.Equal(iSilver + 50, pc.Silver);
		else
		{
			Assert.Equal(500000001, iType);
			Assert.Equal(iItems + 1, pc.GetItemCount(500000001));
		}

		iSilver = pc.Silver;
		Assert.Equal(0, mc.DropItem(999));
		Assert.Equal(iSilver, pc.Silver);
	}

	// After the player's death the revive dialog answers: 5 diamonds (the store row of item 500030005)
	// bring the player back with full HP, too few change nothing; or the revive item is used.
	[Fact]
	public void DeadPlayerRevivesOnlyForEnoughDiamonds()
	{
		MainController mc = StartFight();
		CMainPlayer pc = mc.GetPlayer();
		pc.SetHP(0);

		pc.AddDiamond(4 - pc.Money);
		mc.CheckMoneyRelive(true);
		Assert.Equal(4, pc.Money);
		Assert.Equal(0, pc.HP);

		pc.AddDiamond(3);
		mc.CheckMoneyRelive(false);
		Assert.Equal(7, pc.Money);
		mc.CheckMoneyRelive(true);
		Assert.Equal(2, pc.Money);
		Assert.Equal(pc.MaxHP, pc.HP);

		// With a revive item in the bag the dialog offers the item instead; it works only on the dead.
		pc.AddItemAndCheckAchievement(500030005, 1);
		int iItems = pc.GetItemCount(500030005);
		mc.CheckItemRelive(true);
		Assert.Equal(iItems, pc.GetItemCount(500030005));
		pc.SetHP(0);
		mc.CheckItemRelive(true);
		Assert.Equal(iItems - 1, pc.GetItemCount(500030005));
		Assert.Equal(pc.MaxHP, pc.HP);
	}

	// The pad's red item button drinks the equipped potion (MainController.DoUseHealthItem): its influence
	// heals the player and one potion is used; at full HP nothing is used.
	[Fact]
	public void PadPotionHealsAndIsSpentOnlyWhenHurt()
	{
		MainController mc = StartFight();
		CMainPlayer pc = mc.GetPlayer();
		int iPotion = pc.GetEquipHealthItem();
		pc.AddItemAndCheckAchievement(iPotion, 1);
		int iCount = pc.GetItemCount(iPotion);
		K2HUD_MainPad pad = K2HUD_Main.Instance.MainPad;

		pad.On_REDITEM_Use();
		Assert.Equal(iCount, pc.GetItemCount(iPotion));

		pc.SetHP(pc.MaxHP - 300);
		pad.On_REDITEM_Use();
		Assert.Equal(iCount - 1, pc.GetItemCount(iPotion));
		Assert.Equal(pc.MaxHP - 100, pc.HP);
	}

	// K2HUD_MainPad.OnBLUEClick → MainController.DoSkill: a full gauge is spent on the weapon's skill, whose
	// pose's hits land on the goblin in front of the player; with the gauge spent, the button plays nothing.
	[Fact]
	public void SkillSpendsAFullGaugeOnHitsAndIsRefusedWhenEmpty()
	{
		CMainPlayer pc = StartFight().GetPlayer();
		Assert.True(TestHost.RunUntil(() => GameObject.FindGameObjectsWithTag("corpse").Length > 1, 60));
		GameObject[] goblins = GameObject.FindGameObjectsWithTag("corpse");
		Transform me = pc.Model.transform;
		goblins[0].transform.position = me.position + me.forward;
		goblins[1].transform.position = me.position - me.forward * 3f;
		K2HUD_MainPad pad = K2HUD_Main.Instance.MainPad;
		pc.AddSkillGauge(pc.SkillGaugeMax);
		TestHost.RunUntil(() => false, 2);
		pad.OnBLUEClick();
		CCharacterAttr first = goblins[0].GetComponent<CCharacterAttr>();
		Assert.True(TestHost.RunUntil(() => first.HP < first.MaxHP, 60));
		Assert.True(pc.SkillGauge < pc.SkillGaugeMax);

		TestHost.RunUntil(() => false, 60);
		goblins[1].transform.position = me.position + me.forward;
		CCharacterAttr second = goblins[1].GetComponent<CCharacterAttr>();
		pad.OnBLUEClick();
		TestHost.RunUntil(() => false, 60);
		Assert.Equal(second.MaxHP, second.HP);
	}

	// NPCAI._ChangeAIBehavior takes the first of the AI's behaviours (ai.csv) whose HP and distance
	// condition holds; a first-only behaviour holds only when the AI starts, when distance isn't tested.
	[Fact]
	public void MonsterBehaviourHoldsByHpAndDistance()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		AIBehaviorEntry near = CommonData.m_pAIBehaviorTable.m_mapEntry[1];      // 0 to 2.5 away
		Assert.True(near.CheckCondition(50, 2.0f, false));
		Assert.False(near.CheckCondition(50, 3.0f, false));
		Assert.True(near.CheckCondition(50, 3.0f, true));
		AIBehaviorEntry opening = CommonData.m_pAIBehaviorTable.m_mapEntry[3];   // first only
		Assert.False(opening.CheckCondition(100, 0.0f, false));
		Assert.True(opening.CheckCondition(100, 0.0f, true));

		AIBehaviorEntry low = new AIBehaviorEntry();       // a row for HP 0 to 30 percent
		low._Update(new[] { "9", "0", "30", "0", "999", "0", "100", "301|302", "1.5", "0", "1" });
		Assert.True(low.CheckCondition(30, 1.0f, false));
		Assert.False(low.CheckCondition(31, 1.0f, false));
		Assert.Equal(new List<int> { 301, 302 }, low.m_vAction);
	}

	// The HUD's pause button opens the shop (the "NGUI/Prefabs/HUD/SHOP" prefab under "ShopPanel") and
	// pauses; its potion row (store 10: item 500000001, 50 silver) is bought with its row's buy button.
	[Fact]
	public void HudShopSellsForSilverOnlyWhenThereIsEnough()
	{
		MainController mc = StartFight();
		CMainPlayer pc = mc.GetPlayer();
		K2HUD_Main.Instance.HUD_TR.OnPAUSEClick();
		Assert.True(GameObject.Find("PauseController").GetComponent<PauseController>().IsPauseGame);
		K2HUD_ShopMenu menu = K2HUD_Shop.Instance.HUD_ShopMenu;
		Assert.Equal("ShopPanel", menu.transform.parent.parent.name);
		Assert.Equal(CommonData.m_pStoreTable.m_vHUDShop.Count, menu.MenuItemCount);

		int iRow = CommonData.m_pStoreTable.m_vHUDShop.FindIndex(e => e.m_iID == 10);
		K2HUD_ShopMenuItem buy = ((GameObject)menu.DynamicMenu.Items[iRow]).GetComponent<K2HUD_ShopMenuItem>();
		pc.AddGameMoney(60 - pc.Silver);
		int iCount = pc.GetItemCount(500000001);
		buy.OnButton2Click();
		Assert.Equal(10, pc.Silver);
		Assert.Equal(iCount + 1, pc.GetItemCount(500000001));
		Assert.Equal("10", K2HUD_Shop.Instance.CoinLabel.text);

		buy.OnButton2Click();       // 10 silver is too little
		Assert.Equal(10, pc.Silver);
		Assert.Equal(iCount + 1, pc.GetItemCount(500000001));
	}

	// The player: the stick pushed (NGUI's press and drag on the stick) toward the nearest living monster
	// until it is near and in front (the sword's hit, bsc FP3 300 and FP4 120, reaches 60 degrees to either
	// side), then the pad's attack button.
	static void Play(JoystickUI stick, K2HUD_MainPad pad, Transform me)
	{
		Vector3 vNearest = Vector3.zero;
		foreach (GameObject m in GameObject.FindGameObjectsWithTag("corpse"))
		{
			Vector3 v = m.transform.position - me.position;
			if (m.GetComponent<CCharacterAttr>().HP > 0 && (vNearest == Vector3.zero || v.magnitude < vNearest.magnitude))
				vNearest = v;
		}
		stick.SendMessage("OnPress", false);
		vNearest.y = 0f;
		if (vNearest == Vector3.zero)
			return;
		if (vNearest.magnitude < 1.5f && Vector3.Dot(me.forward, vNearest.normalized) > 0.7f)
		{
			pad.OnATTACKClick();
			return;
		}
		Push(stick, vNearest);
	}

	// The stick pressed and dragged as far as it goes (its radius, 60) toward a way on the ground, as the
	// camera shows it.
	static void Push(JoystickUI stick, Vector3 vWay)
	{
		Vector3 vForward = Camera.main.transform.forward;
		vForward.y = 0f;
		vForward.Normalize();
		Vector3 vRight = new Vector3(vForward.z, 0f, -vForward.x);
		stick.SendMessage("OnPress", true);
		stick.SendMessage("OnDrag", new Vector2(Vector3.Dot(vWay, vRight), Vector3.Dot(vWay, vForward)).normalized * 60f);
	}

	// The player walks into the shown door with the stick (a click closes each tip on the way) and the fight
	// goes to the loading page, bound for the shop.
	static void WalkIntoTheDoor(Transform me, GameObject door)
	{
		JoystickUI stick = GameObject.Find("hud_Joystick_button").GetComponent<JoystickUI>();
		int iFrame = 0;
		Assert.True(TestHost.RunUntil(() =>
		{
			if (Application.loadedLevelName == "LoadingPage")
				return true;
			if (++iFrame % 10 == 0)
				Input.QueueClick(new Vector2(512, 384));
			Push(stick, door.transform.position - me.position);
			return false;
		}, 3000));
		Assert.Equal("ShopPage", MPlayerPrefab.GetString("NextLoadingPage"));
	}

	// A fight as the game runs it, from wave 5 (the stage's last) of level 1: MainController starts with
	// the player's models, the wave loop spawns the table's three goblins (10101) with their AI, the player
	// kills them with the stick and the pad's attack button, the wave is cleared
	// (the record and the continue point move on), and the stage ends: its door shows and leads out.
	[Fact]
	public void StageIsFoughtClearedAndLeft()
	{
		MainController mc = StartFight(() => MPlayerPrefab.SetInt("Selected_Wave", 5));
		CMainPlayer pc = mc.GetPlayer();
		Assert.NotNull(pc.Model);
		Assert.True(TestHost.RunUntil(() => GameObject.FindGameObjectsWithTag("corpse").Length == 3, 60));
		foreach (GameObject m in GameObject.FindGameObjectsWithTag("corpse"))
			Assert.Equal(10101, m.GetComponent<CCharacterAttr>().GetAttr(A("NPCID")));

		JoystickUI stick = GameObject.Find("hud_Joystick_button").GetComponent<JoystickUI>();
		K2HUD_MainPad pad = K2HUD_Main.Instance.MainPad;
		Assert.True(TestHost.RunUntil(() => { Play(stick, pad, pc.Model.transform); return Record.iKillMonsterCount == 3; }, 1500));
		Assert.Equal(30, Record.iExp);
		GameObject door = new List<GameObject>(EngineHost.LiveObjects).Find(go => go.tag == "teleport");     // hidden
		Assert.True(TestHost.RunUntil(() => door.active, 600));
		Assert.Equal(6, Record.iScene_Wave);
		Assert.Equal(11, MPlayerPrefab.GetInt("Continue_Wave"));      // the next is a new stage: 6 + a stage (5)
		Assert.Equal(6, MPlayerPrefab.GetInt("Level_1_Wave"));

		WalkIntoTheDoor(pc.Model.transform, door);
	}

	// The tutorial's exit. Its door (tag "teleport") is hidden at the start and shown once the last
	// wave (5) is cleared; the player walks into it with the stick and the fight goes to the loading page,
	// bound for the shop.
	[Fact]
	public void TutorialDoorShowsAfterTheLastWaveAndLeadsOut()
	{
		TestHost.StartWithEmptySave();
		Application.LoadLevel("Tutorial");
		GameObject door = GameObject.FindWithTag("teleport");
		TestHost.RunUntil(() => false, 5);
		Assert.False(door.active);

		// Its wave 1 fought as the fifth; every monster dies as it comes; a click closes each tip.
		Record.iScene_Wave = 5;
		int iFrame = 0;
		Assert.True(TestHost.RunUntil(() =>
		{
			foreach (GameObject m in GameObject.FindGameObjectsWithTag("corpse"))
				m.SendMessage("OnApplyDamage", 1000);
			if (++iFrame % 10 == 0)
				Input.QueueClick(new Vector2(512, 384));
			return door.active;
		}, 3000));
		Assert.Equal(3, Record.iTotalKill);
		MainController mc = GameObject.FindWithTag("main_control").GetComponent<MainController>();
		WalkIntoTheDoor(mc.GetPlayer().Model.transform, door);
	}

	// A friend hired on the help page (Friend_ID) joins the fight on the player's side: its model counts as
	// a friend, which its AI and the monsters tell it by.
	[Fact]
	public void HiredFriendJoinsTheFightAsAFriend()
	{
		MainController mc = StartFight(() => MPlayerPrefab.SetString("Friend_ID", "1002"));
		CNPCPlayer friend = mc.GetFriend();
		Assert.NotNull(friend);
		Assert.True(friend.Model.GetComponent<CCharacterAttr>().IsFriend);
		Assert.NotNull(friend.Model.GetComponent<NPCAI>());
		Assert.False(mc.GetPlayer().Model.GetComponent<CCharacterAttr>().IsFriend);
	}
}
