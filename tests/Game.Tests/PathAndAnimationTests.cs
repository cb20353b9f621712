using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Stands in for the receivers of the animation handlers' messages (NPCAI's OnAttackFlush, an attack's end):
// records them with the game time they came.
public class HandlerMessageRecorder : MonoBehaviour
{
	public List<string> m_vNames = new List<string>();
	public List<float> m_vTimes = new List<float>();
	public List<AnimationEvent> m_vEvents = new List<AnimationEvent>();

	void Record(string name, AnimationEvent evt)
	{
		m_vNames.Add(name);
		m_vTimes.Add(Time.time);
		m_vEvents.Add(evt);
	}

	void OnAttackFlush(AnimationEvent evt) { Record("OnAttackFlush", evt); }
	void OnEventAttackEnd(AnimationEvent evt) { Record("OnEventAttackEnd", evt); }
}

public class PathAndAnimationTests
{
	// The example's fight scene (Fighting_01, see FightTests) and its path finder, whose grid holds the scene's
	// obstacles: a wall from (3, -1.5) to (3, 1.5), a closed well around (-5, 5) and the crate at (-3, -3).
	static PathFinder FightScene()
	{
		FightTests.StartFight();
		return GameObject.Find("PathFind").GetComponent<PathFinder>();
	}

	// A goblin of the fight's first wave (the m17 clips, the APControl bone, the sound source, the attributes
	// MainController gives it), moved to the position, its own AI off so that only the test tells it what to do.
	static GameObject Monster(Vector3 pos)
	{
		Assert.True(TestHost.RunUntil(() => GameObject.FindGameObjectsWithTag("corpse").Length > 0, 60));
		GameObject monster = GameObject.FindGameObjectsWithTag("corpse")[0];
		monster.GetComponent<NPCAI>().enabled = false;
		monster.transform.position = pos;
		monster.AddComponent<HandlerMessageRecorder>();
		return monster;
	}

	// A monster told of its target (as NPCAI does), the player's model, walks around the wall between
	// them and reaches its attack range (2, its m17_atk01) of it.
	[Fact]
	public void MonsterWalksAroundAWallToItsTarget()
	{
		PathFinder finder = FightScene();
		GameObject target = GameObject.FindWithTag("main_control").GetComponent<MainController>().GetPlayer().Model;
		GameObject monster = Monster(new Vector3(4.5f, 0f, 0f));
		EngineHost.RunFrame();
		monster.SendMessage("ChangeTarget", target);

		float fMaxZ = 0f;
		bool bInWall = false;
		bool bReached = TestHost.RunUntil(() =>
		{
			Vector3 p = monster.transform.position;
			fMaxZ = Mathf.Max(fMaxZ, Mathf.Abs(p.z));
			bInWall |= finder.CheckObstacle(p);
			return (target.transform.position - p).magnitude < 2.1f;
		}, 900);

		Assert.True(bReached);
		Assert.False(bInWall);
		Assert.True(fMaxZ > 1.4f);
	}

	// The monster's attack clip sends the hit of the combat data (bsc/bsc_m17) to the monster's handler,
	// which hands it on as OnAttackFlush at the hit's time.
	[Fact]
	public void MonsterAttackClipSendsItsHitDataToTheHandler()
	{
		FightScene();
		GameObject monster = Monster(new Vector3(0f, 0f, -6f));
		HandlerMessageRecorder rec = monster.GetComponent<HandlerMessageRecorder>();
		EngineHost.RunFrame();
		float fStart = Time.time;
		monster.SendMessage("OnAttack", 301);     // as NPCAI starts an attack

		Assert.True(TestHost.RunUntil(() => rec.m_vNames.Contains("OnAttackFlush"), 30));
		AnimationEvent evt = rec.m_vEvents[rec.m_vNames.IndexOf("OnAttackFlush")];
		Assert.Equal("m17_atk01", evt.stringParameter);
		BscFrameData hit = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		Assert.Equal(10, hit.IP1);
		Assert.Equal(2f, hit.FP5);
		Assert.InRange(rec.m_vTimes[rec.m_vNames.IndexOf("OnAttackFlush")] - fStart, 0.4f, 0.5f);
		// the sound track's event (0.3 s) played the sound the data names
		Assert.Contains(monster.GetComponentsInChildren<AudioSource>(), a => a.clip != null && a.clip.name == "claw");

		TestHost.RunUntil(() => false, 40);
		Assert.Single(rec.m_vNames, n => n == "OnAttackFlush");
	}

