/*
 * Runs one fight scene. Awake builds the main player and, when a hire ID is stored, a friend NPC.
 * Start loads or restores the persistent FightingRecord, picks the monster-entry table for the
 * fight type and starts the first wave. Each unpaused Update charges gauges, handles death and
 * mode reverts, and runs updateMainLoop while a wave is active. That loop releases batches on
 * timers and holds back monsters in pMonsterQueue once the count of objects tagged "corpse"
 * reaches iMonsterNumsMax. Spawns are only queued in m_LoadPrefabQueue and are instantiated at the
 * end of Update. A wave ends through EndTheWave and SetNextWave, then HUD animation callbacks
 * start the next wave, show the teleport door or exit; rewards and daily counters are written to
 * MPlayerPrefab keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainController : MonoBehaviour {
	/// <summary>
	/// Set only at the very end of Start. Until then Update does nothing, so the early return in
	/// Start when the level table is missing leaves the fight idle.
	/// </summary>
	private bool bInit = false;
	public bool bDPC = false;				// 直接進入DPC例
	private DestroyController controllerDestroy = null;	// 制裁物件控制器
	private HUDController controllerHUD = null;
	private PauseController controllerPause = null;
	// 遊戲進度控制物件
	private FightingRecord pFightingRecord = null;		// 遊戲記錄控制
	/// <summary>
	/// Start falls back to a PathFinderNull instance, so position sampling can call CheckObstacle
	/// without a null check.
	/// </summary>
	private PathFinder pPathFinder = null;
	/// <summary>
	/// Kept across scene loads with DontDestroyOnLoad so a teleport can carry progress into the
	/// next scene; destroyed again in _ExitGame.
	/// </summary>
	private GameObject FightingObject = null;
	/// <summary>
	/// Backing field for pWaveClear. It holds a clone of the scene object named "HUDWaveClear",
	/// never the template itself.
	/// </summary>
	private GameObject m_objWaveClear = null;
	/// <summary>
	/// Lazily clones the template on first use and caches the clone, so later calls reuse the same
	/// instance.
	/// </summary>
	private HUDWaveClear pWaveClear
	{
		get
		{
			if(!m_objWaveClear)
			{
				GameObject tempObj = GameObject.Find("HUDWaveClear");
				if(tempObj)
				{
					m_objWaveClear = (GameObject)GameObject.Instantiate(tempObj);
				}
			}

			return m_objWaveClear.GetComponent<HUDWaveClear>();
		}
	}
	private HUDTip hudTip = null;		// 魔物出現箭頭提示
	// 遊戲中的物件
	private bool bNPC = true;
	private CMainPlayer m_PC = null;			// 主角
	private HealthController healthController = null;		// HUD 血條控制
	private SuperCharController charContorller = null;		// 主角控制器
	private CNPCPlayer m_FriendPC = null;			// 朋友登場
	/// <summary>
	/// True only when a Friend_ID was stored. A stranger hire leaves it false, which selects the
	/// smaller reward, the stranger dialog and the stranger hire counter in _HireReward.
	/// </summary>
	private bool m_bFriend = false;
	/// <summary>
	/// Set by WaveClearTextHide when the last wave of onslaught 10 is cleared; it makes the
	/// hire-reward callbacks exit the game instead of teleporting.
	/// </summary>
	private bool m_bClear = false;
	/// <summary>
	/// Delay handed to the friend's DelayChange when the player switches to robot mode in
	/// SwitchMainPC.
	/// </summary>
	private float m_fFriendChangeTime = 5.0f;
	/// <summary>
	/// Friend_ID, or Stranger_ID when there is no friend, or "1" with m_bTestFriend. An empty value
	/// means no NPC was created in Awake.
	/// </summary>
	private string m_sHireID = string.Empty;

	/// <summary>
	/// Last object tagged "teleport" seen by LoadScene. It stays hidden until _VisibleTeleportDoor
	/// shows it at a stage boundary.
	/// </summary>
	private GameObject teleportDoorObj = null;

	/// <summary>
	/// Set by DoChange. Update waits until the change animation reference lastChange clears, then
	/// calls DoSwitch.
	/// </summary>
	private bool bChange = false;
	/// <summary>
	/// Requests one DoSwitch on the next unpaused Update. It is set by the auto-revert check and
	/// cleared again inside DoSwitch.
	/// </summary>
	private bool bRevert = false;

	/// <summary>
	/// Cap on simultaneous objects tagged "corpse". The wave loop, SummonMonster and CreateMonster
	/// all compare against it; Awake lowers it to 8 in the Lite build.
	/// </summary>
	public int iMonsterNumsMax = 16;
	/// <summary>
	/// In the Lite build, once m_iMonsterCounter reaches this value after a timed batch,
	/// ReleaseData clears caches and resets the counter.
	/// </summary>
	private int m_iMonsterCounterMax = 20;	// 可配製
	/// <summary>
	/// Monsters instantiated since the last ReleaseData; incremented at the end of
	/// _CreateMonsterAfterLoad.
	/// </summary>
	private int m_iMonsterCounter = 0;
	// 魔物進場管理器
	private MonsterEnterTable pMonsterEnterTable = null;
	private int iBatchNumber = 1;			// 波數中的批數	(1 ~ 20)
	/// <summary>
	/// Null means every batch of the wave has been released. An m_fTime of -1 means the batch waits
	/// until the field is empty; otherwise it is a delay in seconds measured by fPassTime.
	/// </summary>
	private MonsterEnterBatchData nextBatchData = null;		// 下一批資訊
	private Queue pMonsterQueue = new Queue();				// 魔物入場佇列
	/// <summary>
	/// Reset to true in StartTheWave and cleared by MainPCApplyDamage. It selects the perfect-clear
	/// path in WaveClearTextMoveStop and decides whether WaveClearTextWaiting releases data.
	/// </summary>
	private bool bPerfect = true;

	// combo 計時器
	public int comboValue = 0;
	/// <summary>
	/// Seconds since the last hit that counted. Update zeroes comboValue once this exceeds
	/// comboLimitTime, which Awake reads from misc-table entry 10002.
	/// </summary>
	private float comboTimePass = 0.0f;
	private float comboLimitTime = 0.0f;

	// Camera
	private SmoothFollow cameraController = null;
	/// <summary>
	/// Orthographic camera sizes used by RevertOrthoGraphicZoom; the robot size applies in robot
	/// mode and the human size otherwise.
	/// </summary>
	public float humanCameraSize = 0.8f;
	public float robotCameraSize = 1.0f;

	// 場景boss
	public string StartSceneName = string.Empty;
	/// <summary>
	/// Monster ID of the latest spawn with onstage 3. When that monster dies in a main-line fight,
	/// MonsterDead writes the BossKilled key for this scene and onslaught.
	/// </summary>
	private int m_iBossID = 0;

	// 場景獎懲關卡
	private int m_iBounsCount	= 100;
	/// <summary>
	/// While true, updateMainLoop spawns bonus monsters instead of table batches; m_iBounsCount is
	/// how many bonus monsters are still to be spawned.
	/// </summary>
	private bool m_bBouns		= false;

	// 魔物音效
	private Dictionary<string, int> m_mapMonster = new Dictionary<string, int>();

	/// <summary>
	/// Seconds since the last batch was released. It is compared with nextBatchData.m_fTime and
	/// reset after each release.
	/// </summary>
	private float fPassTime = 0.0f;
	/// <summary>
	/// Silver earned during the current wave. The perfect bonus is 10% of it, and WaveClearTextHide
	/// resets it to 0.
	/// </summary>
	private int iSilver = 0;
	/// <summary>
	/// Stroke points in GUI coordinates, with y measured from the top of the screen, so they must
	/// be flipped back before ray casts.
	/// </summary>
	private ArrayList linePoints = null;
	public bool lineDrawing = false;
	private Texture2D lineTex;
	/// <summary>
	/// XZ area that spawn positions must fall inside. Awake sets it from the scene name, for
	/// example a 16×16 square centred on the origin for Fighting_05.
	/// </summary>
	public Rect rectBoundary = new Rect();
	public bool lineMove = true;
	public float width = 10.0f;
	public Color color = Color.blue;
	/// <summary>
	/// LineRenderer state for DrawLineCurve. The component is added on first use, and
	/// LineVertexCount samples are drawn per stroke segment.
	/// </summary>
	private LineRenderer pLineRenderer = null;
	public Material LineMaterial = null;
	public int LineVertexCount;
	public float LineStartWidth;
	public float LineEndWidth;
	public float LineDepth;
	private Vector3[] LinePoints = null;

	// 推遲loading prefabs
	private Queue<CLoadPrefabQueue> m_LoadPrefabQueue	= new Queue<CLoadPrefabQueue>();
	/// <summary>
	/// Prefabs cached by model name. A failed load is stored as null, so later requests for that
	/// model also return null. ReleaseData and OnDestroy empty the cache.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> m_mapPrefabManager = new Dictionary<string, UnityEngine.Object>();

	// 除錯用資料成員
	public int m_iWave = 0;
	/// <summary>
	/// Debug switches. m_bTestFriend forces the hire ID "1", m_iWave offsets the start wave by 0 to
	/// 9, and m_iDifficult is the default onslaught.
	/// </summary>
	public bool m_bTestFriend = false;
	/// <summary>
	/// True while the death animation plays, so the death HUD and the revive dialog fire once, on
	/// the frame after the animation finishes.
	/// </summary>
	private bool m_bWaitDeadAnimation = false;
	public int m_iDifficult = 1;

	/// <summary>
	/// Number of distinct monster models requested through _GetMonsterPrefab in this scene.
	/// </summary>
	public int GetMonsterTypeCount()
	{
		return m_mapMonster.Count;
	}
	/// <summary>
	/// Sums the per-model request counts; for example {A:3, B:2} gives 5.
	/// </summary>
	public int GetMonsterAllCount()
	{
		int iTempCount = 0;
		foreach(int iCount in m_mapMonster.Values)
		{
			iTempCount += iCount;
		}

		return iTempCount;
	}

	public void RevertOrthoGraphicZoom(bool bRobot)
	{
		if(bRobot)
		{
			_GetCameraController().OrthoGraphicZoom(robotCameraSize);
		}
		else
		{
			_GetCameraController().OrthoGraphicZoom(humanCameraSize);
		}
	}

	/// <summary>
	/// Picks the spawn boundary, waits for shared tables, then creates the player and, when a hire
	/// ID exists, the friend NPC.
	/// </summary>
	void Awake()
	{
		if(Application.loadedLevelName == "Fighting_05")
		{
			rectBoundary = new Rect(-8.0f, -8.0f, 16.0f, 16.0f);
		}
		else if(Application.loadedLevelName == "Fighting_06")
		{
			rectBoundary = new Rect(-7.0f, -7.0f, 14.0f, 14.0f);
		}
		else
		{
			rectBoundary = new Rect(-4.0f, -4.0f, 8.0f, 8.0f);
		}

		// Spins until CommonData reports ready; every table read below depends on it.
		while(!CommonData.ReadyToUse)
		{
		}

		if(CommonData.Lite)
		{
			iMonsterNumsMax = 8;
		}

		// Index 1 of the misc entry's parameter list is the combo timeout that Update compares
		// with comboTimePass.
		comboLimitTime = CommonData.m_pMiscTable.m_mapEntry[10002].m_Params[1];
	
		// 建制主角
		GameObject pPC = new GameObject("MainPlayer");
		// The player component is created here so that Start can set its gender and mode and
		// attach the camera to it.
		m_PC = pPC.AddComponent<CMainPlayer>();
		if(bDPC)
		{
			m_PC.LoadDPCData();		// 載入角色測試檔
		}
		else
		{
			m_PC.LoadData();		// 載入角色資料
		}
		m_PC.SetEnterFightState();
		// 判斷是否有NPC
		string sFriend = MPlayerPrefab.GetString("Friend_ID", string.Empty);
		// m_bFriend only records whether a friend ID exists; the actual hire ID is resolved below.
		if(sFriend.Length > 0)
		{
			m_bFriend = true;
		}
		else
		{
			m_bFriend = false;
		}

		// Hire ID
		m_sHireID = sFriend;
		// A stranger ID is used only when no friend ID was stored.
		if(m_sHireID == string.Empty)
		{
			m_sHireID = MPlayerPrefab.GetString("Stranger_ID", string.Empty);
		}

		if(m_bTestFriend)
		{
			m_sHireID = "1";
		}

		// Without any hire ID no NPC exists, and m_FriendPC stays null for the rest of the fight.
		if(m_sHireID != string.Empty)
		{
			GameObject pFriendPC = new GameObject("NPCPlayer");
			m_FriendPC = pFriendPC.AddComponent<CNPCPlayer>();
			m_FriendPC.SetCharacterType((int)CHAR_TYPE.eFriend);	// its AI and the hits tell it from the player
			m_FriendPC.LoadData();		// 載入角色部件設定值
			m_FriendPC.SetEnterFightState();

			// Report Hire friend
			App.CContactSystem.HireFriend(m_sHireID);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// 初始化 FightingRecord 記錄控制
		FightingObject = GameObject.Find("FightingRecord");
		// Reuses a FightingRecord kept alive from the previous scene; otherwise it instantiates
		// one from Resources and renames it so later Find calls match.
		if(!FightingObject)
		{
			GameObject ResObj = (GameObject)Resources.Load("ScenePageData/FightingHUD/FightingRecord");
			if(ResObj)
			{
				FightingObject = (GameObject)Instantiate(ResObj);
				FightingObject.name = "FightingRecord";
			}
		}

		// 初始化遊戲進程數據
		if(FightingObject)
		{
			// The record outlives scene loads, which is how a teleport carries progress into the
			// next fight scene.
			DontDestroyOnLoad(FightingObject);
			pFightingRecord = FightingObject.GetComponent<FightingRecord>();
			pFightingRecord.LoadPlayerPrefab();
			MainHUD.KillCount(pFightingRecord.iTotalKill);

			// A fresh start, as opposed to a return through a teleport, resets the record and
			// fills it from one of three sources: fixed tutorial values, saved Continue keys, or
			// the level selection.
			if(!pFightingRecord.bComeBack)
			{
				pFightingRecord.Reset();
				if(Application.loadedLevelName == "Tutorial")
				{
					pFightingRecord.iType					= 2;
					pFightingRecord.iScene_Level			= 1;
					pFightingRecord.iScene_StartOnslaught	= 1;
					pFightingRecord.iScene_StartWave		= 1;

					pFightingRecord.iScene_Onslaught		= 1;
					pFightingRecord.iScene_Wave				= 1;
					pFightingRecord.iScene_Bouns			= -1;
				}
				else if(MPlayerPrefab.GetInt("Selected_Continue", 0) > 0)
				{
					// The continue flag is consumed here, and the Selected keys are rewritten so
					// that later reads agree with the resumed position.
					MPlayerPrefab.SetInt("Selected_Continue", 0);
					pFightingRecord.iScene_Level			= MPlayerPrefab.GetInt("Continue_Level", 1);
					pFightingRecord.iScene_StartOnslaught	= MPlayerPrefab.GetInt("Continue_Onslaught", 1);
					pFightingRecord.iScene_StartWave		= MPlayerPrefab.GetInt("Continue_Wave", 1);
					
					pFightingRecord.iScene_Onslaught		= pFightingRecord.iScene_StartOnslaught;
					pFightingRecord.iScene_Wave				= pFightingRecord.iScene_StartWave;
					pFightingRecord.iScene_Bouns			= MPlayerPrefab.GetInt("Continue_Bouns", -1);

					MPlayerPrefab.SetInt("Selected_Level",		pFightingRecord.iScene_Level);
					MPlayerPrefab.SetInt("Selected_Onslaught",	pFightingRecord.iScene_Onslaught);
					MPlayerPrefab.SetInt("Selected_Wave",		pFightingRecord.iScene_StartWave);
				}
				else
				{
					pFightingRecord.iScene_Level = MPlayerPrefab.GetInt("Selected_Level", 1);
					// Levels above 10000 mark arena fights: type 1, with the onslaught taken from
					// Selected_Difficulty. Start later subtracts 10000 to build the table key.
					if(pFightingRecord.iScene_Level > 10000)
					{
						pFightingRecord.iType = 1;
						pFightingRecord.iScene_StartOnslaught = MPlayerPrefab.GetInt("Selected_Difficulty", 1);
						pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;
					}
					else
					{
						// Main line: defaults come from the scene name, and the start wave is
						// shifted by m_iWave clamped to 0..9.
						pFightingRecord.iScene_Level = MPlayerPrefab.GetInt("Selected_Level", CommonData.FightingLevel(Application.loadedLevelName));
						pFightingRecord.iScene_StartOnslaught = MPlayerPrefab.GetInt("Selected_Onslaught", m_iDifficult);
						pFightingRecord.iScene_StartWave = MPlayerPrefab.GetInt("Selected_Wave", CommonData.FightingWave(Application.loadedLevelName) + Mathf.Clamp(m_iWave, 0 ,9));
						pFightingRecord.iScene_Onslaught = pFightingRecord.iScene_StartOnslaught;
						pFightingRecord.iScene_Wave = pFightingRecord.iScene_StartWave;
						// random
						if((UnityEngine.Random.value * 100.0f) <= 30.0f)
						{
							// A 30% roll picks a bonus sub-wave. The int Range excludes its upper
							// end, so with iStageWave 10 the bonus lands on sub-wave 1 to 9.
							pFightingRecord.iScene_Bouns = UnityEngine.Random.Range(1, pFightingRecord.iStageWave);
						}
						// Saves the start point so that a later continue resumes from here.
						MPlayerPrefab.SetInt("Continue_Level",		pFightingRecord.iScene_Level);
						MPlayerPrefab.SetInt("Continue_Onslaught",	pFightingRecord.iScene_StartOnslaught);
						MPlayerPrefab.SetInt("Continue_Wave",		pFightingRecord.iScene_StartWave);
						MPlayerPrefab.SetInt("Continue_Bouns",		pFightingRecord.iScene_Bouns);
						MPlayerPrefab.Save();
					}
				}
			}
		}

		// On the first sub-wave of a main-line stage, the boss flag for this scene and onslaught
		// is cleared, so the boss appears again. _CreateMonster skips entries that carry a sound
		// while the flag is set.
		if(pFightingRecord.iType == 0 && pFightingRecord.GetSubWave() == 1 && MPlayerPrefab.HasKey("BossKilled" + pFightingRecord.GetSceneIndex() + "_" + pFightingRecord.iScene_Onslaught))
			MPlayerPrefab.DeleteKey("BossKilled" + pFightingRecord.GetSceneIndex() + "_" + pFightingRecord.iScene_Onslaught);
		
		// 佑理初始化
		controllerDestroy = GetComponent<DestroyController>();
		if(controllerDestroy)
		{
			// The tutorial reuses the destructible-object setup of Fighting_01.
			controllerDestroy.Init(IsTutorial() ? "Fighting_01" : Application.loadedLevelName);
			controllerDestroy.CreateDestroyObject(transform.position);
		}

		// 角色性別
		if(m_PC)
		{
			m_PC.SEX = MPlayerPrefab.GetInt("PC_Gender", 0);
		}

		// 初始化　player movement
		pFightingRecord.iPC_Mode = 2;	// default 機甲

		// 建製主角
		if(bDPC)
		{
			InitDPC();
		}
		else
		{
			SwitchMainPC();
		}

		// Returning through a teleport: each saved influence is rebuilt with its elapsed time and
		// reapplied. The saved list is then cleared so it is not applied twice.
		if(pFightingRecord.bComeBack)
		{
			foreach(InfluenceUnit pTemp in pFightingRecord.m_vInfluenceManager)
			{
				InfluenceUnit pNewInfluence = new InfluenceUnit(CommonData.m_pInfluenceTable.m_mapInfluences[pTemp.GetInfluenceID()], m_PC);
				pNewInfluence.PassTime = pTemp.PassTime;
				pNewInfluence.DoEffect();
				m_PC.vInfluenceManager.Add(pNewInfluence);
			}
			pFightingRecord.m_vInfluenceManager.Clear();

			// Passing the onslaught's last wave rolls over to wave 1 of the next onslaught.
			if(pFightingRecord.iScene_Wave > pFightingRecord.iEndWave)
			{
				pFightingRecord.iScene_Onslaught ++;
				pFightingRecord.iScene_Wave = 1;
			}
		}
		
		if(m_PC)
		{
			m_PC.SetParent(m_PC.transform);
		}

		// 初始化　robot movement
		if(m_FriendPC != null)
		{
			// 建製NPC
			m_FriendPC.SwitchHumanMode();
			m_FriendPC.LoadFriendPartColor();
			m_FriendPC.InitAI();
			m_FriendPC.SetParent(m_FriendPC.transform);

			// A friend hire, but not a stranger hire, also gives the player robot cooldown time.
			if(m_bFriend)
				m_PC.AddRobotCDTime(30);
		}
		linePoints = new ArrayList();

		// HUD 控制器
		GameObject objController = GameObject.Find("Controller");
		if(objController)
		{
			controllerHUD = objController.GetComponent<HUDController>();
		}

		MainHUD.SetWaveNumber(
			pFightingRecord.iScene_Onslaught,
			pFightingRecord.GetSceneIndex(),
			pFightingRecord.GetSubWave(),
			pFightingRecord.iType);
		MainHUD.SetReward(pFightingRecord.iSilver, pFightingRecord.fRewardRate);

		// 暫停控制
		GameObject pPauseController = GameObject.Find("PauseController");
		if(pPauseController)
		{
			controllerPause = pPauseController.GetComponent<PauseController>();
		}

		// 魔物配置表索引
		string sLevelIndex = string.Empty;
		// Builds the monster table key. The tutorial uses "level_beginner". Arena uses
		// "arena_<level-10000>_<two-digit onslaught>", so level 10003 onslaught 7 gives
		// "arena_3_07". The main line uses "level_1_" plus the two-digit table index.
		switch(pFightingRecord.iType)
		{
		case 2:		// 教學關卡
			sLevelIndex = "level_beginner";
			break;
		case 1:		// 無雙
			{
				int iSceneIndex = pFightingRecord.iScene_Level - 10000;
				if(pFightingRecord.iScene_Onslaught < 10)
				{
					sLevelIndex = "arena_" + iSceneIndex + "_0" + pFightingRecord.iScene_Onslaught;
				}
				else
				{
					sLevelIndex = "arena_" + iSceneIndex + "_" + pFightingRecord.iScene_Onslaught;
				}
			}
			break;
		case 0:		// 主線
			{
				int iLevel = pFightingRecord.GetTableIndex();
				if(iLevel < 10)
				{
					sLevelIndex = "level_1_0" + iLevel;
				}
				else
				{
					sLevelIndex = "level_1_" + iLevel;
				}
			}
			break;
		}

		// An unknown table key sends the player back to NGUIMain, and Start returns before bInit
		// is set.
		if(!CommonData.m_mapMonsterEnter.ContainsKey(sLevelIndex))
		{
			Debug.Log("Load level table Fail");
			CommonData.LoadScene("NGUIMain");
			return;
		}
		// LoadScene(false) right after this line places the characters and starts the first wave.
		pMonsterEnterTable = CommonData.m_mapMonsterEnter[sLevelIndex];

		// 建制場景
		LoadScene(false);

		// 攝影機屏蔽層控制
		GameObject objMainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		// Every layer gets a 3.5 cull distance, so the main camera does not render objects on any
		// layer beyond that distance.
		for(int i = 0; i != objMainCamera.camera.layerCullDistances.Length; ++i)
		{
			objMainCamera.camera.layerCullDistances[i] = 3.5f;
		}

		// 箭頭提示
		GameObject pHUDTip = GameObject.Find("HUDTip");
		if(pHUDTip)
		{
			hudTip = pHUDTip.GetComponent<HUDTip>();
		}
		// 尋路系統
		GameObject pObjPath = GameObject.Find("PathFind");
		if(pObjPath)
		{
			pPathFinder = pObjPath.GetComponent<PathFinder>();
		}
		if(!pPathFinder)
		{
			pPathFinder = new PathFinderNull();
		}

		PlaySFX.InitSFXPool();
		ITapjoyAD.HideAD();
		// Registers this controller globally; OnDestroy clears the reference.
		MProfile.m_MainController = this;
		bInit = true;

		// Frees assets left over from the previous scene once setup has finished.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Drops pending spawns and cached prefabs, uploads player data, and unregisters the global
	/// reference.
	/// </summary>
	void OnDestroy()
	{
		m_LoadPrefabQueue.Clear();
		m_LoadPrefabQueue = null;

		m_mapPrefabManager.Clear();

		CWebAPI.UpdatePlayerData(m_PC);

		MProfile.m_MainController = null;
		MRelease.ClearAllObjectPoint(this);
	}

	void OnApplicationQuit()
	{
		m_PC.SaveData();
	}

	public void ShowFriendName(bool bShow)
	{
		if(controllerHUD)
		{
			controllerHUD.bVisibleFriendName = bShow;
		}
	}
	/// <summary>
	/// Moves the player to this controller's position and the friend 1 unit along +x, removes
	/// objects tagged "scene", then starts the wave or plays the level-up fade, and hides every
	/// teleport door.
	/// </summary>
	public void LoadScene(bool teleport)
	{
		// 調整位置
		GameObject objPC = GetMainPC();
		if(objPC)
		{
			objPC.transform.position = transform.position;
		}
		if(m_FriendPC != null)
		{
			Vector3 friendPos = transform.position;
			friendPos.x += 1.0f;
			m_FriendPC.SetPosition(friendPos);
		}
		GameObject[] objMSObj = GameObject.FindGameObjectsWithTag("scene");
		foreach(GameObject pMSObj in objMSObj)
		{
			if(pMSObj)
			{
				Destroy(pMSObj);
			}
		}
		// Only the first load starts a wave here. The teleport path plays the level-up fade
		// instead, and WaveDemonsLvUpHide starts the next wave.
		if(!teleport)
		{
			// 魔物進場
			StartTheWave();
		}
		else 
		{
			pWaveClear.FadeInWaveDemonsLvUp();
		}
		// 隱藏跳轉場景傳送門
		GameObject[] objs = GameObject.FindGameObjectsWithTag("teleport");
		// Doors stay hidden until a stage boundary. Only the last door found is remembered for
		// _VisibleTeleportDoor.
		foreach(GameObject pObj in objs)
		{
			if(pObj)
			{
				pObj.SetActiveRecursively(false);
				teleportDoorObj = pObj;
			}
		}

		_PlaySceneMusic();
	}

	/// <summary>
	/// Stores the target scene. With a friend NPC the hire reward dialog runs first and its
	/// callback continues the teleport; the game stays paused while the dialog is shown.
	/// </summary>
	public void OnEnterTeleport(string scene_name)
	{
		pFightingRecord.sScene_Name = scene_name;

		if(m_FriendPC != null)
		{
			// 離開前處理NPC與友誼度
			if(m_sHireID != string.Empty)
			{
				_HireReward();
			}
			else
			{
				_OnEnterTeleport();
			}

			if(controllerPause)
			{
				controllerPause.PauseGame(true);
			}
		}
		else
		{
			_OnEnterTeleport();
		}
	}

	/// <summary>
	/// Pays friendship points for the hire: 100 for a friend, 50 for a stranger, which also raises
	/// the stranger hire count. The dialog callback _CheckAddFriend then exits or teleports. The
	/// hire keys are deleted, so the next fight starts without an NPC.
	/// </summary>
	private void _HireReward()
	{
		if(m_sHireID == string.Empty)
		{
			if(m_bClear)
			{
				_ExitGame();
			}
			else
			{
				_OnEnterTeleport();
			}
		}

		// Report Hired count
		App.CContactSystem.UpdateHiredCount(m_sHireID);

		int iFriendReward = 0;
		if(m_bFriend)
		{
			iFriendReward = 100;
			m_PC.AddFriendPoint(iFriendReward);
			// 獎勵提示
			CUICheckDialog.Popup(
				CommonData.UIContent(4034),
				CommonData.UIContent(4035).Replace("%friend", iFriendReward.ToString()),
				TextAnchor.UpperCenter,
				string.Empty,
				CommonData.UIContent(12021),
				_CheckAddFriend);
		}
		else
		{
			// Stranger 趴數
			int iCount = MPlayerPrefab.GetInt("Hire_Stranger_Count", 0);
			// The stranger hire count persists across fights and feeds the hire achievement.
			iCount ++;
			MPlayerPrefab.SetInt("Hire_Stranger_Count", iCount);
			m_PC.m_AchievementCheck.CheckPlayerHireStrangerAmount(iCount);

			iFriendReward = 50;
			m_PC.AddFriendPoint(iFriendReward);
			// 獎勵提示
			CUICheckDialog.Popup(
				CommonData.UIContent(4034),
				CommonData.UIContent(4036).Replace("%friend", iFriendReward.ToString()),
				TextAnchor.UpperCenter,
				CommonData.UIContent(12021),
				CommonData.UIContent(12022),
				_CheckAddFriend);
		}

		// Removing both IDs means the next Awake finds no hire and creates no NPC.
		MPlayerPrefab.DeleteKey("Friend_ID");
		MPlayerPrefab.DeleteKey("Stranger_ID");
		MPlayerPrefab.Save();
	}

	/// <summary>
	/// Dialog callback: sends a friend invite only when the box was confirmed for a hired friend,
	/// then exits if the game is cleared or teleports otherwise.
	/// </summary>
	private void _CheckAddFriend(bool bCheck)
	{
		if(m_sHireID != string.Empty)
		{
			if(bCheck && m_bFriend)
			{
				// 是朋友，加入好友
				App.CContactSystem.InviteFriend(m_sHireID);
			}
		}

		if(m_bClear)
		{
			_ExitGame();
		}
		else
		{
			_OnEnterTeleport();
		}
	}

	/// <summary>
	/// Outside the tutorial, records the next scene. It copies active influences into the record so
	/// Start can restore them, saves progress, and loads LoadingPage with ShopPage as the page
	/// after it.
	/// </summary>
	private void _OnEnterTeleport()
	{
		if(!IsTutorial())
		{
			pFightingRecord.sScene_Page = CommonData.NextScene(Application.loadedLevelName);
			MPlayerPrefab.SetString("NextFightingScene", pFightingRecord.sScene_Page);
		}

		// 紀錄影響
		foreach(InfluenceUnit pTemp in m_PC.vInfluenceManager)
		{
			InfluenceUnit pNewInfluence = new InfluenceUnit(CommonData.m_pInfluenceTable.m_mapInfluences[pTemp.GetInfluenceID()], m_PC);
			pNewInfluence.PassTime = pTemp.PassTime;
			pFightingRecord.m_vInfluenceManager.Add(pNewInfluence);
		}

		// 回存進度
		m_PC.SaveData();
		m_PC.m_AchievementCheck.SaveAchievementPercent();

		MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
		CommonData.LoadScene("LoadingPage");
		PlaySound.PlayTitleMusic();
	}

	private void updateMainLoop()
	{
		// Counts time for timed batches; the bonus branch accumulates it too but does not read it.
		fPassTime += Time.deltaTime;
		if(m_bBouns)
		{
			// 獎勵關卡
			if(m_iBounsCount > 0)
			{
				// Bonus round: each frame fills the free slots up to the cap, limited by how many
				// bonus monsters remain.
				GameObject[] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
				// For example, with a cap of 16 and 10 active, 6 slots are free; with 100 left,
				// m_iBounsCount drops to 94.
				int activeCount = iMonsterNumsMax - objCorpse.Length;
				if(m_iBounsCount < activeCount)
				{
					activeCount = m_iBounsCount;
				}
				m_iBounsCount -= activeCount;
				for(int i = 0; i < activeCount; i ++)
				{
					// Bonus ID = 311000 + ((onslaught-1)*30 + wave-1)/10 + (level-1)*15 + 1, using
					// integer division. Onslaught 2, wave 5, level 1 gives 34/10 = 3, so 311004.
					int iBonusID = 311000 +
						(((pFightingRecord.iScene_Onslaught - 1) * 30 + pFightingRecord.iScene_Wave - 1) / 10) +
						(pFightingRecord.iScene_Level - 1) * 15 + 1;
					_CreateMonster(iBonusID, 311, 0, 2.0f, 2.3f, new Rect(0, 0, 0, 0), 0, string.Empty);
				}
			}
			else
			{
				// Once every bonus monster has been spawned and killed, the bonus flag drops and
				// EndTheWave runs again; with the count now 0 it takes the normal path.
				GameObject[] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
				if(objCorpse.Length == 0)
				{
					m_bBouns = false;
					EndTheWave();
				}
			}
		}
		else
		{
			// 一般戦場
			if(nextBatchData == null)
			{
				// 死掉的人當做怪物為了方便記數
				GameObject [] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
				// Every normal branch returns early while the field is full; queued monsters wait
				// for free slots.
				if(objCorpse.Length >= iMonsterNumsMax)
				{
					// 全部消滅才能前往		 
					return;
				}

				if(pMonsterQueue.Count > 0)
				{
					_PopMonsterFromQueue(objCorpse.Length);
				}
				else if(objCorpse.Length == 0)
				{
					// All batches are released and the queue is empty: the wave ends only when no
					// enemy and no object tagged "msobj" remain.
					GameObject [] objMSObj = GameObject.FindGameObjectsWithTag("msobj");
					if(objMSObj.Length == 0)
					{
						EndTheWave();
					}
				}
			
			}
			else if(nextBatchData.m_fTime == -1.0f)
			{
				// A batch with time -1 is released only after the field, the queue and all "msobj"
				// objects are empty.
				GameObject [] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
				if(objCorpse.Length >= iMonsterNumsMax)
				{
					// 全部消滅才能前往		 
					return;
				}

				if(pMonsterQueue.Count > 0)
				{
					_PopMonsterFromQueue(objCorpse.Length);
				}
				else if(objCorpse.Length == 0)
				{
					GameObject [] objMSObj = GameObject.FindGameObjectsWithTag("msobj");
					if(objMSObj.Length == 0)
					{
						_PopMonsterFromBatchData();
						fPassTime = 0.0f;
					}
				}
			}
			else if(fPassTime > nextBatchData.m_fTime)
			{
				// Timed batch: released once fPassTime exceeds its delay, and the timer restarts
				// for the next batch.
				_PopMonsterFromBatchData();
				fPassTime = 0.0f;

				// Lite build only: after 20 instantiations caches are released, so memory is
				// cleared in step with spawning.
				if(CommonData.Lite &&  m_iMonsterCounter >= m_iMonsterCounterMax)
				{
					ReleaseData();
				}
			}
			else if(fPassTime > 1.0f)	// 每秒尋找出場完畢
			{
				// Runs on every frame once more than one second has passed without the timed
				// release firing. It drains the queue first.
				GameObject [] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
				if(objCorpse.Length >= iMonsterNumsMax)
				{
					// 全部消滅才能前往		 
					return;
				}
				
				if(pMonsterQueue.Count > 0)
				{
					_PopMonsterFromQueue(objCorpse.Length);
				}
				else if(objCorpse.Length == 0)
				{
					// An empty field pushes the timer forward by the batch delay so the next frame
					// releases the batch early. With m_fTime 8 and fPassTime 1.2, the timer
					// becomes 9.2, which is above 8.
					fPassTime += nextBatchData.m_fTime;
				}
			}
		}
	}

	/// <summary>
	/// Spawns each entry m_iValue times, then asks the table for the next batch number.
	/// updateMainLoop treats a null result as the end of the wave's batches.
	/// </summary>
	private void _PopMonsterFromBatchData()
	{
		if(nextBatchData != null)
		{
			// 下一批處理
			foreach(MonsterEnterEntry pEntry in nextBatchData.m_vEntry)
			{
				for(int i = 0; i != pEntry.m_iValue; ++ i)
				{
					CreateMonster(pEntry);
				}
			}
			nextBatchData = pMonsterEnterTable.GetMonsterEnterData(pFightingRecord.GetMonsterWave(), (++iBatchNumber));
		}
	}
	/// <summary>
	/// Releases as many queued entries as there are free slots. With a cap of 16, 14 active and 5
	/// queued, 2 are released.
	/// </summary>
	private void _PopMonsterFromQueue(int monster_num)
	{
		int pop_num = pMonsterQueue.Count;

		if(iMonsterNumsMax - monster_num < pMonsterQueue.Count)
		{
			pop_num = iMonsterNumsMax - monster_num;
		}

		// CreateMonster only queues the prefab load, so monsters released here are not yet counted
		// as "corpse" objects in this frame.
		for(int i = 0; i != pop_num; ++ i)
		{
			MonsterEnterEntry pMonsterEnter = (MonsterEnterEntry) pMonsterQueue.Dequeue();
			CreateMonster(pMonsterEnter);
		}
	}

	/// <summary>
	/// Two uniform picks: one drop-content ID from the drop entry's list, then one content row from
	/// that ID. Only a row with non-zero type and value pays out. Returns the reward type, or 0
	/// when nothing drops.
	/// </summary>
	public int DropItem(int iID)
	{
		if(!CommonData.m_pDropTable.m_mapEntry.ContainsKey(iID))
		{
			return 0;
		}
		if(CommonData.m_pDropTable.m_mapEntry[iID].m_DropList.Count < 1)
		{
			return 0;
		}

		int randomRow = UnityEngine.Random.Range(0, CommonData.m_pDropTable.m_mapEntry[iID].m_DropList.Count);
		int iDropContentID = CommonData.m_pDropTable.m_mapEntry[iID].m_DropList[randomRow];

		if(!CommonData.m_pDropContentTable.m_mapEntry.ContainsKey(iDropContentID))
		{
			return 0;
		}
		if(CommonData.m_pDropContentTable.m_mapEntry[iDropContentID].m_DropMap.Count < 1)
		{
			return 0;
		}

		int iRandomDropContent = UnityEngine.Random.Range(0, CommonData.m_pDropContentTable.m_mapEntry[iDropContentID].m_DropMap.Count);
		CDropContent pDropContent = CommonData.m_pDropContentTable.m_mapEntry[iDropContentID].m_DropMap[iRandomDropContent];

		// AddReward runs after the popup, so the message shows the nominal reward.
		if(pDropContent.m_iType != 0 && pDropContent.m_iValue != 0)
		{
			Rect[] dropRect = new Rect[1];
			dropRect[0] = new Rect(0,0,40,40);
			
			Texture[] aIcons = new Texture[1];	 
			aIcons[0] = m_PC.GetRewardIcon(pDropContent.m_iType, pDropContent.m_iValue);
			CUISystemMsg.Popup(m_PC.GetRewardContent(pDropContent.m_iType, pDropContent.m_iValue), dropRect, aIcons);
			m_PC.AddReward(pDropContent.m_iType, pDropContent.m_iValue, true);		// 有可能限制數量
			
			return pDropContent.m_iType;
		}
		return 0;
	}

	public void SceneObjectDrop(string sName, Vector3 pos)
	{
		// Only the first table entry that matches both the object name and the current difficulty
		// is used; the break below ends the search whether or not anything drops.
		int iDifficult = pFightingRecord.GetDifficult();
		foreach(CSceneObjectDropEntry pSceneDrop in CommonData.m_pSceneObjectDropTable.m_mapEntry.Values)
		{
			if(pSceneDrop.m_sName == sName && pSceneDrop.m_iLevel == iDifficult)
			{
				// Rates are out of 10000: 2500 means a 25% chance. Object, monster and potion
				// drops are tried in that order with fresh rolls, and at most one kind drops.
				if(pSceneDrop.m_iObjectRate >= (UnityEngine.Random.value * 10000.0f))
				{
					// object drop
					if(CommonData.m_pObjectDropTable.m_mapEntry.ContainsKey(pSceneDrop.m_iObjectIndex))
					{
						CObjectDropEntry pEntry =
							CommonData.m_pObjectDropTable.m_mapEntry[pSceneDrop.m_iObjectIndex];

						// Within the chosen drop table, each candidate rolls its own rate, and the
						// first success wins.
						foreach(KeyValuePair<int, int> pRateMap in pEntry.m_RateMap)
						{
							if(pRateMap.Value >= (UnityEngine.Random.value * 10000.0f))
							{
								CreateSceneObj(pRateMap.Key, pos);
								break;
							}
						}
					}
				}
				else if(pSceneDrop.m_iMonsterRate >= (UnityEngine.Random.value * 10000.0f))
				{
					// monster drop
					if(CommonData.m_pMonsterDropTable.m_mapEntry.ContainsKey(pSceneDrop.m_iMonsterIndex))
					{
						CMonsterDropEntry pEntry =
							CommonData.m_pMonsterDropTable.m_mapEntry[pSceneDrop.m_iMonsterIndex];
							
						foreach(KeyValuePair<int, CMonsterDrop> pRateMap in pEntry.m_RateMap)
						{
							if(pRateMap.Value.m_iRate >= (UnityEngine.Random.value * 10000.0f))
							{
								CreateMonster(
									pRateMap.Key,
									pRateMap.Value.m_iAI,
									pos);
								break;
							}
						}
					}
				}
				else if(pSceneDrop.m_iPotionRate >= (UnityEngine.Random.value * 10000.0f))
				{
					// potion drop
					if(CommonData.m_pPotionDropTable.m_mapEntry.ContainsKey(pSceneDrop.m_iPotionIndex))
					{
						CPotionDropEntry pEntry =
							CommonData.m_pPotionDropTable.m_mapEntry[pSceneDrop.m_iPotionIndex];

						foreach(KeyValuePair<int, int> pRateMap in pEntry.m_RateMap)
						{
							if(pRateMap.Value >= (UnityEngine.Random.value * 10000.0f))
							{
								CreateSceneItem(pRateMap.Key, 0, pos);
								break;
							}
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Caps the count to the free slots: with a cap of 16, 14 active and nums 5, only 2 appear. A
	/// zero position means a random spot 1.7 to 2.0 from the player; any other position means a
	/// random spot inside a 0.1 square at its x and z.
	/// </summary>
	public void SummonMonster(int monster_id, int ai_id, int nums, Vector3 pos)
	{
		// 召喚獸不再直接進場
		GameObject [] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
		if(objCorpse.Length >= iMonsterNumsMax)
		{
			// 全部消滅才能前往		 
			return;
		}

		if((objCorpse.Length + nums) > iMonsterNumsMax)
		{
			nums = iMonsterNumsMax - objCorpse.Length;
		}

		for(int i = 0; i != nums; ++ i)
		{
			if(pos != Vector3.zero)
			{
				_CreateMonster(monster_id, ai_id, 0, 0.0f, 0.0f, new Rect(pos.x, pos.z, 0.1f, 0.1f), 0, string.Empty);
			}
			else
			{
				_CreateMonster(monster_id, ai_id, 0, 1.7f, 2.0f, new Rect(0, 0, 0, 0), 0, string.Empty);
			}
		}
	}

	/// <summary>
	/// Onstage 2 entries only switch on the HUD arrows and spawn nothing. Other entries roll
	/// m_fPopRate as a percent, are queued when the field is full, and otherwise become a scene
	/// object, an item or a monster.
	/// </summary>
	private void CreateMonster(MonsterEnterEntry monster_entry)
	{
		if(monster_entry.m_iOnStage == 2)//show HUD tip
		{
			// HUD 提示
			if(hudTip)
			{
				CGameObjectUtil.LoadTexture("ScenePageData/FightingHUD/ENG/k2_hud_p37_1", ref hudTip.m_tRight, true);
				CGameObjectUtil.LoadTexture("ScenePageData/FightingHUD/ENG/k2_hud_p38_1", ref hudTip.m_tLeft, true);
				hudTip.Enable();
			}
		}
		else if((UnityEngine.Random.value * 100.0f) <= monster_entry.m_fPopRate)
		{
			// The cap is checked before the entry type, so scene objects and items also wait in
			// the queue when the field is full.
			GameObject [] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
			if(objCorpse.Length >= iMonsterNumsMax)
			{
				// 如果有n隻魔物未擊斃，就等到消滅後在入場
				pMonsterQueue.Enqueue(monster_entry);
			}
			else if(monster_entry.m_iSceneEntityID > 0)
			{
				_CreateSceneObj(monster_entry.m_iSceneEntityID, monster_entry.m_iAI,
				                monster_entry.m_iEnterType, monster_entry.m_fRMin, monster_entry.m_fRMax, monster_entry.m_EnterRect, monster_entry.m_fPopRate, monster_entry.m_iOnStage);
			}
			else if(monster_entry.m_iItemID > 0)
			{
				// Only ids from the item table get a computed spot; gear ids arrive at the origin,
				// and CreateSceneItem places them itself.
				Vector3 pos = Vector3.zero;
				if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(monster_entry.m_iItemID))
				{
					pos = _ComputerMonsterPosition(monster_entry.m_iEnterType, monster_entry.m_fRMin, monster_entry.m_fRMax, monster_entry.m_EnterRect);
				}
				CreateSceneItem(monster_entry.m_iItemID, monster_entry.m_iOnStage, pos);
			}
			else
			{
				_CreateMonster(monster_entry.m_iMonsterID, monster_entry.m_iAI,
				               monster_entry.m_iEnterType, monster_entry.m_fRMin, monster_entry.m_fRMax, monster_entry.m_EnterRect, monster_entry.m_iOnStage, monster_entry.m_sSound);
			}
		}
	}

	/// <summary>
	/// Spawns at a fixed position with no stage entrance and no music.
	/// </summary>
	public void CreateMonster(int monster_id, int ai_id, Vector3 pos)
	{
		_CreateMonster(monster_id, ai_id, pos, 0, string.Empty);
	}
	/// <summary>
	/// Resolves a spawn position from the entry's rules, then queues the monster.
	/// </summary>
	private void _CreateMonster(int monster_id, int ai_id, int enter_type, float min, float max, Rect area, int onstage, string sound)
	{
		_CreateMonster(monster_id, ai_id, _ComputerMonsterPosition(enter_type, min, max, area), onstage, sound);
	}

	private void _CreateMonster(int monster_id, int ai_id, Vector3 pos, int onstage, string sound)
	{
		// In a main-line fight, entries that carry a sound are skipped once their boss has been
		// killed in this scene and onslaught.
		if(pFightingRecord.iType == 0)
			if((sound != string.Empty) && (MPlayerPrefab.HasKey("BossKilled" + pFightingRecord.GetSceneIndex() + "_" + pFightingRecord.iScene_Onslaught)))
				return;
		_PrefabLoadQueue(monster_id, ai_id, pos, onstage, sound);
	}

	/// <summary>
	/// Spawns are deferred: _UpdatePrefabQueue instantiates them at the end of a later Update pass.
	/// </summary>
	private void _PrefabLoadQueue(int monster_id, int ai_id, Vector3 pos, int onstage, string sound)
	{
		// 建立Queue
		CLoadPrefabQueue element = new CLoadPrefabQueue();
		element.monster_id	= monster_id;
		element.ai_id		= ai_id;
		element.pos			= pos;
		element.onstage		= onstage;
		element.sound		= sound;
		m_LoadPrefabQueue.Enqueue(element);
	}
	/// <summary>
	/// Drains the whole queue in one call, loading or reusing each prefab before instantiating it.
	/// </summary>
	private void _UpdatePrefabQueue()
	{
		// 建立Queue
		if(m_LoadPrefabQueue.Count == 0)
		{
			return;
		}
		do
		{
			CLoadPrefabQueue element = m_LoadPrefabQueue.Dequeue();
			_CreateMonsterAfterLoad(_GetMonsterPrefab(element.monster_id), 
				element.monster_id, element.ai_id, element.pos, element.onstage, element.sound);
		}
		while(m_LoadPrefabQueue.Count > 0);
	}

	private void _CreateMonsterAfterLoad(GameObject prefab_monster, int monster_id, int ai_id, Vector3 pos, int onstage, string sound)
	{
		// A monster ID missing from the table, or a failed prefab load, drops that spawn without
		// any other effect.
		if(prefab_monster == null)
			return;
		// CreateMonster
		GameObject objMonster = (GameObject)Instantiate(prefab_monster);
		// set monster attr
		string sModelName = string.Empty;
		CCharacterAttr mosterAttr = objMonster.GetComponent<CCharacterAttr>();
		if(mosterAttr)
		{
			// The ID is in the monster table here, because _GetMonsterPrefab returns null
			// otherwise.
			CMonsterEntry pMonsterTable = CommonData.m_pMonsterTable.m_mapEntry[monster_id];
			sModelName = pMonsterTable.m_sModel;
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCID, monster_id);
			mosterAttr.SetAttr((int)CHAR_ATTR.eCharType, 2);
			mosterAttr.SetAttr((int)CHAR_ATTR.eLv, pMonsterTable.m_iLv);
			mosterAttr.SetAttr((int)CHAR_ATTR.eMaxHP, pMonsterTable.m_iMaxHP);
			mosterAttr.SetAttr((int)CHAR_ATTR.eHP, pMonsterTable.m_iMaxHP);
			mosterAttr.SetAttr((int)CHAR_ATTR.eExp, pMonsterTable.m_iExp);
			mosterAttr.SetAttr((int)CHAR_ATTR.eSilver, pMonsterTable.m_iSilver);
			mosterAttr.SetAttr((int)CHAR_ATTR.eAtk, pMonsterTable.m_iAtk);
			mosterAttr.SetAttr((int)CHAR_ATTR.eDef, pMonsterTable.m_iDef);
			mosterAttr.SetAttr((int)CHAR_ATTR.ePenetrate, pMonsterTable.m_iPenetrate);
			mosterAttr.SetAttr((int)CHAR_ATTR.eArmor, pMonsterTable.m_iArmor);
			mosterAttr.SetAttr((int)CHAR_ATTR.eAttackSpeed, pMonsterTable.m_iSpeed);
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCSizeScale, pMonsterTable.m_iSizeScale);
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCMoveScale, pMonsterTable.m_iMoveScale);
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCAttackRangeScale, pMonsterTable.m_iAttackRangeScale);
			// The size scale is applied on top of the prefab's own scale.
			objMonster.transform.localScale = objMonster.transform.localScale * mosterAttr.MonsterSizeScale;
		}
		// set monster animation
		if(CommonData.m_pMonsterArtTable.m_mapEntry.ContainsKey(sModelName))
		{
			MonsterArtEntry pMonsterArtTable = CommonData.m_pMonsterArtTable.m_mapEntry[sModelName];
			NPCAnimation npcAnimation = objMonster.GetComponent<NPCAnimation>();
			NPCWalkAround pWalkAround = objMonster.GetComponent<NPCWalkAround>();
			// Animation tuning applies only when the model has an art-table entry.
			npcAnimation.iWeaponType = pMonsterArtTable.m_iWeaponType;
			npcAnimation.fDeadTime = pMonsterArtTable.m_fDeadTime;
			// Onstage 1 plays a stage entrance; 3 does the same and also counts as a boss below.
			if(onstage == 1 || onstage == 3)
			{
				npcAnimation.Onstage();
			}
			pWalkAround.hitBackDistance = pMonsterArtTable.m_fHitBackDistance;
			pWalkAround.hitBackTime = pMonsterArtTable.m_fHitBackTime;
			pWalkAround.fCurrentSpeed = pMonsterArtTable.m_fArtMoveSpeed;
		}
		
		// The computed y is an offset added to the prefab's own height.
		objMonster.transform.position = new Vector3(pos.x, objMonster.transform.position.y + pos.y, pos.z);
		NPCAI pNPCAI = objMonster.GetComponent<NPCAI>();
		if(pNPCAI)
		{
			pNPCAI.Init(ai_id);
		}
		
		// onstage
		if(_GetCameraController() != null && (onstage == 1 || onstage == 3))
		{
			// 朝著玩家
			if(m_PC != null)
			{
				// Faces the player on the ground plane by zeroing the vertical part.
				Vector3 vTempDis = m_PC.Position - objMonster.transform.position;
				vTempDis.y = 0;
				objMonster.transform.forward = vTempDis;
			}
			else
			{
				objMonster.transform.forward = Vector3.forward;
			}

			// After the camera focus finishes, the callback shows prompt 10003. When the prompt
			// opens, the game pauses, the shop is blocked and the player's change gauge is filled.
			_GetCameraController().FocusOn(objMonster.transform, delegate()
			{
				if(CUIPrompt.Popup(10003, ClosedPormptPage))
				{
					if(MainHUD != null)
					{
						MainHUD.CanOpenShop(false);
					}
					controllerPause.PauseGame(true);
					m_PC.AddChangeGauge(m_PC.ChangeGaugeMax);
				}
			});
		}
		else
		{
			objMonster.transform.Rotate(0, UnityEngine.Random.Range(0, 360), 0);
		}

		if(sound != string.Empty)
		{
			PlaySound.PlayMusic(sound);
		}
		
		// A boss plays the warning sound, becomes the tracked boss ID and switches the HUD arrows
		// to the boss textures.
		if(onstage == 3)	// boss
		{
			PlaySound.PlayGlobalSound("boss_warning");

			m_iBossID = monster_id;
			
			if(hudTip)
			{
				CGameObjectUtil.LoadTexture("ScenePageData/FightingHUD/ENG/k2_hud_p33_1", ref hudTip.m_tRight, true);
				CGameObjectUtil.LoadTexture("ScenePageData/FightingHUD/ENG/k2_hud_p34_1", ref hudTip.m_tLeft, true);
				hudTip.Enable();
			}
		}
		// 增加魔物計數器，控制SFX的清除
		m_iMonsterCounter ++;
	}

	/// <summary>
	/// Nothing spawns in the tutorial. Item-table ids spawn a pickup; gear-table ids spawn gear
	/// with the prompt 10012; any other ID creates nothing.
	/// </summary>
	public void CreateSceneItem(int iItemID, int iOnStage, Vector3 pos)
	{
		if(IsTutorial())
		{
			return;
		}
		
		if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(iItemID))
		{
			// 道具
			GameObject objItem = (GameObject) Instantiate(Resources.Load("SceneObject/" + 
			                                                             CommonData.m_pItemTable.m_mapEntry[iItemID].m_sModelName));

			objItem.transform.position = new Vector3(pos.x, objItem.transform.position.y + pos.y, pos.z);
			ItemController pController = objItem.GetComponent<ItemController>();
			if(pController)
			{
				pController.Init(CommonData.m_pItemTable.m_mapEntry[iItemID].m_iID);
			}

			// Items with part ID 0 also show prompt 10005 and pause the game while it is open.
			if(CommonData.m_pItemTable.m_mapEntry[iItemID].m_iPartID == 0)
			{
				if(CUIPrompt.Popup(10005, ClosedPormptPage))
				{
					if(MainHUD != null)
					{
						MainHUD.CanOpenShop(false);
					}
					controllerPause.PauseGame(true);
				}
			}
			return;
		}
		
		if(CommonData.m_pGearTable.m_mapEntry.ContainsKey(iItemID))
		{
			// 金仔
			CGearEntry pGear = CommonData.m_pGearTable.m_mapEntry[iItemID];
			GameObject objGear = (GameObject) Instantiate(Resources.Load(pGear.m_sModelName));
			objGear.name = pGear.m_sModelName;
			
			if(pGear.m_sModelName == "sobj002_1")	// 金錶
			{
				// Retries random spots while another GoldGear sits at exactly the same x and z. A
				// zero vector stops the search, and the gear is destroyed without being placed.
				Vector2 randomPos = pGear.GetRandomPos();

				while(randomPos != Vector2.zero)
				{
					GameObject []goldGear = GameObject.FindGameObjectsWithTag("GoldGear");
					bool bFoundSamePos = false;
					foreach(GameObject pObj in goldGear)
					{
						if(pObj.transform.position.x == randomPos.x)
						{
							if(pObj.transform.position.z == randomPos.y)
							{
								bFoundSamePos = true;
								break;
							}
						}
					}

					if(!bFoundSamePos)
					{
						break;
					}

					randomPos = pGear.GetRandomPos();
				}

				if(randomPos == Vector2.zero)
				{
					Destroy(objGear);
					return;
				}

				objGear.transform.position = new Vector3(randomPos.x, objGear.transform.position.y, randomPos.y);
			}
			else if(pGear.m_sModelName == "sobj002_2")
			{	// 齒輪
				// The silver gear drops where the call asked and is flagged as silver after Init.
				objGear.transform.position = new Vector3(pos.x, objGear.transform.position.y, pos.z);
			}
			FlyItemController pController = objGear.GetComponent<FlyItemController>();
			if(pController)
			{
				pController.Init(pGear.m_iDropID);
				if(pGear.m_sModelName == "sobj002_2")	// 銀齒輪變換了
				{
					pController.SilverGear = true;
				}
			}
			
			if(CUIPrompt.Popup(10012, ClosedPormptPage))
			{
				if(MainHUD != null)
				{
					MainHUD.CanOpenShop(false);
				}
				controllerPause.PauseGame(true);
			}
			
			// Camera focus happens only for onstage 1.
			if(iOnStage == 1 && _GetCameraController() != null)
			{
				_GetCameraController().FocusOn(objGear.transform);
			}
			return;
		}
	}
	 
	/// <summary>
	/// Places a scene object at a fixed spot with AI 0 and no entrance.
	/// </summary>
	public void CreateSceneObj(int sobj_id, Vector3 pos)
	{
		_CreateSceneObj(sobj_id, 0, pos, 0);
	}

	private void _CreateSceneObj(int sobj_id, int ai_id, int enter_type, float min, float max, Rect area, float pop_rate, int onstage)
	{
		// No spawn when pop_rate is 0 or a 0..100 roll exceeds it; a rate of 40 spawns about 40%
		// of calls.
		if(pop_rate == 0.0f || (UnityEngine.Random.value * 100.0f) > pop_rate)
			return;
		_CreateSceneObj(sobj_id, ai_id, _ComputerMonsterPosition(enter_type, min, max, area), onstage);
	}
	private void _CreateSceneObj(int sobj_id, int ai_id, Vector3 pos, int onstage)
	{
		_CreateSceneObjAfterLoad(_GetMonsterPrefab(sobj_id), sobj_id, ai_id, pos, onstage);
	}

	/// <summary>
	/// Same setup as a monster, but the object is marked breakable (type 3). Its animation and AI
	/// components are optional, and SObjAI is initialised only when the model has an art entry.
	/// </summary>
	private void _CreateSceneObjAfterLoad(GameObject prefab_sobj, int sobj_id, int ai_id, Vector3 pos, int onstage)
	{
		if(prefab_sobj == null)
			return;
		// CreateMonster
		GameObject objSceneObj = (GameObject) Instantiate(prefab_sobj);
		// set monster attr
		string sModelName = string.Empty;
		CCharacterAttr mosterAttr = objSceneObj.GetComponent<CCharacterAttr>();
		if(mosterAttr)
		{
			CMonsterEntry pMonsterTable = CommonData.m_pMonsterTable.m_mapEntry[sobj_id];
			sModelName = pMonsterTable.m_sModel;
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCID, sobj_id);
			mosterAttr.SetAttr((int)CHAR_ATTR.eCharType, 3);	// 為可擊破物
			mosterAttr.SetAttr((int)CHAR_ATTR.eLv, pMonsterTable.m_iLv);
			mosterAttr.SetAttr((int)CHAR_ATTR.eMaxHP, pMonsterTable.m_iMaxHP);
			mosterAttr.SetAttr((int)CHAR_ATTR.eHP, pMonsterTable.m_iMaxHP);
			mosterAttr.SetAttr((int)CHAR_ATTR.eExp, pMonsterTable.m_iExp);
			mosterAttr.SetAttr((int)CHAR_ATTR.eSilver, pMonsterTable.m_iSilver);
			mosterAttr.SetAttr((int)CHAR_ATTR.eAtk, pMonsterTable.m_iAtk);
			mosterAttr.SetAttr((int)CHAR_ATTR.eDef, pMonsterTable.m_iDef);
			mosterAttr.SetAttr((int)CHAR_ATTR.ePenetrate, pMonsterTable.m_iPenetrate);
			mosterAttr.SetAttr((int)CHAR_ATTR.eArmor, pMonsterTable.m_iArmor);
			mosterAttr.SetAttr((int)CHAR_ATTR.eAttackSpeed, pMonsterTable.m_iSpeed);
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCSizeScale, pMonsterTable.m_iSizeScale);
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCMoveScale, pMonsterTable.m_iMoveScale);
			mosterAttr.SetAttr((int)CHAR_ATTR.eNPCAttackRangeScale, pMonsterTable.m_iAttackRangeScale);
			
			objSceneObj.transform.localScale = objSceneObj.transform.localScale * mosterAttr.MonsterSizeScale;
		}
		// set monster animation
		if(CommonData.m_pMonsterArtTable.m_mapEntry.ContainsKey(sModelName))
		{
			MonsterArtEntry pMonsterArtTable = CommonData.m_pMonsterArtTable.m_mapEntry[sModelName];
			SObjAnimation sObjAnimation = objSceneObj.GetComponent<SObjAnimation>();
			if(sObjAnimation)
			{
				sObjAnimation.iWeaponType = pMonsterArtTable.m_iWeaponType;
				sObjAnimation.fDeadTime = pMonsterArtTable.m_fDeadTime;
				if(onstage > 0)
					sObjAnimation.Onstage();
			}
			SceneEntityAnimation seAnimation = objSceneObj.GetComponent<SceneEntityAnimation>();
			if(seAnimation)
			{
				seAnimation.iWeaponType = pMonsterArtTable.m_iWeaponType;
				seAnimation.fDeadTime = pMonsterArtTable.m_fDeadTime;
			}
			SObjAI sObjAI = objSceneObj.GetComponent<SObjAI>();
			if(sObjAI)
			{
				sObjAI.Init(ai_id);
			}
		}
		
		// The barrier model shows prompt 16 and releases caches. Every other object gets a random
		// yaw.
		if(sModelName == "sobj001")	// 障壁
		{
			if(CUIPrompt.Popup(16, ClosedPormptPage))
			{
				if(MainHUD != null)
				{
					MainHUD.CanOpenShop(false);
				}
				controllerPause.PauseGame(true);
			}
			ReleaseData();
		}
		else
		{
			objSceneObj.transform.eulerAngles = new Vector3(objSceneObj.transform.eulerAngles.x, UnityEngine.Random.value * 360.0f, objSceneObj.transform.eulerAngles.z);
		}
		
		objSceneObj.transform.position = new Vector3(pos.x, objSceneObj.transform.position.y + pos.y, pos.z);
		
		// onstage
		if(onstage == 1 && _GetCameraController() != null)
		{
			_GetCameraController().FocusOn(objSceneObj.transform);
		}
	}

	/// <summary>
	/// Chooses a spawn spot. Type -1, or a non-empty area, samples inside the area while avoiding
	/// obstacles. A valid min/max samples a ring around the player with a quadrant bias. An empty
	/// area uses a fixed 1.7 to 2.0 ring. Both ring modes keep sampling until the point is off
	/// screen.
	/// </summary>
	private Vector3 _ComputerMonsterPosition(int enter_type, float min, float max, Rect area)
	{
		// 魔物繪製範圍來判斷
		GameObject objCamera = GameObject.FindGameObjectWithTag("MainCamera");
		Camera camera = objCamera.camera;
		Vector3 pos = Vector3.zero;
		Vector3 vTempScreen = Vector3.zero;
		// Bounds each sampling loop: once it passes 100 attempts the current candidate is returned
		// even if a check failed.
		int iTempLoopCount = 0;

		if(enter_type == -1)	// 指定位置
		{
			do
			{
				// Uniform sample inside the given rectangle, reading its y as world z.
				pos.x = UnityEngine.Random.Range(area.x, area.xMax);
				pos.y = 0.02f;
				pos.z = UnityEngine.Random.Range(area.y, area.yMax);
				if((++iTempLoopCount) > 100)
				{
					break;
				}
			} while(pPathFinder.CheckObstacle(pos));

			return pos;
		}
		else if(min > 0.0f && max > min)
		{
			// The radius is min plus a random share of max-min, so 2.0 and 2.3 give 2.0 to 2.3
			// before the height is flattened.
			float diff = max - min;

			do
			{
				pos = m_PC.Position + UnityEngine.Random.onUnitSphere * (min + UnityEngine.Random.value * diff);
				pos.y = 0.02f;

				Vector2 checkPos = new Vector2(pos.x, pos.z);
				// Candidates outside the boundary or on an obstacle count as failures, and the
				// loop tests the last accepted screen point again.
				if(!rectBoundary.Contains(checkPos))
				{iTempLoopCount++;}
				else if(pPathFinder.CheckObstacle(pos))
				{iTempLoopCount++;}
				else
				{
					// The quadrant bias accepts x and z both at or below the player for type 1.
					// Type 2 wants x at or above and z at or below, type 3 both at or above, type
					// 4 x at or below and z at or above. Any point is accepted after 10 tries.
					if(enter_type == 1)
					{
						if(pos.x > m_PC.Position.x || pos.z > m_PC.Position.z)
						{
							if((++iTempLoopCount) < 10)
							{
								continue;
							}
						}
					}
					if(enter_type == 2)
					{
						if(pos.x < m_PC.Position.x || pos.z > m_PC.Position.z)
						{
							if((++iTempLoopCount) < 10)
							{
								continue;
							}
						}
					}
					if(enter_type == 3)
					{
						if(pos.x < m_PC.Position.x || pos.z < m_PC.Position.z)
						{
							if((++iTempLoopCount) < 10)
							{
								continue;
							}
						}
					}
					if(enter_type == 4)
					{
						if(pos.x > m_PC.Position.x || pos.z < m_PC.Position.z)
						{
							if((++iTempLoopCount) < 10)
							{
								continue;
							}
						}
					}
					if(iTempLoopCount > 100)
					{
						break;
					}
					// Only accepted points are projected; the loop repeats while that point is
					// inside the camera's pixel rectangle.
					vTempScreen = camera.WorldToScreenPoint(pos);
				}
			} while(camera.pixelRect.Contains(vTempScreen));
		}
		else if(area.width <= 0.0f || area.height <= 0.0f)
		{
			do
			{
				// No area and no usable min/max: a fixed ring of 1.7 to 2.0 around the player.
				pos = m_PC.Position + UnityEngine.Random.onUnitSphere * (1.7f + UnityEngine.Random.value * 0.3f);
				pos.y = 0.02f;

				Vector2 checkPos = new Vector2(pos.x, pos.z);
				if(!rectBoundary.Contains(checkPos))
				{iTempLoopCount++;}
				else if(pPathFinder.CheckObstacle(pos))
				{iTempLoopCount++;}
				else
				{
					if(iTempLoopCount > 100)
					{
						break;
					}
					vTempScreen = camera.WorldToScreenPoint(pos);
				}
			} while(camera.pixelRect.Contains(vTempScreen));
		}
		else
		{
			do
			{
				pos.x = UnityEngine.Random.Range(area.x, area.xMax);
				pos.y = 0.02f;
				pos.z = UnityEngine.Random.Range(area.y, area.yMax);
				if((++iTempLoopCount) > 100)
				{
					break;
				}
			} while(pPathFinder.CheckObstacle(pos));
		}

		return pos;
	}

	/// <summary>
	/// Counts every request per model for the monster statistics, then returns the cached prefab or
	/// loads it once from Resources by model name.
	/// </summary>
	private GameObject _GetMonsterPrefab(int monster_id)
	{
		if(!CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(monster_id))
		{
			return null;
		}

		CMonsterEntry pMonsterTable = CommonData.m_pMonsterTable.m_mapEntry[monster_id];

		// 背景音效
		if(m_mapMonster.ContainsKey(pMonsterTable.m_sModel))
		{
			m_mapMonster[pMonsterTable.m_sModel] ++;
		}
		else
		{
			m_mapMonster.Add(pMonsterTable.m_sModel, 1);
		}

		// 取得prefab
		if(m_mapPrefabManager.ContainsKey(pMonsterTable.m_sModel))
		{
			return (GameObject)m_mapPrefabManager[pMonsterTable.m_sModel];
		}

		UnityEngine.Object prefab_Monster = null;
		if(prefab_Monster == null)
		{
			prefab_Monster = Resources.Load(pMonsterTable.m_sModel);
		}
		if(prefab_Monster == null)
		{
			Debug.Log("CreateMonster Error !!! --- " + "[" + monster_id + "]" + pMonsterTable.m_sModel);
		}
		// The result is cached even when it is null, so a missing model is not loaded again until
		// the cache is cleared.
		m_mapPrefabManager.Add(pMonsterTable.m_sModel, prefab_Monster);

		return (GameObject)prefab_Monster;
	}

    public void PlaySoul(Vector3 pos)
    {
		// No soul effect while the player is dead.
		if(m_PC.HP == 0)
		{
			return;
		}
        if (m_PC != null)
        {
            if (m_PC.CharAnimation)
            {
                m_PC.CharAnimation.PlaySoulSFX(pos);
            }
        }
    }
    public void ReleaseSoul()
    {
        if (m_PC != null)
        {
            if (m_PC.CharAnimation)
            {
                m_PC.CharAnimation.ReleaseSoulSFX();
            }
        }
    }
    
	/// <summary>
	/// Any hit loses the perfect clear. At or below a quarter of max HP, prompt 10007 opens; with
	/// MaxHP 400 that is HP 100 or less.
	/// </summary>
	public void MainPCApplyDamage()
	{
		bPerfect = false;
		if(m_PC.HP <= (m_PC.MaxHP * 0.25f))
		{
			if(CUIPrompt.Popup(10007, ClosedPormptPage))
			{
				if(MainHUD != null)
				{
					MainHUD.CanOpenShop(false);
				}
				controllerPause.PauseGame(true);
			}
		}
	}

	/// <summary>
	/// Pays out for a monster kill. Silver is the table value times the reward rate, rounded: 37 ×
	/// 1.12 = 41.44 gives 41. It also counts the kill, rolls a drop, adds exp, score and quest
	/// gold, and flags a killed main-line boss.
	/// </summary>
	public void MonsterDead(int monster_id)
	{
		// 容錯
		if(CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(monster_id))
		{
			CMonsterEntry pMonsterTable = CommonData.m_pMonsterTable.m_mapEntry[monster_id];
			int iReceiveSilver = Mathf.RoundToInt(pMonsterTable.m_iSilver * pFightingRecord.fRewardRate);
			int iReceiveExp = pMonsterTable.m_iExp;
			int iReceiveScore = pMonsterTable.m_iScore;
			int mID = pMonsterTable.m_iID;

			if(pFightingRecord.mapKillMonster.ContainsKey(mID))
				pFightingRecord.mapKillMonster[mID] ++;
            else
                pFightingRecord.mapKillMonster.Add(mID, 1);
			
			DropItem(pMonsterTable.m_iDropID);
			if(m_PC.AddExp(iReceiveExp))
			{
				DoLvUp();
			}

			iSilver += iReceiveSilver;
			pFightingRecord.iSilver	+= iReceiveSilver;
			pFightingRecord.iExp	+= iReceiveExp;
			pFightingRecord.iScore	+= iReceiveScore;
			pFightingRecord.iKillMonsterCount ++;
			MainHUD.AddSilver(iReceiveSilver);
			m_PC.AddGameMoney(iReceiveSilver);

			_AddQuestGold(iReceiveSilver);

			// check boss id and same as m_iBossID then record prefence
			if(pFightingRecord.iType == 0 && monster_id == m_iBossID)
			{
				MPlayerPrefab.SetInt("BossKilled" + pFightingRecord.GetSceneIndex() + "_" + pFightingRecord.iScene_Onslaught, 1);
			}

			// Kill statistics, achievements and daily quests are updated after the rewards.
			_RecordOnMonster(pMonsterTable);
		}
	}

	private void _RecordOnMonster(CMonsterEntry monster)
	{
		// Weapon kills are keyed by the mapped weapon type, not the raw animation weapon type.
		int currentweaponID = CommonData.GetPlayerWeaponType(m_PC.GetCurrentWeaponType());
		
		if(pFightingRecord.mapWeaponKillMonster.ContainsKey(currentweaponID))
			pFightingRecord.mapWeaponKillMonster[currentweaponID] ++;
		else
			pFightingRecord.mapWeaponKillMonster.Add(currentweaponID, 1);
		
		m_PC.m_AchievementCheck.CheckPlayerWeaponKillAmount(currentweaponID, pFightingRecord.mapWeaponKillMonster[currentweaponID]);

		// The daily quests name weapon types 1 to 3 as the combo records do.
		switch(m_PC.GetCurrentWeaponType())
		{
		case 1: _AddDailyKill("Daily_Sword_kill"); break;
		case 2: _AddDailyKill("Daily_Spear_kill"); break;
		case 3: _AddDailyKill("Daily_Lance_kill"); break;
		}

		// In robot mode, a kill during the robot skill counts as a super-combo kill. A kill during
		// the weapon skill counts toward the ride-skill daily quest.
		if(m_PC.IsRobotMode)
		{
			if(m_PC.CharAnimation && m_PC.CharAnimation.IsRobotSkillAnimationPlaying())
			{
				pFightingRecord.iRobotSkillKill++;
				m_PC.m_AchievementCheck.CheckPlayerSuperComboKillAmount(pFightingRecord.iRobotSkillKill);
				_AddDailyKill("Daily_Skill_kill");
			}
			else if(m_PC.CharAnimation && m_PC.CharAnimation.IsSkillAnimationPlaying())
			{
				// The weapon skill used while riding the robot counts for the ride-skill quests.
				_AddDailyKill("Daily_RushSkill_kill");
			}
		}
		
		
		pFightingRecord.iTotalKill++;
		MainHUD.KillCount(pFightingRecord.iTotalKill);
		
		m_PC.m_AchievementCheck.CheckPlayerKillNPCAmount(pFightingRecord.iTotalKill);

		_AddDailyKill("Daily_Total_Kill");
		m_PC.m_AchievementCheck.UpdateQuestKillMonster(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		_ProcessQuestReward();
		
		if(m_PC.IsRobotMode)
		{
			pFightingRecord.iTotalRobotKill ++;
			m_PC.m_AchievementCheck.CheckPlayerRobotKillNPCAmount(pFightingRecord.iTotalRobotKill);
		}

		// The first three digits of the monster ID form a family code. Kills of families 309 and
		// 311 are tracked separately; bonus monsters from updateMainLoop are in 311.
		string sKillTypeID = monster.m_iID.ToString().Substring(0, 3);
		if(sKillTypeID == "309" || sKillTypeID == "311")
		{
			string recordStr = "Record_" + sKillTypeID + "_Kill";
			MPlayerPrefab.SetInt(recordStr, MPlayerPrefab.GetInt(recordStr, 0) + 1);

			m_PC.m_AchievementCheck.CheckPlayerKillTypeNPCAmount(MPlayerPrefab.GetInt(recordStr, 0),int.Parse(sKillTypeID));
		}

	}

	public void PlayerDead()
	{
		// Increments the persistent death count, feeds the death achievement and leaves a marker
		// that the player has died.
		MPlayerPrefab.SetInt("Record_Total_Dead", MPlayerPrefab.GetInt("Record_Total_Dead", 0) + 1);
		m_PC.m_AchievementCheck.CheckPlayerDeadAmount(MPlayerPrefab.GetInt("Record_Total_Dead", 0));
		MPlayerPrefab.SetString("Player_Dead_Before", "Dead");

	}

	/// <summary>
	/// Offers a revive after the death animation. When the player holds item 500030005, the dialog
	/// shows its icon and count. Otherwise the dialog offers to buy it only if the store sells it
	/// for money type 3 and the player can pay. If neither applies, no dialog appears.
	/// </summary>
	private void OnPlayerDeadEnd()
	{
		int itemCount = m_PC.GetItemCount(500030005);
		if(itemCount > 0)
		{
			ItemTableEntry itemTable = CommonData.m_pItemTable.m_mapEntry[500030005];
			if(itemTable != null)
			{
				CUICheckDialog.PopupRelive(CommonData.UIContent(5001).Replace("%ITEMNAME", CommonData.ItemName(500030005)),
					(Texture)Resources.Load(itemTable.m_sIcon, typeof(Texture)), itemCount, CheckItemRelive);
				CUICheckDialog.SetButtonPosType(1);
			}
		}
		else
		{
			StoreTableEntry storeItem = CommonData.m_pStoreTable.GetStoreTableEntry(500030005, 1);
			if(storeItem != null && storeItem.m_iMoneyType == 3 && m_PC.Money >= (int)storeItem.m_fCost)
			{
				CUICheckDialog.PopupRelive(CommonData.UIContent(5002).Replace("%COST", ((int)storeItem.m_fCost).ToString()),
					CUICommon.MoneyIcon(3), m_PC.Money, CheckMoneyRelive);
				CUICheckDialog.SetButtonPosType(1);
			}
		}
	}
	
	/// <summary>
	/// A confirmed revive uses one item and closes the shop view.
	/// </summary>
	public void CheckItemRelive(bool bResult)
	{
		if(bResult)
		{
			m_PC.UseItem(500030005);

			MainHUD.CloseShop();
		}
	}

	/// <summary>
	/// Looks the price up again, and closes the shop only when ExpendMoneyRelive succeeds.
	/// </summary>
	public void CheckMoneyRelive(bool bResult)
	{
		if(bResult)
		{
			StoreTableEntry storeItem = CommonData.m_pStoreTable.GetStoreTableEntry(500030005, 1);
			if(storeItem != null && 3 == storeItem.m_iMoneyType)
			{
				if(m_PC.ExpendMoneyRelive((int)storeItem.m_fCost))
				{
					MainHUD.CloseShop();
				}
			}
		}
	}
	
	/// <summary>
	/// Pays out like MonsterDead but adds no kill. The broken-object counter rises even for an ID
	/// missing from the table.
	/// </summary>
	public void SceneObjBroken(int sobj_id)
	{
		// 容錯
		if(CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(sobj_id))
		{
			CMonsterEntry pMonsterTable = CommonData.m_pMonsterTable.m_mapEntry[sobj_id];
			int iReceiveSilver = Mathf.RoundToInt(pMonsterTable.m_iSilver * pFightingRecord.fRewardRate);
			int iReceiverExp = pMonsterTable.m_iExp;
			int iReceiveScore = pMonsterTable.m_iScore;

			if(m_PC.AddExp(iReceiverExp))
			{
				DoLvUp();
			}

			iSilver += iReceiveSilver;
			pFightingRecord.iSilver	+= iReceiveSilver;
			pFightingRecord.iExp	+= iReceiverExp;
			pFightingRecord.iScore	+= iReceiveScore;
			MainHUD.AddSilver(iReceiveSilver);
			DropItem(pMonsterTable.m_iDropID);
			m_PC.AddGameMoney(iReceiveSilver);
			_AddQuestGold(iReceiveSilver);
		}

		MPlayerPrefab.SetInt("Record_Total_Broken", MPlayerPrefab.GetInt("Record_Total_Broken", 0) + 1);
		m_PC.m_AchievementCheck.CheckPlayerBrokenObjectAmount(MPlayerPrefab.GetInt("Record_Total_Broken", 0));
		// 特別處理：Killcount 沒有+, 在最後一波進行時破壞可破壞物會提早進入下一波
		if(nextBatchData == null && pFightingRecord.IsFinalWave())
		{
			// 全部消滅才能前往		 
			GameObject [] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
			if(objCorpse.Length == 0)
			{
				// Breaking an object during the final wave, with all batches released and the
				// field empty, rewinds Continue_Wave to the stage's first wave: wave 20 with
				// iStageWave 10 saves 11.
				MPlayerPrefab.SetInt("Continue_Wave", pFightingRecord.iScene_Wave - pFightingRecord.iStageWave + 1);
			}
		}
	}

	/// <summary>
	/// After a mode switch, every enemy re-picks its target.
	/// </summary>
	private void ChangeAll()
	{
		GameObject[] objCorpse = GameObject.FindGameObjectsWithTag("corpse");

		foreach(GameObject pObj in objCorpse)
		{
			if(pObj)
			{
				NPCAI pNPCAI = pObj.GetComponent<NPCAI>();
				if(pNPCAI)
				{
					pNPCAI.RelockTarget();
				}
			}
		}
	}
	private void HitAll()
	{
		GameObject[] objCorpse = GameObject.FindGameObjectsWithTag("corpse");
		
		foreach(GameObject pObj in objCorpse)
		{
			if(pObj.transform)
			{
				// Debug kill: 10000 damage plus a hit message to each enemy's root object.
				pObj.transform.root.SendMessage("OnApplyDamage", 10000, SendMessageOptions.DontRequireReceiver);
				pObj.transform.root.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Re-enables the wave loop, resets the perfect flag and loads the batch at iBatchNumber, which
	/// EndTheWave resets to 1.
	/// </summary>
	private void StartTheWave()
	{
		bNPC = true;
		bPerfect = true;
		nextBatchData = pMonsterEnterTable.GetMonsterEnterData(pFightingRecord.GetMonsterWave(), (iBatchNumber));
		// A zero delay becomes 0.5 seconds, so the first batch appears after half a second.
		if(nextBatchData.m_fTime == 0.0f)
			nextBatchData.m_fTime += 0.5f;

		// Tutorial prompts are tied to the wave number; outside the tutorial OpenPormptPage
		// returns at once.
		OpenPormptPage();

		_PlaySceneMusic();
	}

	/// <summary>
	/// Outside level 1 onslaught 1, the chosen bonus sub-wave first switches to bonus mode and
	/// returns without advancing. The next call, after the bonus round, finishes the wave: it stops
	/// spawning, plays the clear HUD, revives a dead friend and advances the record.
	/// </summary>
	private void EndTheWave()
	{
		// 獎勵關卡偵測
		if(pFightingRecord.iScene_Level != 1 || pFightingRecord.iScene_Onslaught != 1)
		{
			// m_iBounsCount only reaches 0 in bonus mode, so the bonus round happens at most once
			// per scene.
			if(pFightingRecord.iScene_Bouns == pFightingRecord.GetSubWave() && m_iBounsCount > 0)
			{
				// HUD 提示
				if(hudTip)
				{
					CGameObjectUtil.LoadTexture("ScenePageData/FightingHUD/ENG/k2_hud_p39_1", ref hudTip.m_tRight, true);
					CGameObjectUtil.LoadTexture("ScenePageData/FightingHUD/ENG/k2_hud_p34_1", ref hudTip.m_tLeft, true);
					hudTip.Enable();
				}
				
				m_bBouns = true;
				PlaySound.PlayMusic("BounsMusic_01a");
				MPlayerPrefab.SetInt("Continue_Bouns", -1);	// 獎勵關卡只出現一次
				return;
			}
		}

		// 戰鬥輸音樂
		_PlaySceneMusic();

		// Stops updateMainLoop until StartTheWave, so nothing spawns while the clear animations
		// run.
		bNPC = false;

		if(MainHUD != null)
		{
			pWaveClear.FadeInWaveClear(pFightingRecord.GetSubWave());
			iBatchNumber = 1;
			m_PC.SaveData();
		}

		if(GetFriend() != null)
		{
			CNPCPlayer pTempFriend = GetFriend();
			// A dead friend gets full HP back. A friend left in robot form is rebuilt in human
			// form when the player is human.
			if(pTempFriend.HP == 0)
			{
				// 回血
				pTempFriend.AddHP(pTempFriend.MaxHP);
				// 由機械人恢復成可戰鬥模式
				if(pTempFriend.IsRobotMode && m_PC.IsHumanMode)
				{
					pTempFriend.SwitchHumanMode();
					pTempFriend.LoadFriendPartColor();
					// AI
					pTempFriend.InitAI();
				}
				pTempFriend.Model.SendMessage("OnResurrect", SendMessageOptions.DontRequireReceiver);
				pTempFriend.Model.SendMessage("OnApplyDamage", 0, SendMessageOptions.DontRequireReceiver);
			}
		}

		CWebAPI.UpdatePlayerData(m_PC);

		// SetNextWave advances the wave after the clear HUD has been started with the finished
		// sub-wave number.
		SetNextWave();
	}

	/// <summary>
	/// Resets the spawn counter, destroys shared hit audio sources except the player's, empties the
	/// prefab cache, clears monster and effect sounds and pooled effects, then forces a garbage
	/// collection.
	/// </summary>
	private void ReleaseData()
	{
		m_iMonsterCounter = 0;
		// 清除共同打擊音效
		MProfile.Begin("Release_HitAudio");
		GameObject[] objHit = GameObject.FindGameObjectsWithTag("hit_audio_source");
		foreach(GameObject pObj in objHit)
		{
			// Sources whose name contains HitAudioSourcePC are kept.
			if(!(pObj.name.Contains("HitAudioSourcePC")))
				Destroy(pObj);
		}
		MProfile.End("Release_HitAudio");

		// 清除怪物Prefab
		MProfile.Begin("Release_MonPrefab");
		m_mapPrefabManager.Clear();
		MProfile.End("Release_MonPrefab");

		// 清除音效
		MProfile.Begin("Release_Sound");
		PlaySound.Clear("monster");
		PlaySound.Clear("effect");
		MProfile.End("Release_Sound");

		// 清除SFX
		MProfile.Begin("Release_SFX");
		MProfile.End("Release_SFX");

		// Debug
		CDaemon<MProfile>.Instance.DumpTextureInfo();
		PlaySFX.Clear();
		
		System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Optimized);
	}

	/// <summary>
	/// Tutorial only: wave 1 opens dialog 10001, wave 2 opens 10002 and fills the skill gauge, wave
	/// 3 opens 10003 and fills the change gauge, wave 4 opens 10006 and wave 5 opens 10007. While a
	/// dialog is open the game pauses and the shop is blocked.
	/// </summary>
	private void OpenPormptPage()
	{
		if(!IsTutorial())
		{
			return;
		}

		int iDialog = 0;
		switch(pFightingRecord.iScene_Wave)
		{
		case 1:
			iDialog = 10001;
			break;
		case 2:
			iDialog = 10002;
			m_PC.AddSkillGauge(m_PC.SkillGaugeMax);
			break;
		case 3:
			iDialog = 10003;
			m_PC.AddChangeGauge(m_PC.ChangeGaugeMax);
			break;
		case 4:
			iDialog = 10006;
			break;
		case 5:
			iDialog = 10007;
			break;
		}
		
		if(iDialog == 0)
		{
			return;
		}

		if(CUIPrompt.Popup(iDialog, ClosedPormptPage))
		{
			if(controllerPause)
			{
				controllerPause.PauseGame(true);
			}

			if(MainHUD != null)
			{
				MainHUD.CanOpenShop(false);
				MainHUD.SetPromptMode(iDialog);
			}
		}
	}
	
	/// <summary>
	/// Shared close callback for the prompts: it re-enables the shop and resumes the game.
	/// </summary>
	private void ClosedPormptPage()
	{
		if(MainHUD != null)
		{
			MainHUD.CanOpenShop(true);
		}

		if(controllerPause)
		{
			controllerPause.PauseGame(false);
		}
	}

	/// <summary>
	/// Shows the hidden door, opens prompt 10011 and points the camera at the door.
	/// </summary>
	private void _VisibleTeleportDoor()
	{
		if(teleportDoorObj)
		{
			teleportDoorObj.SetActiveRecursively(true);
			if(CUIPrompt.Popup(10011, ClosedPormptPage))
			{
				if(MainHUD != null)
				{
					MainHUD.CanOpenShop(false);
				}
				controllerPause.PauseGame(true);
			}

			// 前往攝影鏡頭傳送門
			if(_GetCameraController() != null)
			{
				_GetCameraController().FocusOn(teleportDoorObj.transform);
			}
		}
	}

	public void ExitGame()
	{
		// 計算Chip
		if(pFightingRecord.iType == 1)
		{
			// Arena friend points = ceil((score × 0.01)² × Arena_Bonus × 0.01). A score of 1234
			// with the default bonus of 100 gives 12.34² = 152.2756, so 153.
			float tempFriendPoint = Mathf.Pow(pFightingRecord.iScore * 0.01f, 2.0f) * MPlayerPrefab.GetFloat("Arena_Bonus", 100.0f) * 0.01f;
			int iFriendPoint = Mathf.CeilToInt(tempFriendPoint);
			m_PC.AddFriendPoint(iFriendPoint);
			pFightingRecord.iFriendPoint += iFriendPoint;
		}

		// 取得過幾關資訊
		string sTitle = CUIPrompt.GetHTML(pFightingRecord.iType == 1 ? 2002 : 2001);			//對話框：討伐報告單&智囊通知
		// Fills the report placeholders for level, difficulty, cleared wave count and sub-wave.
		// The list below supplies the report's numbers in order.
		int iClearWave = pFightingRecord.GetContinueClearWave();
		sTitle = sTitle.Replace("%LEVEL", pFightingRecord.iScene_Onslaught.ToString());
		sTitle = sTitle.Replace("%DIFFICULTY", GetDifficultString(pFightingRecord.iScene_Onslaught));
		sTitle = sTitle.Replace("%WAVE_COUNT", "" + iClearWave);
		sTitle = sTitle.Replace("%WAVE", pFightingRecord.GetSubWave().ToString());
		ArrayList vTextReplace = new ArrayList();
		vTextReplace.Add(pFightingRecord.iSilver);		//距離上次討伐幣
		vTextReplace.Add(pFightingRecord.iFriendPoint);	//旅人交誼度
		vTextReplace.Add(pFightingRecord.iExp);			//討伐經驗值
		vTextReplace.Add(pFightingRecord.iPerfect);		//熱賣技術點
		vTextReplace.Add(pFightingRecord.iKillMonsterCount);//總討伐數
		vTextReplace.Add(pFightingRecord.iMaxComboValue);//最高combo數

		// A cleared game with a hire shows the hire reward before leaving; otherwise closing the
		// report goes straight to _ExitGame.
		if(m_bClear && m_sHireID != string.Empty)
		{
			CUIPrompt.Popup(sTitle, _HireReward, vTextReplace);
		}
		else
		{
			CUIPrompt.Popup(sTitle, _ExitGame, vTextReplace);
		}

		if(controllerPause)
		{
			controllerPause.PauseGame(true);
		}
		
		// 回存進度
		m_PC.SaveData();
		m_PC.m_AchievementCheck.SaveAchievementPercent();

		// score to game center
		int lv = Mathf.Clamp(m_PC.LV, 1, CommonData.m_pPlayerLevelTable.m_mapEntry.Count);
		// The level reported to the leaderboard is clamped between 1 and the size of the level
		// table.
		ServerInterface.ReportLeaderboardScore(CommonData.GameCenterTitle + "101", lv);
		ServerInterface.ReportLeaderboardScore(CommonData.GameCenterTitle + "102", MPlayerPrefab.GetInt("Record_Total_Kill", 0));
		
		MPlayerPrefab.Save();
		m_PC.m_AchievementCheck.UpdateAllUnfinishedAchievementToGameCenter();

    }


        
	/// <summary>
	/// Difficulties 1 to 5 map to UI text IDs 4021 to 4025; any other value, or a missing text,
	/// gives an empty string.
	/// </summary>
	private string GetDifficultString(int iDifficulty)
	{
		if(iDifficulty >= 1 && iDifficulty <= 5)
		{
			if(CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(4020 + iDifficulty))
			{
				return CommonData.m_pUIContentTable.m_mapEntry[4020 + iDifficulty].m_Text;
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Resumes, plays the title music, drops the persistent record and loads LoadingPage with
	/// ShopPage as the page after it.
	/// </summary>
	private void _ExitGame()
	{
		if(controllerPause)
		{
			controllerPause.PauseGame(false);
		}

		PlaySound.PlayTitleMusic();

		// Destroying the record means the next fight scene builds a fresh one.
		if(FightingObject)
			Destroy(FightingObject);
		
		MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
		CommonData.LoadScene("LoadingPage");
	}

	/// <summary>
	/// Debug input: P1 in mode 1 switches form, P2 in mode 2 starts a change, P4 exits and P5 kills
	/// all enemies. Four touches flip the mode directly, and five touches kill all.
	/// </summary>
	private void CheckCheapInput()
	{
		if(Input.GetButton("P1"))
		{
			if(pFightingRecord.iPC_Mode == 1)
			{
				pFightingRecord.iPC_Mode = 1;
				DoSwitch();
			}
		}
		if(Input.GetButton("P2"))
		{
			if(pFightingRecord.iPC_Mode == 2)
			{
				pFightingRecord.iPC_Mode = 2;
				DoChange();
			}
		}
		if(Input.GetButton("P4"))
		{
			ExitGame();
		}
		if(Input.GetButton("P5"))
		{
			HitAll();
		}
		if(Input.touchCount == 4)
		{
			if(pFightingRecord.iPC_Mode == 2)
			{
				pFightingRecord.iPC_Mode = 1;
			}
			else
			{
				pFightingRecord.iPC_Mode = 2;
			}
			
			SwitchMainPC();
		}
		if(Input.touchCount == 5)
		{
			HitAll();
		}
	}

	/// <summary>
	/// Reports the pause controller's input-pause state, or false when no pause controller exists.
	/// </summary>
	public bool IsPauseInput
	{
		get
		{
			if(controllerPause)
			{
				return controllerPause.IsPauseInput;
			}

			return false;
		}
	}

	void Update ()
	{
		if(!bInit)
		{
			return;
		}

		// While paused, combo time, gauges and spawning all stop.
		if(controllerPause && controllerPause.IsPauseGame)
		{
			return;
		}

		// A pending change completes only after the change animation has finished.
		if(bChange)
		{
			if(!m_PC.CharAnimation.lastChange)
			{
				bChange = false;
				DoSwitch();
			}
		}

		if(bRevert)
		{
			bRevert = false;
			DoSwitch();
		}

		// Death is handled once per animation. The frame where lastDead is set raises the wait
		// flag; the first frame after it clears shows the death HUD and the revive offer, then
		// drops the flag.
		if(m_PC.HP == 0)
		{
			if(!m_PC.CharAnimation.lastDead)
			{
				if(m_bWaitDeadAnimation)
				{
					MainHUD.PlayerDead();
					OnPlayerDeadEnd();
				}
				m_bWaitDeadAnimation = false;
			}
			else
			{
				m_bWaitDeadAnimation = true;
			}
		}

		// charge gauge
		if(m_PC.IsHumanMode)
		{
			// Gauges charge at a rate per second, scaled by frame time.
			m_PC.AddSkillGauge(m_PC.SkillGaugeChargeSpeed * Time.deltaTime);
		}
		else if(m_PC.IsRobotMode)
		{
			m_PC.AddRobotSkillGauge(m_PC.RobotSkillGaugeChargeSpeed * Time.deltaTime);
		}

		// auto revert
		if(m_PC.IsRevert() && CanPlayRevert())
		{
			// Auto revert empties the robot skill gauge, and DoSwitch runs on the next frame.
			bRevert = true;
			m_PC.SetRobotSkillGauge(0.0f);
		}

		comboTimePass += Time.deltaTime;
		if(comboTimePass > comboLimitTime)
		{
			comboValue = 0;
		}
		// Prompt 10001 is requested every frame; whenever the call reports a shown prompt, the
		// shop is blocked and the game paused.
		if(CUIPrompt.Popup(10001, ClosedPormptPage))
		{
			if(MainHUD != null)
			{
				MainHUD.CanOpenShop(false);
			}
			if(controllerPause != null)
			{
				controllerPause.PauseGame(true);
			}
		}

		// bNPC is false between EndTheWave and StartTheWave, so no batch is released in that time.
		if(bNPC)
		{
			updateMainLoop();
		}

		// 主角移動中不送出查詢，以免無限輪迴
		if(charContorller && charContorller.joystickLeft && charContorller.joystickLeft.tapCount > 0)
		{
			return;
		}

		// Both early returns also hold back queued spawns until the player stops tapping the
		// joystick or lineMove is set again.
		if(!lineMove)
		{
			return;
		}

		// Update Prefabs Queue
		_UpdatePrefabQueue();
	}

	/// <summary>
	/// Adds hits to the combo. In robot mode it grants the reward time of each listed combo count
	/// it passes. A new fight maximum also updates the daily records, overall and per weapon and
	/// scene level. Non-skill hits charge the change gauge.
	/// </summary>
	public void UpdateComboCount(int hit_count, bool is_skill)
	{
		// Zero or negative hit counts change nothing.
		if(hit_count <= 0) return;

		// Super Combo Bonus
		if(m_PC.IsRobotMode)
		{
			// Checks each combo count from the current value to the new value, both ends included:
			// comboValue 8 with 3 hits checks 8 to 11.
			for(int i = comboValue; i <= comboValue + hit_count; ++i)
			{
				if(CommonData.m_mapComboRewardTime.ContainsKey(i))
				{
					m_PC.AddRobotTime(CommonData.m_mapComboRewardTime[i]);
					m_PC.Model.SendMessage("OnSFXRobot", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		int iSceneLevel	= pFightingRecord.iScene_Level;

		comboValue += hit_count;
		// The daily combo records are updated only when the fight maximum rises.
		if(comboValue > pFightingRecord.iMaxComboValue)
		{
			pFightingRecord.iMaxComboValue = comboValue;
			_UpdateComboCount("Daily_Combo", comboValue);
			_UpdateComboCount("Daily_Combo_" + iSceneLevel, comboValue);

			switch(m_PC.GetCurrentWeaponType())
			{
			case 1:
				_UpdateComboCount("Daily_SwordCombo", comboValue);
				_UpdateComboCount("Daily_SwordCombo_" + iSceneLevel, comboValue);
				break;
			case 2:
				_UpdateComboCount("Daily_SpearCombo", comboValue);
				_UpdateComboCount("Daily_SpearCombo_" + iSceneLevel, comboValue);
				break;
			case 3:
				_UpdateComboCount("Daily_LanceCombo", comboValue);
				_UpdateComboCount("Daily_LanceCombo_" + iSceneLevel, comboValue);
				break;
			}
		}

		m_PC.m_AchievementCheck.UpdateQuestCombo(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		_ProcessQuestReward();
		
		m_PC.m_AchievementCheck.CheckPlayerComboAmount(comboValue);

		// Any counted hit restarts the combo timeout.
		comboTimePass = 0.0f;

		// SkillGauge
		if(!is_skill)
		{
			// For example, 4 hits at a charge speed of 2.5 add 10 to the change gauge.
			m_PC.AddChangeGauge(hit_count * m_PC.ChangeGaugeChargeSpeed);
		}
	}
	
	/// <summary>
	/// Adds to a persistent counter, starting from 0 when the key is new.
	/// </summary>
	private void _AddDailyCount(string sKey, int iValue)
	{
		MPlayerPrefab.SetInt(sKey, MPlayerPrefab.GetInt(sKey, 0) + iValue);
	}

	// Each daily kill counter is kept for any level and for the fight's scene level.
	private void _AddDailyKill(string sKey)
	{
		// Writes both the all-levels counter and the one for this scene level.
		_AddDailyCount(sKey, 1);
		_AddDailyCount(sKey + "_" + pFightingRecord.iScene_Level, 1);
	}

	// Silver earned in the fight counts for the daily "earn silver" quests.
	private void _AddQuestGold(int iSilver)
	{
		_AddDailyCount("Daily_Gold_0", iSilver);
		_AddDailyCount("Daily_Gold_" + pFightingRecord.iScene_Level, iSilver);
		m_PC.m_AchievementCheck.UpdateQuestGold(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		_ProcessQuestReward();
	}

	/// <summary>
	/// Keeps the highest value seen under the key.
	/// </summary>
	private void _UpdateComboCount(string sKey, int iCombos)
	{
		if(iCombos > MPlayerPrefab.GetInt(sKey, 0))
		{
			MPlayerPrefab.SetInt(sKey, iCombos);
		}
    }

	/// <summary>
	/// Advances the wave and, in the main line, records unlock progress and continue points, then
	/// checks for a level-clear achievement and saves the prefs.
	/// </summary>
	private void SetNextWave()
	{
		pFightingRecord.iScene_Wave ++;
		pFightingRecord.SavePlayerPrefab();
		
		// Onslaught 开启
		int iSceneOnslaught	= pFightingRecord.iScene_Onslaught;

		if(pFightingRecord.iType == 0)
		{
			int iSceneLevel	= pFightingRecord.iScene_Level;

			string strTempOnslaught	= "Level_" + iSceneLevel + "_Onslaught";
			string strTempWave		= "Level_" + iSceneLevel + "_Wave";
			int iTempOnslaught		= MPlayerPrefab.GetInt(strTempOnslaught);
			int iTempWave			= MPlayerPrefab.GetInt(strTempWave);

			// Unlock progress only moves forward: it changes only when this onslaught is at or
			// past the stored one and the new wave is beyond the stored wave.
			if(iSceneOnslaught >= iTempOnslaught)
			{
				if(pFightingRecord.iScene_Wave > iTempWave)
				{
					// Finishing the last wave unlocks the next onslaught at wave 1, up to
					// onslaught 10.
					if(pFightingRecord.iScene_Wave > pFightingRecord.iEndWave)
					{
						if(iSceneOnslaught < 10)
						{
							MPlayerPrefab.SetInt(strTempOnslaught, iSceneOnslaught + 1);
							MPlayerPrefab.SetInt(strTempWave, 1);
						}
					}
					else
					{
						MPlayerPrefab.SetInt(strTempOnslaught, iSceneOnslaught);
						MPlayerPrefab.SetInt(strTempWave, pFightingRecord.iScene_Wave);
					}
				}
			}

			// The continue point goes to the next onslaught's first wave, or to wave 21 at
			// onslaught 10.
			if(pFightingRecord.iScene_Wave > pFightingRecord.iEndWave)	// next powerup
			{
				if(pFightingRecord.iScene_Onslaught < 10)
				{
					MPlayerPrefab.SetInt("Continue_Onslaught", pFightingRecord.iScene_Onslaught + 1);
					MPlayerPrefab.SetInt("Continue_Wave", 1);
				}
				else
				{
					MPlayerPrefab.SetInt("Continue_Wave", 21);
				}
			}
			else	// next wave or next level
			{
				// When the wave's last digit equals iStageWave + 1, the continue point skips ahead
				// by iStageWave: iStageWave 5 and wave 16 give 16 % 10 = 6, so 21 is saved.
				if(pFightingRecord.iScene_Wave % 10 == (pFightingRecord.iStageWave + 1))
				{
					MPlayerPrefab.SetInt("Continue_Wave", pFightingRecord.iScene_Wave + pFightingRecord.iStageWave);
				}
				else
				{
					MPlayerPrefab.SetInt("Continue_Wave", pFightingRecord.iScene_Wave);
				}
			}
		}

		if(pFightingRecord.iScene_Wave > pFightingRecord.iEndWave)
		{
			m_PC.m_AchievementCheck.CheckPlayerLevelClear(iSceneOnslaught);
		}
		
		MPlayerPrefab.Save();
	}

	/// <summary>
	/// Clear-text callback: releases caches here only for a non-perfect wave; the perfect path
	/// releases them in WavePerfectTextWating.
	/// </summary>
	public void WaveClearTextWaiting()
	{
		if(!bPerfect)
		{
			ReleaseData();
		}
	}

	public void WavePerfectTextWating()
	{
		ReleaseData();
	}
	
	public void WaveClearTextMoveStop()
	{
		// Each cleared wave adds 0.01 to the reward rate, capped at 1.3: 1.295 becomes 1.305,
		// which is cut back to 1.3.
		pFightingRecord.fRewardRate += 0.01f;
		if(pFightingRecord.fRewardRate > 1.3f)
		{
			pFightingRecord.fRewardRate = 1.3f;
		}
		MainHUD.SetRewardRate(pFightingRecord.fRewardRate);
		

		if(bPerfect)
		{
			pWaveClear.FadeInWavePerfect();
		}
		else
		{
			pWaveClear.FadeOutWaveClear();
		}
	}

	/// <summary>
	/// Records the perfect clear per level, onslaught and wave, raises the perfect counters and
	/// pays a 10% bonus on this wave's silver.
	/// </summary>
	public void WavePerfectTextMoveStop()
	{
		int iSceneLevel		= pFightingRecord.iScene_Level;
		int iSceneOnslaught = pFightingRecord.iScene_Onslaught;
		string sScenePerfect = "Perfect_" + iSceneLevel + "_" + iSceneOnslaught + "_" + pFightingRecord.iScene_Wave;
		MPlayerPrefab.SetInt(sScenePerfect, 1);
		MPlayerPrefab.SetInt("Perfect_Count", MPlayerPrefab.GetInt("Perfect_Count", 0) + 1);

		MPlayerPrefab.SetInt("Daily_Perfect_Count", MPlayerPrefab.GetInt("Daily_Perfect_Count", 0) + 1);
		

		// 347 silver gives round(34.7) = 35 bonus.
		int iReceiveSilver = Mathf.RoundToInt(iSilver * 0.1f);
		m_PC.AddGameMoney(iReceiveSilver);
		pFightingRecord.iSilver += iReceiveSilver;
		pFightingRecord.iPerfect ++;
		MainHUD.AddSilver(iReceiveSilver);
		_AddQuestGold(iReceiveSilver);

		pWaveClear.FadeOutWaveClear();

		MPlayerPrefab.SetInt("Daily_Perfect_Count_"+iSceneLevel, MPlayerPrefab.GetInt("Daily_Perfect_Count_"+iSceneLevel, 0)+1);
		
		m_PC.m_AchievementCheck.UpdateQuestPerfectClear(MPlayerPrefab.GetInt("Quest_PlayerLV", 1));
		
		_ProcessQuestReward();

		m_PC.m_AchievementCheck.CheckPlayerPerfectClearLevelAmount(MPlayerPrefab.GetInt("Perfect_Count", 0));
	}

	/// <summary>
	/// After the clear animation: places a new destructible near the player except on waves that
	/// are multiples of 10. It updates the HUD wave number, then ends the game, shows the stage
	/// door or starts the next wave.
	/// </summary>
	public void WaveClearTextHide()
	{
		if(controllerDestroy && pFightingRecord.iScene_Wave % 10 != 0)
		{
			controllerDestroy.CreateDestroyObject(m_PC.Position);
		}

		m_PC.m_AchievementCheck.CheckPlayerClearWaveAmountOnecePlay(pFightingRecord.GetContinueClearWave());
		
		iSilver = 0;
		// After the last wave the HUD shows sub-wave 10 of the previous scene index.
		if(pFightingRecord.iScene_Wave > pFightingRecord.iEndWave)
		{
			MainHUD.SetWaveNumber(
				pFightingRecord.iScene_Onslaught,
				pFightingRecord.GetSceneIndex(pFightingRecord.iScene_Wave - 1),
				10,
				pFightingRecord.iType);
		}
		else
		{
			MainHUD.SetWaveNumber(
				pFightingRecord.iScene_Onslaught,
				pFightingRecord.GetSceneIndex(pFightingRecord.iScene_Wave - 1),
				pFightingRecord.GetSubWave(),
				pFightingRecord.iType);
		}

		// 整體場景結束  or the game is over.
		if(pFightingRecord.iScene_Onslaught == 10 && pFightingRecord.iScene_Wave > pFightingRecord.iEndWave)
		{
			m_bClear = true;
			ExitGame();
		}
		else
		{
			pWaveClear.WaveAnimeCompleted();

			// bStartDoor ends up meaning the next wave starts here without a door.
			bool bStartDoor = false;
			if(IsTutorial())
			{
				if(pFightingRecord.iScene_Wave % 5 == 1)	// the first wave in Tutorial
				{
					MainHUD.SetWaveNumber(
						pFightingRecord.iScene_Onslaught,
						pFightingRecord.GetSceneIndex(pFightingRecord.iScene_Wave - 1),
						pFightingRecord.GetSubWave(pFightingRecord.iScene_Wave - 1),
						pFightingRecord.iType);

					_VisibleTeleportDoor();
				}
				else
				{
					bStartDoor = true;
				}
			}
			else if(pFightingRecord.iScene_Wave % pFightingRecord.iStageWave == 1)	// the first wave in same stage
			{
				// At a stage boundary, arena fights and scenes with no StartSceneName end the
				// game; others show the door. With iStageWave 10, wave 11 is the first wave after
				// a boundary.
				if(pFightingRecord.iType == 1 || StartSceneName == string.Empty)
				{
					ExitGame();
				}
				else
				{
					MainHUD.SetWaveNumber(
						pFightingRecord.iScene_Onslaught,
						pFightingRecord.GetSceneIndex(pFightingRecord.iScene_Wave - 1),
						pFightingRecord.GetSubWave(pFightingRecord.iScene_Wave - 1),
						pFightingRecord.iType);

					_VisibleTeleportDoor();

					m_PC.m_AchievementCheck.CheckPlayerSceneClear(pFightingRecord.GetSceneIndex(pFightingRecord.iScene_Wave - 1));
				}
			}
			else
			{
				bStartDoor = true;
			}

			if(bStartDoor)
			{
				StartTheWave();
			}
		}
	}

	/// <summary>
	/// Level-up fade finished: starts the wave that LoadScene deferred after a teleport.
	/// </summary>
	public void WaveDemonsLvUpHide()
	{
		pWaveClear.WaveAnimeCompleted();
		StartTheWave();
	}

	/// <summary>
	/// A full change gauge in human mode starts the change to robot; in robot mode it fires the
	/// super. Returns whether either action was requested.
	/// </summary>
	public bool PressRobotButton()
	{
		if(m_PC.IsHumanMode && m_PC.IsHumanMode && m_PC.ChangeGauge == m_PC.ChangeGaugeMax)
		{
			DoChange();
			return true;
		}
		else if(m_PC.IsRobotMode && m_PC.ChangeGauge == m_PC.ChangeGaugeMax)
		{
			DoSuper();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Debug player setup; the camera follows the player model.
	/// </summary>
	private void InitDPC()
	{
		m_PC.InitDPC();

		_GetCameraController().target = m_PC.Model.transform;
	}

	/// <summary>
	/// Applies iPC_Mode to the player. Mode 1 makes the player a robot, with the friend changing
	/// after m_fFriendChangeTime. Any other mode makes the player human, with the friend changing
	/// at once. It then re-targets the camera and the enemies. Always returns 1.
	/// </summary>
	private int SwitchMainPC()
	{
		if(pFightingRecord.iPC_Mode == 1)
		{
			// 機械人登場
			m_PC.SwitchRobotMode();
			m_PC.Model.SendMessage("PlayAfterChange", SendMessageOptions.DontRequireReceiver);

			if(m_FriendPC)
			{
				m_FriendPC.DelayChange(2, m_fFriendChangeTime);
			}
		}
		else
		{
			// 角色登場
			m_PC.SwitchHumanMode();

			if(m_FriendPC)
			{
				m_FriendPC.DelayChange(1, 0.0f);
			}
		}

		// The movement controller is reset after each mode switch, before the camera target is
		// read from the model.
		m_PC.CharController.resetInit();
		if(_GetCameraController() != null)
		{
			_GetCameraController().target = m_PC.Model.transform;
		}

		ChangeAll();

		// 增加ＨＵＤ通知
		if(MainHUD != null)
		{
			MainHUD.PlayerSwitchMode();
		}

		return 1;
	}

	public CMainPlayer GetPlayer()
	{
		return m_PC;
	}

	public CNPCPlayer GetFriend()
	{
		return m_FriendPC;
	}

	/// <summary>
	/// The player's model object, which the HUD and spawn code position.
	/// </summary>
	public GameObject GetMainPC()
	{
		return m_PC.Model;
	}

	public GameObject GetFriendGameObject()
	{
		if(m_FriendPC == null)
		{
			return null;
		}
		return m_FriendPC.Model;
	}

	private SuperCharController GetMainPCController()
	{
		return m_PC.CharController;
	}

	private Joystick GetMainPCJoystick()
	{
		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			return pController.joystickLeft;
		}
		return null;
	}

	/// <summary>
	/// True only while a finger is down on the left joystick.
	/// </summary>
	private bool IsMoving()
	{
		SuperCharController pController = GetMainPCController();
		if(pController && pController.joystickLeft && pController.joystickLeft.IsFingerDown())
		{
			return true;
		}
		return false;
	}

	// 角色狀態
	private bool IsPlayAttack()
	{
		// The Is* checks below treat a non-empty animation reference or a set flag as that action
		// playing.
		if(m_PC.CharAnimation && m_PC.CharAnimation.lastAtk)
		{
			return true;
		}
		return false;
	}

	private bool IsPlaySkill()
	{
		if(m_PC.CharAnimation && m_PC.CharAnimation.bAtkSkill)
		{
			return true;
		}
		return false;
	}

	private bool IsPlayHit()
	{
		if(m_PC.CharAnimation && m_PC.CharAnimation.lastHit)
		{
			return true;
		}
		return false;
	}

	private bool IsPlayChange()
	{
		if(m_PC.CharAnimation && (m_PC.CharAnimation.lastChange || m_PC.CharAnimation.lastAfterChange))
		{
			return true;
		}
		return false;
	}

	private bool IsPlayDodge()
	{
		if(m_PC.CharAnimation && m_PC.CharAnimation.lastDodge)
		{
			return true;
		}
		return false;
	}

	private bool IsPlayFly()
	{
		if(m_PC.CharAnimation && m_PC.CharAnimation.bFly)
		{
			return true;
		}
		return false;
	}

	// 是否可播放動作
	private bool CanPlayAttack()
	{
		// Attacks are blocked by skill, hit, change, dodge and fly, but not by another attack.
		if(IsPlaySkill())
		{
			return false;
		}
		if(IsPlayHit())
		{
			return false;
		}
		if(IsPlayChange())
		{
			return false;
		}
		if(IsPlayDodge())
		{
			return false;
		}
		if(IsPlayFly())
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Skills are blocked by skill, change, dodge and fly; unlike attacks, a hit does not block
	/// them.
	/// </summary>
	private bool CanPlaySkill()
	{
		if(IsPlaySkill())
		{
			return false;
		}
		if(IsPlayChange())
		{
			return false;
		}
		if(IsPlayDodge())
		{
			return false;
		}
		if(IsPlayFly())
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Change and revert share the same rules: an attack, skill, dodge or fly blocks them, but a
	/// hit does not.
	/// </summary>
	private bool CanPlayChange()
	{
		if(IsPlayAttack())
		{
			return false;
		}
		if(IsPlaySkill())
		{
			return false;
		}
		if(IsPlayDodge())
		{
			return false;
		}
		if(IsPlayFly())
		{
			return false;
		}
		return true;
	}
	private bool CanPlayRevert()
	{
		if(IsPlayAttack())
		{
			return false;
		}
		if(IsPlaySkill())
		{
			return false;
		}
		if(IsPlayDodge())
		{
			return false;
		}
		if(IsPlayFly())
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// A dodge is blocked by hit, skill, change and fly, so it can cut into an attack.
	/// </summary>
	private bool CanPlayDodge()
	{
		if(IsPlayHit())
		{
			return false;
		}
		if(IsPlaySkill())
		{
			return false;
		}
		if(IsPlayChange())
		{
			return false;
		}
		if(IsPlayFly())
		{
			return false;
		}
		return true;
	}

	// 間接呼叫
	private void DoChange()
	{
		if(!CanPlayChange())
		{
			return;
		}

		// Freezes movement and facing, then plays the change. The player is invincible for the
		// change clip's length, and Update finishes the switch once the clip ends.
		m_PC.Model.SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
		m_PC.Model.SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
		m_PC.Model.SendMessage("PlayChange", SendMessageOptions.DontRequireReceiver);

		m_PC.SetInvincible(m_PC.CharAnimation.lastChange.length);
		
		bChange = true;
	}

	private void DoRevert()
	{
		m_PC.Model.SendMessage("PlayRevert", SendMessageOptions.DontRequireReceiver);

		bRevert = true;
	}


	/// <summary>
	/// Flips iPC_Mode, sets the camera zoom for the new form and shows prompt 10004. SwitchMainPC
	/// then applies the new form; a dead player cannot switch.
	/// </summary>
	public void DoSwitch()
	{
		if(m_PC.HP <= 0)
		{
			return;
		}

		ReleaseSoul();

		SmoothFollow camera = _GetCameraController();
		if(pFightingRecord.iPC_Mode == 2)
		{
			pFightingRecord.iPC_Mode = 1;
			// An orthographic camera uses the size fields; a perspective one zooms to 7.5 for
			// robot or 6.0 for human.
			if(camera.camera.isOrthoGraphic)
			{
				RevertOrthoGraphicZoom(true);
			}
			else
			{
				camera.Zoom(7.5f);
			}
		}
		else
		{
			pFightingRecord.iPC_Mode = 2;
			if(camera.camera.isOrthoGraphic)
			{
				RevertOrthoGraphicZoom(false);
			}
			else
			{
				camera.Zoom(6.0f);
			}
			// Going back to human plays the revert animation, which raises bRevert.
			DoRevert();
		}

		if(CUIPrompt.Popup(10004, ClosedPormptPage))
		{
			if(MainHUD != null)
			{
				MainHUD.CanOpenShop(false);
			}
			controllerPause.PauseGame(true);
		}
		
		// Clearing bRevert here keeps this switch from triggering another one on the next frame.
		bRevert = false;

		SwitchMainPC();
	}

	/// <summary>
	/// Fires only when the animation rules allow an attack and the player is alive.
	/// </summary>
	public void DoAttack()
	{
		if(!CanPlayAttack())
		{
			return;
		}

		// 浮游動作判斷	

		// 判斷player動作，若能移動則進行動作
		if(m_PC.HP <= 0)
		{
			return;
		}

		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			pController.DoFire();
		}
	}

	/// <summary>
	/// The gauge for the current form must cover the skill cost, and it is only charged when the
	/// controller reports that the skill started.
	/// </summary>
	public void DoSkill()
	{
		if(!CanPlaySkill())
		{
			return;
		}

		if(m_PC.HP <= 0)
		{
			return;
		}

		if(m_PC.IsRobotMode)
		{
			if(m_PC.RobotSkillGauge < m_PC.RobotSkillCost)
			{
				return;
			}
		}
		else if(m_PC.IsHumanMode)
		{
			if(m_PC.SkillGauge < m_PC.SkillCost)
			{
				return;
			}
		}

		// 浮游動作判斷	

		// 判斷player動作，若能移動則進行動作
		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			if(pController.DoSkill())		// 要求消耗
			{
				// 是否需加入扣抵表
				if(m_PC.IsRobotMode)
				{
					m_PC.AddRobotSkillGauge(-m_PC.RobotSkillCost);
				}
				else if(m_PC.IsHumanMode)
				{
					m_PC.AddSkillGauge(-m_PC.SkillCost);
				}
			}
		}
	}

	/// <summary>
	/// Needs a full change gauge, and the whole gauge is spent only when the controller accepts the
	/// super.
	/// </summary>
	public void DoSuper()
	{
		if(!CanPlaySkill())
		{
			return;
		}

		// 角色死亡不動作
		if(m_PC.HP <= 0)
		{
			return;
		}

		if(m_PC.ChangeGauge < m_PC.ChangeGaugeMax)
		{
			return;
		}

		// 判斷player動作，若能移動則進行動作
		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			if(pController.DoSuper())		// 要求消耗
			{
				// 是否需加入扣抵表
				m_PC.AddChangeGauge(-m_PC.ChangeGaugeMax);
			}
		}
	}

	/// <summary>
	/// Each form has its own cooldown. A dodge that the controller accepts resets the cooldown and
	/// grants invincibility for the dodge clip's length.
	/// </summary>
	public void DoDodge()
	{
		if(!CanPlayDodge())
		{
			return;
		}

		// 角色死亡不動作
		if(m_PC.HP <= 0)
		{
			return;
		}

		// 浮游動作判斷	?

		// 判斷player動作，若能移動則進行動作
		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			if(m_PC.IsHumanMode)
			{
				if(m_PC.DodgeCD <= 0 && pController.DoDodge())	// 要求消耗
				{
					m_PC.RevertDodge();
					if(m_PC.CharAnimation && m_PC.CharAnimation.lastDodge)
					{
						m_PC.SetInvincible(m_PC.CharAnimation.lastDodge.length);
					}
				}
			}
			else if(m_PC.IsRobotMode && m_PC.RobotDodgeCD <= 0 && pController.DoDodge())	// 要求消耗
			{
				m_PC.RevertDodge();
				if(m_PC.CharAnimation && m_PC.CharAnimation.lastDodge)
				{
					m_PC.SetInvincible(m_PC.CharAnimation.lastDodge.length);
				}
			}
		}
	}

	public void DoUseHealthItem()
	{
		if(m_PC.HP <= 0)
		{
			return;
		}

		// A full-health player does not use the equipped health item.
		if(m_PC.HP == m_PC.MaxHP)
		{
			return;
		}

		if(m_PC != null)
		{
			m_PC.UseItem(m_PC.GetEquipHealthItem());
		}

		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			pController.SendMessage("OnSFXHealth", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void DoUseSkillItem()
	{
		if(m_PC.HP <= 0)
		{
			return;
		}

		// Skips the item when the gauge of the current form is already full.
		if(m_PC.IsHumanMode && m_PC.SkillGauge == m_PC.SkillGaugeMax)
		{
			return;
		}
		if(m_PC.IsRobotMode && m_PC.RobotSkillGauge == m_PC.RobotSkillGaugeMax)
		{
			return;
		}

		if(m_PC != null)
		{
			m_PC.UseItem(m_PC.GetEquipSkillGaugeItem());
		}
		
		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			pController.SendMessage("OnSFXSkill", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void DoUseRobotItem()
	{
		if(m_PC.HP <= 0)
		{
			return;
		}

		// Skips the item when the change gauge is already full.
		if(m_PC.ChangeGauge == m_PC.ChangeGaugeMax)
		{
			return;
		}

		if(m_PC != null)
		{
			m_PC.UseItem(m_PC.GetEquipChangeGaugeItem());
		}

		SuperCharController pController = GetMainPCController();
		if(pController)
		{
			pController.SendMessage("OnSFXRobot", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void DoChangeWeapon()
	{
		if(m_PC.HP <= 0)
		{
			return;
		}

		if(m_PC != null)
		{
			// The weapon cannot change while any player animation is playing.
			if(m_PC.CharAnimation.IsAnimationPlaying())
			{
				return;
			}

			m_PC.ChangeWeapon();
		}
	}

	/// <summary>
	/// Marks player data for upload, plays the level-up effect, opens the shop prompt on reaching
	/// level 9, and refreshes the attack sequence length.
	/// </summary>
	private void DoLvUp()
	{
		// 上傳資訊
		CWebAPI.IsPlayerDataDirty = true;

		if(m_PC.Model)
		{
			m_PC.Model.SendMessage("OnSFXLevelUp", SendMessageOptions.DontRequireReceiver);
		}

		// 開go shop
		if(m_PC.LV == 9)
		{
			if(CUIPrompt.Popup(10010, ClosedPormptPage))
			{
				if(MainHUD != null)
				{
					MainHUD.CanOpenShop(false);
				}
				controllerPause.PauseGame(true);
			}
		}

		GetPlayer().UpdateAtkSeqMax();
	}

	/// <summary>
	/// One-finger stroke input. A touch on a HUD button ends any stroke in progress and skips the
	/// stroke checks; otherwise it runs start, move and end in that order.
	/// </summary>
	private void CheckLineDrawing()
	{
		float x = 0.0f;
		float y = 0.0f;
		if(Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			x = touch.position.x;
			// GUI coordinates count y from the top, so the touch y is flipped.
			y = Screen.height - touch.position.y;
		}

		if(MainHUD != null)
		{
			if(MainHUD.CheckButton(x, y) > 0)
			{
				if(linePoints.Count > 0)
				{
					CheckLineDrawingEnd();
				}
				return;
			}
		}

		CheckLineDrawingStart();
		CheckLineDrawingMoving();
		CheckLineDrawingEnd();
	}

	private void CheckLineDrawingStart()
	{
		bool bStart = false;

		if(Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began)
			{
				bStart = true;
			}
		}

		// 是否啟動
		if(bStart)
		{
			lineDrawing = true;
			linePoints.Clear();
		}
	}

	private void CheckLineDrawingMoving()
	{
		if(!lineDrawing)
		{
			return;
		}

		if(Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Moved)
			{
				// 筆劃開啟，加入筆劃的點
				linePoints.Add(new Vector2(touch.position.x, Screen.height - touch.position.y));
			}
		}
	}

	private void CheckLineDrawingEnd()
	{
		bool bEnd = false;

		if(Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Ended)
			{
				bEnd = true;
			}
		}

		// 筆劃結束，清除線段
		if(bEnd)
		{
			lineDrawing = false;
			if(linePoints.Count >= 2)
			{
				Vector2 start = (Vector2)linePoints[0];
				Vector2 end = (Vector2)linePoints[linePoints.Count - 1];
				// The stored points are flipped back to screen coordinates before casting rays.
				start.y = Screen.height - start.y;
				end.y = Screen.height - end.y;
				Vector2 swipe = end - start;
 
				// Swipes shorter than 1 pixel are ignored. Both ends must hit a collider within
				// 100 units before the ground direction is computed.
				if(swipe.magnitude >= 1.0f)
				{
					Ray startR = Camera.main.ScreenPointToRay(new Vector3(start.x, start.y, 0));
					RaycastHit startHitInfo;
					Ray endR = Camera.main.ScreenPointToRay(new Vector3(end.x, end.y, 0));
					RaycastHit endHitInfo;
					if(Physics.Raycast(startR, out startHitInfo, 100.0f) &&
					   Physics.Raycast(endR, out endHitInfo, 100.0f))
					    
					{
						Vector3 dir =
							new Vector3(endHitInfo.point.x, endHitInfo.point.y, endHitInfo.point.z) -
							new Vector3(startHitInfo.point.x, startHitInfo.point.y, startHitInfo.point.z);
						
						if(pFightingRecord.iPC_Mode == 1)
						{
							dir.Normalize();
						}
					}
				}
			}

			// 清除線段
			linePoints.Clear();
		}
	}

	void OnGUI()
	{
		GUI.matrix = CUICommon.GUIMatrix;

		// The stroke is drawn only in mode 1, and only while a stroke is active.
		if(pFightingRecord.iPC_Mode == 1)
		{
			if(lineDrawing)
			{
				DrawPointsCurve(linePoints, color, width);
			}
		}
	}

	// 顯示筆劃線
	private void DrawPoints(ArrayList points,Color color,float width)
	{
		// Both drawing helpers create a 1×1 white texture once and tint it through GUI.color. They
		// put back the caller's GUI matrix and colour afterwards.
		Matrix4x4 matrix	= GUI.matrix;

		if(!lineTex)
		{
			lineTex = new Texture2D(1, 1);
			lineTex.SetPixel(0, 0, Color.white);
			lineTex.Apply();
		}
		Color tempColor = GUI.color;
		GUI.color = color;
		Vector2 prePosition = new Vector2(0, 0);
		bool first = true;
		foreach(Vector2 tmp in points)
		{
			if(first)
			{
				prePosition = tmp;
				GUI.DrawTexture(new Rect(tmp.x, tmp.y, width, width), lineTex);
				first = false;
			}
			else
			{
				prePosition = tmp;
				GUI.DrawTexture(new Rect(tmp.x, tmp.y, width, width), lineTex);	// scale curve
			}
		}
		// 回復原來
		GUI.matrix = matrix;
		GUI.color = tempColor;
	}
	 
	private void DrawPointsCurve(ArrayList points,Color color,float width)
	{
		Matrix4x4 matrix	= GUI.matrix;
		
		if(!lineTex)
		{
			lineTex = new Texture2D(1, 1);
			lineTex.SetPixel(0, 0, Color.white);
			lineTex.Apply();
		}

		Color tempColor = GUI.color;
		GUI.color = color;
		Vector2 prePosition = new Vector2(0, 0);
		// Slides a window of four points over the stroke. The first point fills all four slots,
		// and the second point also fills the furthest slot so the first segment has neighbours.
		bool first = true;
		bool second = true;
		Vector2 pre = Vector2.zero;
		Vector2 cur = Vector2.zero;
		Vector2 next = Vector2.zero;
		Vector2 nnext = Vector2.zero;
		foreach(Vector2 tmp in points)
		{
			if(first)
			{
				pre = tmp;
				cur = tmp;
				next = tmp;
				nnext = tmp;
				GUI.DrawTexture(new Rect(tmp.x, tmp.y, width, width), lineTex);
				first = false;
			}
			else
			{
				if(second)
				{
					nnext = tmp;
					second = false;
				}
				pre = cur;
				cur = next;
				next = nnext;
				nnext = tmp;
				Vector2 subtemp = next - cur;
				// Samples every tenth of the brush width: width 10 and a 25-pixel segment give 25
				// squares at t = 0, 0.04, … 0.96.
				float len = width * 0.1f;
				int numpoint = (int)(subtemp.magnitude / len);
				
				for(int i = 0; i < numpoint; i ++)
				{
					float t = (float)i / numpoint;
					prePosition = (Vector2)Catmull_Rom(pre, cur, next, nnext, t);
					GUI.DrawTexture(new Rect(prePosition.x, prePosition.y, width, width), lineTex);
				}
			}
		}

		// 回復原來
		GUI.matrix = matrix;
		GUI.color = tempColor;
	}
	 
	/// <summary>
	/// Builds a LineRenderer curve with LineVertexCount samples per segment between neighbouring
	/// stroke points. The neighbour before the first point wraps to the last one. Each point is
	/// projected onto the scene by a ray cast, falling back to screen coordinates at LineDepth.
	/// </summary>
	private void DrawLineCurve(ArrayList points,Color color,float width)
	{
		if(pLineRenderer == null)
		{
			pLineRenderer = gameObject.AddComponent<LineRenderer>();
			if(LineMaterial != null)
			{
				pLineRenderer.material = LineMaterial;
			}
			pLineRenderer.SetWidth(LineStartWidth, LineEndWidth);
		}
		// For a stroke of 5 points and 8 samples per segment, 4 × 8 = 32 vertices are set.
		pLineRenderer.SetVertexCount((points.Count - 1) * LineVertexCount);
		LinePoints = new Vector3[(points.Count - 1) * LineVertexCount];
		float t2 = 1.0f / LineVertexCount;

		for(int i = 0; i != points.Count - 1; ++ i)
		{
			// Get World Pos
			Vector2 tempBack;
			if((i - 1) < 0)
			{
				tempBack = (Vector2) points[points.Count - 1];
			}
			else
			{
				tempBack = (Vector2) points[i - 1];
			}
			tempBack.y = Screen.height - tempBack.y;
			Vector2 temppos, tempnext, tempnext2;
			Vector3 pos = new Vector3(tempBack.x, tempBack.y, LineDepth);
			temppos = (Vector2) points[i];
			temppos.y = Screen.height - temppos.y;
			Vector3 next = new Vector3(temppos.x, temppos.y, LineDepth);
			Vector3 next2, next3;
			if((i + 1) >= points.Count)
			{
				int iNextTemp = i + 1 - points.Count;
				iNextTemp = iNextTemp >= (points.Count - 1) ? (points.Count - 1) : iNextTemp;
				tempnext = (Vector2) points[iNextTemp];
			}
			else
			{
				tempnext = (Vector2) points[i + 1];
			}
			tempnext.y = Screen.height - tempnext.y;
			next2 = new Vector3(tempnext.x, tempnext.y, LineDepth);
			if((i + 2) >= points.Count)
			{
				int iNextTemp2 = i + 2 - points.Count;
				iNextTemp2 = iNextTemp2 >= (points.Count - 1) ? (points.Count - 1) : iNextTemp2;
				tempnext2 = (Vector2) points[iNextTemp2];
			}
			else
			{
				tempnext2 = (Vector2) points[i + 2];
			}
			tempnext2.y = Screen.height - tempnext2.y;
			next3 = new Vector3(tempnext2.x, tempnext2.y, LineDepth);

			Ray rayBack = Camera.main.ScreenPointToRay(tempBack);
			RaycastHit hitInfoBack;
			if(Physics.Raycast(rayBack, out hitInfoBack, 100.0f))
			{
				pos = hitInfoBack.point;
			}
			Ray rayPos = Camera.main.ScreenPointToRay(temppos);
			RaycastHit hitInfoPos;
			if(Physics.Raycast(rayPos, out hitInfoPos, 100.0f))
			{
				next = hitInfoPos.point;
			}
			Ray rayNext = Camera.main.ScreenPointToRay(tempnext);
			RaycastHit hitInfoNext;
			if(Physics.Raycast(rayNext, out hitInfoNext, 100.0f))
			{
				next2 = hitInfoNext.point;
			}
			Ray rayNext2 = Camera.main.ScreenPointToRay(tempnext2);
			RaycastHit hitInfoNext2;
			if(Physics.Raycast(rayNext2, out hitInfoNext2, 100.0f))
			{
				next3 = hitInfoNext2.point;
			}

			// Draw Curve
			int index = 0;
			for(int j = 0; j != LineVertexCount; ++ j)
			{
				index = i * LineVertexCount + j;
				LinePoints[index] = Catmull_Rom(pos, next, next2, next3, j * t2);
				pLineRenderer.SetPosition(index, LinePoints[index]);
			}
		}
	}

	/// <summary>
	/// Uniform Catmull-Rom spline between p1 and p2. At t = 0 the weights are (0, 2, 0, 0) × 0.5,
	/// giving p1; at t = 1 they are (0, 0, 2, 0) × 0.5, giving p2.
	/// </summary>
	private Vector3 Catmull_Rom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
	    float t2 = t * t;
	    float t3 = t2 * t;
	    float a = -t3+2*t2-t;
	    float b = 3*t3-5*t2+2;
	    float c = -3*t3+4*t2+t;
	    float d = t3-t2;
	    return (a * p0 + b * p1 + c * p2 + d * p3) * 0.5f;
	}
	
	/// <summary>
	/// Processes the quest reward.
	/// </summary>
	private void _ProcessQuestReward()
	{
		// Pays out each newly earned quest reward in list order and removes it from the list. Gold
		// rewards are skipped here. A level-up from any exp reward triggers DoLvUp once, after the
		// loop.
		bool bLvUp = false;
		while(m_PC.m_AchievementCheck.m_NewQuestRewardList.Count != 0)
		{
			QuestRewardTableEntry item = m_PC.m_AchievementCheck.m_NewQuestRewardList [0];
			switch(item.m_RewardType)
			{
			case QuestRewardTableEntry.RewardType.Silver:
				m_PC.AddGameMoney(item.m_iRewardValue);
				break;
				
			case QuestRewardTableEntry.RewardType.Gold:
				break;
				
			case QuestRewardTableEntry.RewardType.Exp:
				if(m_PC.AddExp(item.m_iRewardValue))
				{
					bLvUp = true;
				}
				break;
				
			case QuestRewardTableEntry.RewardType.Item:
				if(m_PC.AddItemAndCheckAchievement(item.m_iItemID, item.m_iRewardValue))
				{
					MainHUD.ChangeItemCount(item.m_iItemID);
				}
				break;
			}
			
			// Works out which completed-quest count this reward corresponds to, from the total
			// minus the new ones plus one. Counts of 3, 4 and 5 add a tiered reward, 101 to 103,
			// for the player's quest level.
			int iCompletedQuestSize = m_PC.m_AchievementCheck.CompletedQuestSize - m_PC.NewCompletedQuestList.Count + 1;
			CMiscEntry pTable101 = CommonData.m_pMiscTable.m_mapEntry[10013];
			CMiscEntry pTable102 = CommonData.m_pMiscTable.m_mapEntry[10014];
			QuestRewardTableEntry lvReward = null;
			int iPlayerLv = MPlayerPrefab.GetInt("Quest_PlayerLV", 1);
			if(iCompletedQuestSize == 3) 	        //完成3個任務給一個小獎勵
			{
				lvReward = CommonData.m_pQuestRewardTable.FindEntryByLV(iPlayerLv, 101);
			}
			else if(iCompletedQuestSize == 4)       //完成4個任務給一個中獎勵
			{
				lvReward = CommonData.m_pQuestRewardTable.FindEntryByLV(iPlayerLv, 102);
			}
			else if(iCompletedQuestSize == 5)       //完成5個任務給一個大獎勵
			{
				lvReward = CommonData.m_pQuestRewardTable.FindEntryByLV(iPlayerLv, 103);
			}
			if (lvReward != null)
			{
				switch(lvReward.m_RewardType)
				{
				case QuestRewardTableEntry.RewardType.Silver:
					m_PC.AddGameMoney(lvReward.m_iRewardValue);
					break;
					
				case QuestRewardTableEntry.RewardType.Gold:
					break;
					
				case QuestRewardTableEntry.RewardType.Exp:
					if(m_PC.AddExp(lvReward.m_iRewardValue))
					{
						bLvUp = true;
					}
					break;
					
				case QuestRewardTableEntry.RewardType.Item:
					if(m_PC.AddItemAndCheckAchievement(lvReward.m_iItemID, lvReward.m_iRewardValue))
					{
						MainHUD.ChangeItemCount(lvReward.m_iItemID);
					}
					break;
				}
			}
			m_PC.m_AchievementCheck.m_NewQuestRewardList.RemoveAt(0);
		}
		if(bLvUp)
		{
			DoLvUp();
		}
	}

	/// <summary>
	/// Plays the scene music.
	/// </summary>
	private void _PlaySceneMusic()
	{
		// 決定場景音樂
		string sSceneMusic = "SceneMusic_01a";
		// Uses the first music entry for the loaded scene, or SceneMusic_01a when none matches.
		foreach(CSceneMusicEntry pMusicEntry in CommonData.m_pSceneMusicTable.m_mapEntry.Values)
		{
			if(pMusicEntry.m_sSceneName == Application.loadedLevelName)
			{
				sSceneMusic = pMusicEntry.m_sSceneMusic;
				break;
			}
		}

		PlaySound.PlayMusic(sSceneMusic);
	}

	private SmoothFollow _GetCameraController()
	{
		// Looks up the camera's follow component once and caches it; it stays null when no main
		// camera is found.
		if(cameraController == null)
		{
			GameObject objCamera = GameObject.FindGameObjectWithTag("MainCamera");
			if(objCamera != null)
			{
				cameraController = objCamera.GetComponent<SmoothFollow>();
			}
		}
		
		return cameraController;
	}

	public void CutScenePause(bool pause)
	{
		// Pauses or resumes input and the movement of every enemy, for cut scenes.
		controllerPause.PauseInput(pause);
		GameObject []objCorpse = GameObject.FindGameObjectsWithTag("corpse");
		foreach(GameObject pObj in objCorpse)
		{
			pObj.GetComponent<NPCWalkAround>().SetPauseMove(pause);
		}
	}

	/// <summary>
	/// Tutorial means fight type 2. Before the record exists this returns false.
	/// </summary>
	public bool IsTutorial()
	{
		if(pFightingRecord)
		{
			return pFightingRecord.iType == 2;
		}

		return false;
	}
	/// <summary>
	/// The main HUD comes from a shared singleton, so it is read fresh on each access.
	/// </summary>
	private GameInterfaces.HUDControlInterface MainHUD
	{
		get
		{
			return K2HUD_Main.Instance;
		}
	}
}
