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
	static Type GameType(string name)
	{
		return typeof(MainController).Assembly.GetType(name);
	}

	static void SetField(Component c, string field, object value)
	{
		c.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, value);
	}

	// The fight's "PathFind" scene object, its "Obstacles" child holding box colliders (centre x, z; size x, z).
	static PathFinder PathFindScene(params float[] boxes)
	{
		GameObject pathFind = new GameObject("PathFind");
		PathFinder finder = pathFind.AddComponent<PathFinder>();
		GameObject obstacles = new GameObject("Obstacles");
		obstacles.transform.parent = pathFind.transform;
		for (int i = 0; i < boxes.Length; i += 4)
		{
			GameObject box = new GameObject("Box" + i);
			box.transform.parent = obstacles.transform;
			box.transform.localPosition = new Vector3(boxes[i], 0f, boxes[i + 1]);
			box.transform.localScale = new Vector3(boxes[i + 2], 1f, boxes[i + 3]);
			box.AddComponent<BoxCollider>();
		}
		return finder;
	}

	// A monster as its prefab holds it (the art: an Animation with the m17 clips, the APControl bone, the sound
	// source), with the scripts the fight puts on it; Awake runs as it is made, as in Instantiate.
	static GameObject Monster(Vector3 pos, float fSpeed)
	{
		GameObject monster = new GameObject("m17");
		monster.transform.position = pos;
		GameObject ap = new GameObject("APControl");
		ap.transform.parent = monster.transform;
		ap.transform.localPosition = Vector3.zero;
		monster.AddComponent<CharacterController>();
		Animation anim = monster.AddComponent<Animation>();
		foreach (string take in new[] { "m17_wait", "m17_move", "m17_hit", "m17_dead", "m17_atk01", "m17_atk02" })
		{
			AnimationClip clip = new AnimationClip();
			clip.name = take;
			anim.AddClip(clip, take);
		}
		CCharacterAttr attr = monster.AddComponent<CCharacterAttr>();
		attr.SetAttr((int)Enum.Parse(GameType("CHAR_ATTR"), "eNPCMoveScale"), 10000);
		AnimationHandler handler = (AnimationHandler)monster.AddComponent(GameType("NPCAnimation"));
		GameObject sound = new GameObject("Sound");
		handler.audioSource = sound.AddComponent<AudioSource>();
		sound.AddComponent<PlaySound>().audioSource = handler.audioSource;
		Component walk = monster.AddComponent(GameType("NPCWalkAround"));
		SetField(walk, "fCurrentSpeed", fSpeed);     // MainController sets it from the monster art table
		monster.AddComponent<HandlerMessageRecorder>();
		return monster;
	}

	// Job 13: a monster told of its target (as NPCAI does) walks around the wall between them and reaches it.
	[Fact]
	public void MonsterWalksAroundAWallToItsTarget()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		PathFinder finder = PathFindScene(0f, 0f, 0.6f, 3f);
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(1.2f, 0f, 0f);
		GameObject monster = Monster(new Vector3(-1.2f, 0f, 0f), 0.3f);     // the goblin's speed (monster_art)
		EngineHost.RunFrame();
		monster.SendMessage("ChangeTarget", target);

		float fMaxZ = 0f;
		bool bInWall = false;
		bool bReached = TestHost.RunUntil(() =>
		{
			Vector3 p = monster.transform.position;
			fMaxZ = Mathf.Max(fMaxZ, Mathf.Abs(p.z));
			bInWall |= finder.CheckObstacle(p);
			return (target.transform.position - p).magnitude < 0.4f;
		}, 600);

		Assert.True(bReached);
		Assert.False(bInWall);
		Assert.True(fMaxZ > 1.4f);
	}

	// Job 14: the monster's attack clip sends the hit of the combat data (bsc/bsc_m17) to the monster's handler,
	// which hands it on as OnAttackFlush at the hit's time.
	[Fact]
	public void MonsterAttackClipSendsItsHitDataToTheHandler()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		GameObject monster = Monster(Vector3.zero, 0.3f);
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

	// Job 13 rules: FindPath, on the grid the PathFinder gives the walker, answers each case by its state.
	[Fact]
	public void FindPathAnswersEachCaseWithItsState()
	{
		TestHost.Start();
		// a wall at x 0, and a closed ring of walls around (5, 5)
		PathFinder finder = PathFindScene(0f, 0f, 0.6f, 3f, 5f, 6f, 2.4f, 0.6f, 5f, 4f, 2.4f, 0.6f, 4f, 5f, 0.6f, 2.4f, 6f, 5f, 0.6f, 2.4f);
		PathFindMachine machine = new PathFindMachine();
		Assert.Equal(PathFindState.NoInit, machine.FindPath(Vector3.zero, Vector3.one));
		finder.InitPathFindMachine(machine);
		Vector3 start = new Vector3(-1.2f, 0f, 0f);

		Assert.Equal(PathFindState.OK, machine.FindPath(start, new Vector3(1.2f, 0f, 0f)));
		Assert.Equal(start, machine.m_ResList[0]);
		Assert.Equal(new Vector3(1.2f, 0f, 0f), machine.m_ResList[machine.m_ResList.Count - 1]);
		Assert.True(machine.m_ResList.Count > 2);     // turns at the wall's end

		Assert.Equal(PathFindState.NotInBound, machine.FindPath(start, new Vector3(12f, 0f, 0f)));
		Assert.Equal(PathFindState.HaveObstacle, machine.FindPath(start, new Vector3(0f, 0f, 0.5f)));
		Assert.Equal(PathFindState.PathNotExist, machine.FindPath(new Vector3(5f, 0f, 5f), start));
		Assert.Equal(PathFindState.ExpandTooMuch, machine.FindPath(start, new Vector3(5f, 0f, 5f)));
		Assert.Empty(machine.m_ResList);
	}

	// Job 13 rules: a box of the scene's "Collider" object blocks the cells it covers, and no others, until it
	// is removed (as SuperCharController does when a breakable object is broken).
	[Fact]
	public void ColliderBoxBlocksItsCellsUntilRemoved()
	{
		TestHost.Start();
		GameObject colliders = new GameObject("Collider");
		GameObject box = new GameObject("Crate");
		box.transform.parent = colliders.transform;
		box.transform.position = new Vector3(1f, 0f, 1f);
		box.AddComponent<BoxCollider>();
		PathFinder finder = PathFindScene();

		Assert.True(finder.CheckObstacle(new Vector3(1f, 0f, 0.55f)));     // inside, near the -z side
		Assert.True(finder.CheckObstacle(new Vector3(1f, 0f, 1.45f)));     // inside, near the +z side
		Assert.False(finder.CheckObstacle(new Vector3(1f, 0f, 1.75f)));    // a cell beyond the +z side
		Assert.False(finder.CheckObstacle(new Vector3(1f, 0f, 0.25f)));    // a cell beyond the -z side

		finder.RemoveObstacle(box);
		Assert.False(finder.CheckObstacle(new Vector3(1f, 0f, 1f)));
	}

	// Job 14 rules: which takes get events, no event is added twice to a clip, and the end of an attack (hold
	// IP1=6) is sent at the clip's length whatever frame the data gives.
	[Fact]
	public void CombatDataEventsFollowTheirRules()
	{
		TestHost.Start();
		Assert.True(CommonData.ReadyToUse);
		GameObject monster = Monster(Vector3.zero, 0.3f);
		HandlerMessageRecorder rec = monster.GetComponent<HandlerMessageRecorder>();
		Assert.False(AnimationManager.InitAnimationEvent("m17_skill01", monster.animation));   // no such clip
		Assert.False(AnimationManager.InitAnimationEvent("m17_move", monster.animation));      // no combat data
		Assert.True(AnimationManager.InitAnimationEvent("m17_atk01", monster.animation));      // again, after Awake
		Assert.Equal(2f, AnimationManager.GetPoseAttackRange("m17_atk01"));
		Assert.Equal(0f, AnimationManager.GetPoseAttackRange("m17_none"));
		Assert.Null(AnimationManager.GetAnimationEvent("m17_atk01", 0.3f, (int)BscDataType.Hit));

		EngineHost.RunFrame();
		monster.SendMessage("OnAttack", 301);
		TestHost.RunUntil(() => false, 45);
		Assert.Single(rec.m_vNames, n => n == "OnAttackFlush");

		GameObject robot = new GameObject("robot");
		AnimationClip clip = new AnimationClip();
		clip.name = "ms_sword_atk01";
		robot.AddComponent<Animation>().AddClip(clip, clip.name);
		HandlerMessageRecorder robotRec = robot.AddComponent<HandlerMessageRecorder>();
		Assert.True(AnimationManager.InitAnimationEvent("ms_sword_atk01", robot.animation));
		Assert.Equal(6, AnimationManager.GetAnimationEvent("ms_sword_atk01", 0.8f, (int)BscDataType.Hold).IP1);
		robot.animation.Play("ms_sword_atk01");
		Assert.True(TestHost.RunUntil(() => robotRec.m_vNames.Contains("OnEventAttackEnd"), 45));
		Assert.Equal(robot.animation["ms_sword_atk01"].length, robotRec.m_vEvents[0].time);
	}

	// Job 14 rules: the combat data format: a frame that does not parse is dropped, an unknown track stops the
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
}