	// The goblin's claw (bsc_m17 m17_atk01: 2 units, 120 degrees) hurts the player standing 30
	// degrees to either side of the way the goblin faces, as the player's sword cone reaches both sides.
	[Fact]
	public void MonsterClawHitsOnBothSidesOfItsFacing()
	{
		CMainPlayer pc = FightTests.StartFight().GetPlayer();
		GameObject monster = Monster(new Vector3(0f, 0f, -6f));
		((Behaviour)monster.GetComponent("NPCWalkAround")).enabled = false;
		foreach (float fSide in new float[] { -1f, 1f })
		{
			monster.transform.position = pc.Model.transform.position + new Vector3(-fSide * 0.75f, 0f, -1.3f);
			monster.transform.forward = Vector3.forward;
			int iHP = pc.HP;
			monster.SendMessage("OnAttack", 301);
			Assert.True(TestHost.RunUntil(() => pc.HP < iHP, 30));
			TestHost.RunUntil(() => false, 30);
		}
	}

	// FindPath, on the grid the PathFinder gives the walker, answers each case by its state.
	[Fact]
	public void FindPathAnswersEachCaseWithItsState()
	{
		PathFinder finder = FightScene();
		PathFindMachine machine = new PathFindMachine();
		Assert.Equal(PathFindState.NoInit, machine.FindPath(Vector3.zero, Vector3.one));
		finder.InitPathFindMachine(machine);
		Vector3 start = new Vector3(1.8f, 0f, 0f);

		Assert.Equal(PathFindState.OK, machine.FindPath(start, new Vector3(4.2f, 0f, 0f)));
		Assert.Equal(start, machine.m_ResList[0]);
		Assert.Equal(new Vector3(4.2f, 0f, 0f), machine.m_ResList[machine.m_ResList.Count - 1]);
		Assert.True(machine.m_ResList.Count > 2);     // turns at the wall's end

		Assert.Equal(PathFindState.NotInBound, machine.FindPath(start, new Vector3(12f, 0f, 0f)));
		Assert.Equal(PathFindState.HaveObstacle, machine.FindPath(start, new Vector3(3f, 0f, 0.5f)));
		Assert.Equal(PathFindState.PathNotExist, machine.FindPath(new Vector3(-5f, 0f, 5f), start));
		Assert.Equal(PathFindState.ExpandTooMuch, machine.FindPath(start, new Vector3(-5f, 0f, 5f)));
		Assert.Empty(machine.m_ResList);
	}

	// The crate of the scene's "Collider" object (a box at (-3, -3)) blocks the cells it covers,
	// and no others, until it is removed (as SuperCharController does when the robot breaks it).
	[Fact]
	public void ColliderBoxBlocksItsCellsUntilRemoved()
	{
		PathFinder finder = FightScene();
		GameObject box = GameObject.Find("Collider/Crate");

		Assert.True(finder.CheckObstacle(new Vector3(-3f, 0f, -3.45f)));     // inside, near the -z side
		Assert.True(finder.CheckObstacle(new Vector3(-3f, 0f, -2.55f)));     // inside, near the +z side
		Assert.False(finder.CheckObstacle(new Vector3(-3f, 0f, -2.25f)));    // a cell beyond the +z side
		Assert.False(finder.CheckObstacle(new Vector3(-3f, 0f, -3.75f)));    // a cell beyond the -z side

		finder.RemoveObstacle(box);
		Assert.False(finder.CheckObstacle(new Vector3(-3f, 0f, -3f)));
	}

	// Which takes get events, no event is added twice to a clip, and the end of an attack (hold
	// IP1=6) is sent at the clip's length whatever frame the data gives.
	[Fact]
	public void CombatDataEventsFollowTheirRules()
	{
		MainController mc = FightTests.StartFight();
		GameObject monster = Monster(new Vector3(0f, 0f, -6f));
		HandlerMessageRecorder rec = monster.GetComponent<HandlerMessageRecorder>();
		Assert.False(AnimationManager.InitAnimationEvent("ms_sword_atk01", monster.animation));   // no such clip
		Assert.False(AnimationManager.InitAnimationEvent("m17_move", monster.animation));      // no combat data
		Assert.True(AnimationManager.InitAnimationEvent("m17_atk01", monster.animation));      // again, after Awake
		Assert.Equal(2f, AnimationManager.GetPoseAttackRange("m17_atk01"));
		Assert.Equal(0f, AnimationManager.GetPoseAttackRange("m17_none"));
		Assert.Null(AnimationManager.GetAnimationEvent("m17_atk01", 0.3f, (int)BscDataType.Hit));

		EngineHost.RunFrame();
		monster.SendMessage("OnAttack", 301);
		TestHost.RunUntil(() => false, 45);
		Assert.Single(rec.m_vNames, n => n == "OnAttackFlush");

		// The player's first swing from the pad (its hold ends at 0.8 in the data).
		GameObject pc = mc.GetPlayer().Model;
		HandlerMessageRecorder pcRec = pc.AddComponent<HandlerMessageRecorder>();
		K2HUD_Main.Instance.MainPad.OnATTACKClick();
		Assert.True(TestHost.RunUntil(() => pcRec.m_vNames.Contains("OnEventAttackEnd"), 45));
		AnimationEvent end = pcRec.m_vEvents[pcRec.m_vNames.IndexOf("OnEventAttackEnd")];
		Assert.Equal(6, AnimationManager.GetAnimationEvent(end.stringParameter, 0.8f, (int)BscDataType.Hold).IP1);
		Assert.Equal(pc.animation[end.stringParameter].length, end.time);
	}

	// The combat data format: a frame that does not parse is dropped, an unknown track stops the
	// parse, and an action name seen again keeps its first data.
	[Fact]
	public void CombatDataParserKeepsGoodFramesOnly()
	{
		BscDataParser parser = new BscDataParser();
		Assert.True(parser.Parse("a = {\nhit = {\n{frame=0.1,IP1=10,SP1=\"x\"},\n{frame=0.2,IP1}\n}\n}\na = {\nSFX = {\n{frame=0.5}\n}\n}\n"));
		Assert.Single(parser.m_FullDataList["a"].m_DataList);
		BscData hit = parser.m_FullDataList["a"].m_DataList[0];
		Assert.Equal(BscDataType.Hit, hit.m_DataType);
		Assert.Single(hit.m_FrameDataList);
		Assert.Equal("x", hit.m_FrameDataList[0].SP1);

		Assert.False(parser.Parse("b = {\nwalk = {\n{frame=1}\n}\n}\n"));
		Assert.False(parser.m_FullDataList.ContainsKey("b"));
	}

	// Indented files, a name written close to its '=', an empty track and a device whose decimal
	// separator is a comma all read as the plain form does, and the actions after them are kept; the
	// tables' numbers too are read with their dot on such a device.
	[Fact]
	public void CombatDataReadsIndentedTightAndEmptyActionsAndDotNumbersInAnyLocale()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)culture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try
		{
			BscDataParser parser = new BscDataParser();
			Assert.True(parser.Parse("atk= {\n\thit = {\n\t\t{frame=0.3,FP5=2.5}\n\t}\n\tsound = {}\n\t}\nend = {\nSFX = {\n{frame=0.5}\n}\n}\n"));
			List<BscData> tracks = parser.m_FullDataList["atk"].m_DataList;
			Assert.Equal(2, tracks.Count);
			Assert.Equal(0.3f, tracks[0].m_FrameDataList[0].Frame);
			Assert.Equal(2.5f, tracks[0].m_FrameDataList[0].FP5);
			Assert.Empty(tracks[1].m_FrameDataList);
			Assert.Equal(0.5f, parser.m_FullDataList["end"].m_DataList[0].m_FrameDataList[0].Frame);

			MonsterArtTable art = new MonsterArtTable();
			Assert.True(art.ParseText("Table:monster_art.csv\nDimension:6,1,1\nm101,17,2,0.2,0.25,0.3\n"));
			Assert.Equal(0.25f, art.m_mapEntry["m101"].m_fHitBackTime);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}
}
