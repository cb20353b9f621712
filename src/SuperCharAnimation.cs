/*
 * Drives a character's Unity Animation component in combat: ResetAnimation turns pose ids into
 * clip names from a pose table chosen by player mode and sex, and the Did*, Play* and On* methods,
 * reached through SendMessage and animation events, start one-shot clips with CrossFadeQueued.
 * Each started clip's AnimationState is kept in a last* field and tested against null to tell
 * whether it is still playing, and Update uses those fields to pick the looping idle, move, fly or
 * dead clip and to send unfreeze messages when an attack or hit ends. Normal attacks chain through
 * atkSeq and atkSeqNow, and skills step through the pose list of a SkillEntry; OnEventAttackNext
 * advances both. ProcessArtMove moves the APControl bone's clip-driven offset onto the root, and
 * LateUpdate checks that bone against the ground or fly PathFinder to undo moves into obstacles
 * and, in robot mode, to start or end flying.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class SuperCharAnimation : AnimationHandler
{
	public  float landBounceTime  = 0.6f;
	
	private MainController controlleMain;
	private DestroyController controllerDestroy;
	private SuperCharController m_CharController;
	/// <summary>
	/// Maps attack, skill and gear-skill pose ids to clip names for the current weapon. It is
	/// rebuilt by ResetAnimation, and the skill methods look up SkillEntry.m_vPose ids in it.
	/// </summary>
	private Dictionary<int, string> mapAtkPose = new Dictionary<int, string>();
	private CCharacterAttr m_Attr;
	
	public int iWeaponType = 1001;
	
	private string anim_wait = string.Empty;
	private string anim_wait_dead = string.Empty;
	private string anim_move = string.Empty;
	private string anim_hit = string.Empty;
	private string anim_dead = string.Empty;
	private string anim_atk_01 = string.Empty;
	private string anim_atk_02 = string.Empty;
	
	private string anim_atk_03 = string.Empty;
	private string anim_atk_04 = string.Empty;
	private string anim_atk_05 = string.Empty;
	private string anim_atk_06 = string.Empty;
	
	private string anim_skill_start = string.Empty;
	private string anim_skill_01 = string.Empty;
	private string anim_skill_02 = string.Empty;
	
	private string anim_skill_03 = string.Empty;
	private string anim_skill_04 = string.Empty;
	private string anim_skill_05 = string.Empty;
	private string anim_skill_06 = string.Empty;
	private string anim_skill_07 = string.Empty;
	
	private string anim_change = string.Empty;
	private string anim_after_change = string.Empty;
	private string anim_revert = string.Empty;
	
	private string anim_dodge = string.Empty;
	
	private string anim_gearskill_01 = string.Empty;
	private string anim_gearskill_02 = string.Empty;
	
	private string anim_gearskill_03 = string.Empty;
	private string anim_gearskill_04 = string.Empty;
	private string anim_gearskill_05 = string.Empty;
	
	private string anim_gearskill_06 = string.Empty;
	private string anim_gearskill_07 = string.Empty;
	private string anim_gearskill_08 = string.Empty;
	
	private string anim_gearskill_09 = string.Empty;
	private string anim_gearskill_10 = string.Empty;
	private string anim_gearskill_11 = string.Empty;
	
	private string anim_gearskill_12 = string.Empty;
	private string anim_gearskill_13 = string.Empty;
	private string anim_gearskill_14 = string.Empty;
	
	private string anim_gearskill_15 = string.Empty;
	
	private string anim_fly_start = string.Empty;
	private string anim_flying = string.Empty;
	private string anim_fly_end = string.Empty;
	
	/// <summary>
	/// State of the jump clip started by DidJump. Update freezes it past landBounceTime, and
	/// DidLand sets its speed back to 1.
	/// </summary>
	public	AnimationState	lastJump;
	public  bool			bAtk;
	public  bool			bHit;
	public  bool			bFly;
	private bool			bFlySFX;
	/// <summary>
	/// Set by PlayFlyEnd. While it is set, Update and CheckCollider treat flying as ending, and
	/// Update clears it together with bFly once the fly-end clip has finished.
	/// </summary>
	public	bool			bWaitFlyEnd;
	
	/// <summary>
	/// These hold the AnimationState returned by CrossFadeQueued. The queued state compares equal
	/// to null once Unity removes it after the clip finishes, so each field doubles as an "is this
	/// clip still playing" flag.
	/// </summary>
	public AnimationState lastAtk;
	public AnimationState lastHit;
	public AnimationState lastDead;
	public AnimationState lastDodge;
	public AnimationState lastChange;
	public AnimationState lastAfterChange;
	public AnimationState lastFlyStart;
	public AnimationState lastFlyEnd;
    
	/// <summary>
	/// Counts down from hitTimerMax after a stagger. While it is above zero, OnHurtWithEvent starts
	/// no new hit clip, so a character staggers at most once per 3 seconds.
	/// </summary>
	private float hitTimer = 0f;
	private float hitTimerMax = 3.0f;
	/// <summary>
	/// Knockback is spread over this many seconds. OnHurtWithEvent divides the hit distance by it
	/// to get a speed.
	/// </summary>
	private float hitBackTimerMax = 0.25f;
	private float hitBackDistance = 0f;
	private Vector3 hitBackDir;
	private float hitBackTimer = 0f;
	private PathFinder pathFinder;
	private PathFinder flyPathFinder;
	
	public bool bAtkSkill;
	public bool bAtkLast;
	private bool bArmorSkill;
	private bool bRobotSkill;
	/// <summary>
	/// atkSeq is the combo step now playing, and atkSeqNow is the furthest step the input has
	/// allowed. OnEventAttackNext plays the next step only while atkSeq stays at or below
	/// atkSeqNow.
	/// </summary>
	public int atkSeqNow = 0;
	public int atkSeq = 0;
	
	private GameObject dragAtk;
	private GameObject dragSkill;
	private GameObject weaponSFX;
	private SkillEntry pSkillInfo;
	/// <summary>
	/// Index into pSkillInfo.m_vPose of the skill pose now playing. It is reset to 0 when a skill
	/// starts.
	/// </summary>
	private int iCurrentMusoCount = 0;
	
	public GameObject lastHitPrefab;
	public GameObject lastHitSFX;

	private bool bPlayAfterChange;		//變身時，等變身的Clip結束

	private GameObject cameraObj;

	private float hitAPTimerMax = 1.0f;
	
	public bool bCameraZoom = true;
    private CMainPlayer m_MainPlayer;
	private CNPCPlayer m_pNPCPlayer;
	
	Transform tAPControl;
	
	//判斷有沒物體被切到用
	Vector3 lastPositionAP;
	/// <summary>
	/// Counts down in Update and is restarted by CheckCollider after a blocked move once it has run
	/// out.
	/// </summary>
	float hitAPTimer = 0f;
	
	//被擊中事件參數
	private AnimationEvent evt_hit;

	//被stun後位移的問題
	private UnityEngine.Vector3		vLatePosition;
	private bool					bLatePosition;
	/// <summary>
	/// Combo step that LateUpdate replays when bLatePosition is set.
	/// </summary>
	private int						bLastAtkSeq    = 0;
	
	/// <summary>
	/// Looks up the SuperCharController on the same object on first use and caches it.
	/// </summary>
	SuperCharController CharController
	{
		get
		{
			if (m_CharController == null)
			{
				m_CharController = GetComponent<SuperCharController>();
			}
			
			return m_CharController;
		}
	}
	
	/// <summary>
	/// The longest combo comes from the main player, whether or not this character is the player.
	/// </summary>
	public	int	atkSeqMax
    {
        get{
            return _GetPlayer().atkSeqMax;
        }
    }
	
	/// <summary>
	/// Collision checks use the fly PathFinder while bFly is set and the ground one otherwise.
	/// </summary>
	PathFinder CurPathFinder
	{
		get
		{
			if(bFly)
				return flyPathFinder;
			return pathFinder;
		}
	}
	
	/// <summary>
	/// ProcessArtMove keeps the root inside this area on x and z. Without a MainController it falls
	/// back to an 8 by 8 square spanning -4 to 4 on both axes.
	/// </summary>
	Rect RectBoundary
	{
		get
		{
			if(controlleMain)
				return controlleMain.rectBoundary;
			
			return	new Rect(-4.0f, -4.0f, 8f, 8f);
		}
	}
	
	/// <summary>
	/// Searches the child hierarchy for the transform named "APControl" once and caches it.
	/// GetCurrentPos reads the cached field directly, so it relies on this getter having run first.
	/// </summary>
	public Transform APControl
	{
		get
		{
			if(!tAPControl)
				tAPControl = CGameObjectUtil.FindTransformWithName(transform, "APControl");
			
			return tAPControl;
		}
	}
	
	protected Vector3 GetCurrentPos()
	{
		return tAPControl.transform.position;
	}
	
	/// <summary>
	/// True while a normal attack, skill or hit clip is still playing; see the note on lastAtk.
	/// </summary>
	public bool IsAnimationPlaying()
	{
		return lastAtk || lastHit;
	}
	
    /// <summary>
    /// Reports bArmorSkill, which DidAttakSkill sets only in robot mode and Update clears once
    /// lastAtk has finished.
    /// </summary>
    public bool IsSkillAnimationPlaying()
    {
		if(lastAtk)
	        return	bArmorSkill;
		return false;
    }

	public bool IsRobotSkillAnimationPlaying()
	{
		if(lastAtk)
			return bRobotSkill;
		return false;
	}
	
	/// <summary>
	/// Only pose id 406 counts as a skill here.
	/// </summary>
	public bool IsSkill(int pose_id)
    {
		if(pose_id == 406)
			return true;
		return	false;
    }
	
	/// <summary>
	/// A weapon change reloads every clip name and mapAtkPose, because pose names are looked up per
	/// weapon type.
	/// </summary>
	public void ChangeWeapon(int type, SkillEntry skill_info)
	{
		iWeaponType = type;
		pSkillInfo = skill_info;
		ResetAnimation();
	}
	
    /// <summary>
    /// The player is resolved once and cached: from MainController when Start has found it,
    /// otherwise from the parent object's CMainPlayer.
    /// </summary>
    private CMainPlayer _GetPlayer()
    {
        if (m_MainPlayer == null)
        {
            m_MainPlayer = (controlleMain) ? controlleMain.GetPlayer() : transform.parent.GetComponent<CMainPlayer>();
        }

        return	m_MainPlayer;
    }
	
	/// <summary>
	/// Same caching as _GetPlayer, but for the CNPCPlayer companion.
	/// </summary>
	private CNPCPlayer _GetFriend()
    {
        if (m_pNPCPlayer == null)
        {
            m_pNPCPlayer = (controlleMain) ? controlleMain.GetFriend() : transform.parent.GetComponent<CNPCPlayer>();
        }

        return	m_pNPCPlayer;
    }
	
	/// <summary>
	/// Human mode with SEX 0 uses the boy table and GENDER_FEMALE uses the girl table. Robot mode,
	/// or any other SEX value, falls back to the robot table.
	/// </summary>
	private CPoseTable PoseTable
    {
        get
        {
			if(_GetPlayer().IsHumanMode)
			{
				if(_GetPlayer().SEX == 0) //男性
				{
					return CommonData.m_pBoyPoseTable;
				}
				else if(_GetPlayer().SEX == CommonData.GENDER_FEMALE) //女性
				{
					return CommonData.m_pGirlPoseTable;
				}
			}

			return CommonData.m_pRobotPoseTable;
        }
    }
	
	/// <summary>
	/// With no CCharacterAttr, or when neither the PC nor the friend branch applies, the character
	/// counts as dead. The animation then shows the dead wait clip and hits are ignored.
	/// </summary>
	private bool IsDead()
	{
		if(m_Attr)
		{
			if (m_Attr.IsPC && _GetPlayer()) 
				return _GetPlayer().HP == 0;
			
			if (m_Attr.IsFriend && _GetFriend()) 
				return _GetFriend().HP == 0;
		}
		
		return true;
	}
	
	/// <summary>
	/// Fetches a clip name for each pose id under iWeaponType, registers the attack and skill names
	/// in mapAtkPose, sets up each clip's animation events, and marks the one-shot clips with
	/// WrapMode.Once so only idle, move and flying keep looping.
	/// </summary>
	public void ResetAnimation()
    {
		CPoseTable pPoseTable = PoseTable;
		
		anim_wait = pPoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
		anim_wait_dead = pPoseTable.GetPoseName(2, iWeaponType);
        anim_move = pPoseTable.GetPoseName(101, iWeaponType);
		
		anim_hit = pPoseTable.GetPoseName(201, iWeaponType);
		anim_dead = pPoseTable.GetPoseName(202, iWeaponType);
		
		anim_atk_01 = pPoseTable.GetPoseName(301, iWeaponType);
		anim_atk_02 = pPoseTable.GetPoseName(302, iWeaponType);

		anim_atk_03 = pPoseTable.GetPoseName(303, iWeaponType);
		anim_atk_04 = pPoseTable.GetPoseName(304, iWeaponType);
		anim_atk_05 = pPoseTable.GetPoseName(305, iWeaponType);
		anim_atk_06 = pPoseTable.GetPoseName(306, iWeaponType);
		
		anim_skill_01 = pPoseTable.GetPoseName(401, iWeaponType);
		anim_skill_02 = pPoseTable.GetPoseName(402, iWeaponType);
		
		anim_skill_03 = pPoseTable.GetPoseName(403, iWeaponType);
		anim_skill_04 = pPoseTable.GetPoseName(404, iWeaponType);
		anim_skill_05 = pPoseTable.GetPoseName(405, iWeaponType);
		anim_skill_06 = pPoseTable.GetPoseName(406, iWeaponType);
		anim_skill_07 = pPoseTable.GetPoseName(407, iWeaponType);
		
		anim_skill_start = pPoseTable.GetPoseName(408, iWeaponType);
		
		anim_dodge = pPoseTable.GetPoseName(501, iWeaponType);
		
		// 裝備技
		anim_gearskill_01 = pPoseTable.GetPoseName(701, iWeaponType);
		anim_gearskill_02 = pPoseTable.GetPoseName(702, iWeaponType);

		anim_gearskill_03 = pPoseTable.GetPoseName(703, iWeaponType);
		anim_gearskill_04 = pPoseTable.GetPoseName(704, iWeaponType);
		anim_gearskill_05 = pPoseTable.GetPoseName(705, iWeaponType);
		
		anim_gearskill_06 = pPoseTable.GetPoseName(706, iWeaponType);
		anim_gearskill_07 = pPoseTable.GetPoseName(707, iWeaponType);
		anim_gearskill_08 = pPoseTable.GetPoseName(708, iWeaponType);

		anim_gearskill_09 = pPoseTable.GetPoseName(709, iWeaponType);
		anim_gearskill_10 = pPoseTable.GetPoseName(710, iWeaponType);
		anim_gearskill_11 = pPoseTable.GetPoseName(711, iWeaponType);
		
		anim_gearskill_12 = pPoseTable.GetPoseName(712, iWeaponType);
		anim_gearskill_13 = pPoseTable.GetPoseName(713, iWeaponType);
		anim_gearskill_14 = pPoseTable.GetPoseName(714, iWeaponType);
		
		anim_gearskill_15 = pPoseTable.GetPoseName(715, iWeaponType);
		
		//此處轉換的動作為一般動作，而非特別動作
		anim_change = pPoseTable.GetPoseName(800, iWeaponType);
		anim_after_change = pPoseTable.GetPoseName(800, iWeaponType);
		
		anim_fly_start = pPoseTable.GetPoseName(1001, iWeaponType);
		anim_flying = pPoseTable.GetPoseName(1002, iWeaponType);
		anim_fly_end = pPoseTable.GetPoseName(1003, iWeaponType);
		
		// Dictionary.Add throws on a duplicate key, so the map must be cleared before each
		// rebuild.
		mapAtkPose.Clear(); 

		mapAtkPose.Add(301, anim_atk_01);
		mapAtkPose.Add(302, anim_atk_02);
		mapAtkPose.Add(303, anim_atk_03);
		mapAtkPose.Add(304, anim_atk_04);
		mapAtkPose.Add(305, anim_atk_05);
		mapAtkPose.Add(306, anim_atk_06);

		mapAtkPose.Add(401, anim_skill_01);
		mapAtkPose.Add(402, anim_skill_02);
		mapAtkPose.Add(403, anim_skill_03);
		mapAtkPose.Add(404, anim_skill_04);
		mapAtkPose.Add(405, anim_skill_05);
		mapAtkPose.Add(406, anim_skill_06);
		mapAtkPose.Add(407, anim_skill_07);
		mapAtkPose.Add(408, anim_skill_start);

		mapAtkPose.Add(701, anim_gearskill_01);
		mapAtkPose.Add(702, anim_gearskill_02);
		mapAtkPose.Add(703, anim_gearskill_03);
		mapAtkPose.Add(704, anim_gearskill_04);
		mapAtkPose.Add(705, anim_gearskill_05);
		mapAtkPose.Add(706, anim_gearskill_06);
		mapAtkPose.Add(707, anim_gearskill_07);
		mapAtkPose.Add(708, anim_gearskill_08);
		mapAtkPose.Add(709, anim_gearskill_09);
		mapAtkPose.Add(710, anim_gearskill_10);
		mapAtkPose.Add(711, anim_gearskill_11);
		mapAtkPose.Add(712, anim_gearskill_12);
		mapAtkPose.Add(713, anim_gearskill_13);
		mapAtkPose.Add(714, anim_gearskill_14);
		mapAtkPose.Add(715, anim_gearskill_15);
		
        //清除
		AnimationManager.InitAnimationEvent(anim_move, animation);
		AnimationManager.InitAnimationEvent(anim_skill_start, animation);
		
		AnimationManager.InitAnimationEvent(anim_skill_01, animation);
		AnimationManager.InitAnimationEvent(anim_skill_02, animation);
		
		AnimationManager.InitAnimationEvent(anim_skill_03, animation);
		AnimationManager.InitAnimationEvent(anim_skill_04, animation);
		AnimationManager.InitAnimationEvent(anim_skill_05, animation);
		AnimationManager.InitAnimationEvent(anim_skill_06, animation);
		AnimationManager.InitAnimationEvent(anim_skill_07, animation);
		
		AnimationManager.InitAnimationEvent(anim_atk_01, animation);
		AnimationManager.InitAnimationEvent(anim_atk_02, animation);
		
		AnimationManager.InitAnimationEvent(anim_atk_03, animation);
		AnimationManager.InitAnimationEvent(anim_atk_04, animation);
		AnimationManager.InitAnimationEvent(anim_atk_05, animation);
		AnimationManager.InitAnimationEvent(anim_atk_06, animation);
		
		AnimationManager.InitAnimationEvent(anim_gearskill_01, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_02, animation);
		
		AnimationManager.InitAnimationEvent(anim_gearskill_03, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_04, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_05, animation);
		
		AnimationManager.InitAnimationEvent(anim_gearskill_06, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_07, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_08, animation);
		
		AnimationManager.InitAnimationEvent(anim_gearskill_09, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_10, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_11, animation);
		
		AnimationManager.InitAnimationEvent(anim_gearskill_12, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_13, animation);
		AnimationManager.InitAnimationEvent(anim_gearskill_14, animation);
		
		AnimationManager.InitAnimationEvent(anim_gearskill_15, animation);
		
		AnimationManager.InitAnimationEvent(anim_change, animation);
		AnimationManager.InitAnimationEvent(anim_after_change, animation);
		AnimationManager.InitAnimationEvent(anim_hit, animation);
		AnimationManager.InitAnimationEvent(anim_dodge, animation);
		AnimationManager.InitAnimationEvent(anim_fly_start, animation);
		AnimationManager.InitAnimationEvent(anim_flying, animation);
		AnimationManager.InitAnimationEvent(anim_fly_end, animation);
		
		// Sets Loop as the default for every clip; the calls below then switch the one-shot clips
		// to Once.
		animation.wrapMode = WrapMode.Loop;
		
		SetAnimationState(anim_skill_start, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_skill_01, 1, WrapMode.Once, false);
		SetAnimationState(anim_skill_02, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_skill_03, 1, WrapMode.Once, false);
		SetAnimationState(anim_skill_04, 1, WrapMode.Once, false);
		SetAnimationState(anim_skill_05, 1, WrapMode.Once, false);
		SetAnimationState(anim_skill_06, 1, WrapMode.Once, false);
		SetAnimationState(anim_skill_07, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_atk_01, 1, WrapMode.Once, false);
		SetAnimationState(anim_atk_02, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_atk_03, 1, WrapMode.Once, false);
		SetAnimationState(anim_atk_04, 1, WrapMode.Once, false);
		SetAnimationState(anim_atk_05, 1, WrapMode.Once, false);
		SetAnimationState(anim_atk_06, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_gearskill_01, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_02, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_gearskill_03, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_04, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_05, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_gearskill_06, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_07, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_08, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_gearskill_09, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_10, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_11, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_gearskill_12, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_13, 1, WrapMode.Once, false);
		SetAnimationState(anim_gearskill_14, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_gearskill_15, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_hit, 1, WrapMode.Once, false);
		SetAnimationState(anim_dead, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_change, 1, WrapMode.Once, false);
		SetAnimationState(anim_after_change, 1, WrapMode.Once, false);
		SetAnimationState(anim_revert, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_dodge, 1, WrapMode.Once, false);
		
		SetAnimationState(anim_fly_start, 1, WrapMode.Once, false);
		SetAnimationState(anim_fly_end, 1, WrapMode.Once, false);
		
		animation.enabled = false;
		animation.enabled = true;
    }
	
	/// <summary>
	/// Awake runs before Start, so sound and SFX are ready before any clip or event can use them.
	/// lastPositionAP starts at the root so the first LateUpdate measures APControl's move from
	/// there.
	/// </summary>
	void Awake()
	{
		InitSFX();
		InitSound(2);
		
		evt_hit = new AnimationEvent();
		evt_hit.time  = 0.5f;
		evt_hit.intParameter     = 1;
		evt_hit.stringParameter  = "spear_atk01";
		
		lastPositionAP = transform.position;
	}
	
	/// <summary>
	/// Gets the controllers, loads the current weapon's clips, and then the PathFinders and camera.
	/// A missing PathFind or FlyPathFind object ends Start early, leaving cameraObj unset, so
	/// CameraShake and zoom events then do nothing.
	/// </summary>
	void Start() 
	{
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		// These locals hide the fields of the same names; ChangeWeapon is what writes the fields.
		int iWeaponType = 1;
		SkillEntry pSkillInfo = null;
		
        GameObject mainControl = GameObject.FindGameObjectWithTag("main_control");
        if (mainControl)
        {
            controlleMain		= mainControl.GetComponent<MainController>();
            controllerDestroy	= mainControl.GetComponent<DestroyController>();
        }
		
		m_Attr = GetComponent<CCharacterAttr>();
		// Any character that is not the PC, including one with no CCharacterAttr, takes its weapon
		// from the friend.
		if(m_Attr && m_Attr.IsPC)
		{
			iWeaponType = _GetPlayer().GetCurrentWeaponType();
			pSkillInfo = _GetPlayer().GetCurrentWeaponSkill();
		}
		else
		{
			iWeaponType = _GetFriend().GetCurrentWeaponType();
			pSkillInfo = _GetFriend().GetCurrentWeaponSkill();
		}
		ChangeWeapon(iWeaponType, pSkillInfo);
		
		if(!pathFinder)
		{
			GameObject pFindObj = GameObject.Find("PathFind");
			if (pFindObj == null) return;
			
			pathFinder = pFindObj.GetComponent<PathFinder>();
			if (pathFinder == null) return;
		}

		if (!flyPathFinder)
		{
			GameObject pFindObj = GameObject.Find("FlyPathFind");
			if (pFindObj == null) return;
			
			flyPathFinder = pFindObj.GetComponent<PathFinder>();
			if (flyPathFinder == null) return;
		}
		
		cameraObj = GameObject.Find("Main Camera");
    }

	/// <summary>
	/// Depth-first search that tests each child's tag before descending into it and returns the
	/// first match, or null when nothing in the subtree carries the tag.
	/// </summary>
	GameObject FindTrailDummy(Transform transform, string tag)
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.tag == tag)
				return child.gameObject;
			
			GameObject gameobject = FindTrailDummy(child, tag);
			if (gameobject)
				return gameobject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Creates the named SFX and, when it has an XMotionTrail, sets the trail's start and end
	/// reference points for the body part. Part ids without a case keep the prefab's own points,
	/// and null is returned when the SFX cannot be created.
	/// </summary>
	GameObject GetDragSFX(string sfx_name, int iPartID)
	{
		GameObject objDrag = CreateMySFX(sfx_name);
		if (objDrag == null)
		{
			return null;
		}
		
		XMotionTrail xDrag = objDrag.GetComponent<XMotionTrail>();
		if (xDrag)
		{
			switch (iPartID)
			{
				case 1: //左手上臂       
				{
					xDrag.m_refStartPoint = new Vector3(0.11f, 0.18f, 0.01f);
					xDrag.m_refEndPoint	  = new Vector3(0.16f, 0.27f, 0.23f);
				} break;
				case 2: //左手前臂       
				{
					xDrag.m_refStartPoint = new Vector3(0.1f, 0.17f, -0.01f);
					xDrag.m_refEndPoint	  = new Vector3(0.13f, 0.24f, 0.17f);
				} break;
				case 4: //右手上臂       
				{
					xDrag.m_refStartPoint = new Vector3(0.31f, 0.38f, 0.05f);
					xDrag.m_refEndPoint	  = new Vector3(0.31f, 0.38f, 0.56f);
				} break;
				case 5: //右手前臂 
				{
					xDrag.m_refStartPoint = new Vector3(0.30f, 0.38f, -0.04f);
					xDrag.m_refEndPoint	  = new Vector3(0.30f, 0.38f, -0.24f);
				} break;
				case 7: //左手前臂        
				{
					xDrag.m_refStartPoint = new Vector3(-0.29f, 0.38f, -0.04f);
					xDrag.m_refEndPoint	  = new Vector3(-0.29f, 0.38f, -0.24f);
				} break;
				case 8: //腰構件 
				{
					xDrag.m_refStartPoint = new Vector3(0.12f, 0.16f, 0.00f);
					xDrag.m_refEndPoint	  = new Vector3(0.12f, 0.12f, 0.36f);
				} break;
			}
		}
		
		return objDrag;
	}
	
	/// <summary>
	/// Attaches the attack trail, with the weapon SFX under it, and the skill trail to the child
	/// tagged `tag`. It does nothing if no such child exists.
	/// </summary>
	void BindDragSFX(string tag, string weapon_sfx, string drag_sfx, string skill_drag_sfx, int iPartID)
	{
		GameObject objDrag = CGameObjectUtil.FindObjectWithTag(transform, tag);
		if (!objDrag)
		{
			return;
		}
		
		// On first binding, a missing trail falls back to "drag_atk". A missing weapon SFX falls
		// back to "weapon_sword_006", which is created but deactivated.
		if (!dragAtk)
		{
			dragAtk = GetDragSFX(drag_sfx, iPartID);
			if (!dragAtk)
				dragAtk = GetDragSFX("drag_atk", iPartID);
			
			weaponSFX = GetDragSFX(weapon_sfx, iPartID);
			if (!weaponSFX)
			{
				weaponSFX = GetDragSFX("weapon_sword_006", iPartID);
				weaponSFX.SetActiveRecursively(false);
			}
			
			weaponSFX.transform.parent = dragAtk.transform;
			dragAtk.transform.parent = objDrag.transform;
		}
		else
		{
			// On rebinding, new objects are built first and given the old ones' world position and
			// rotation before the old ones are destroyed, so the trail does not jump.
			Vector3 vecPosition = new Vector3();
			Vector3 vecRotation = new Vector3();
			
			Vector3 vecWeaponPosition = new Vector3();
			Vector3 vecWeaponRotation = new Vector3();
			
			vecPosition = dragAtk.transform.position;
			vecRotation = dragAtk.transform.eulerAngles;
			vecWeaponPosition = weaponSFX.transform.position;
			vecWeaponRotation = weaponSFX.transform.eulerAngles;
			
			GameObject objDragAtk = GetDragSFX(drag_sfx, iPartID);
			if (!objDragAtk)
				objDragAtk = GetDragSFX("drag_atk", iPartID);
			
			objDragAtk.transform.position = vecPosition;
			objDragAtk.transform.eulerAngles = vecRotation;
			
			UnityEngine.Object.DestroyObject(dragAtk);
			dragAtk = objDragAtk;
			dragAtk.transform.parent = objDrag.transform;
			
			GameObject objWeaponSFX = GetDragSFX(weapon_sfx, iPartID);
			if (!objWeaponSFX)
			{
				objWeaponSFX = GetDragSFX("weapon_sword_006", iPartID);
				objWeaponSFX.SetActiveRecursively(false);
			}
			
			objWeaponSFX.transform.position = vecWeaponPosition;
			objWeaponSFX.transform.eulerAngles = vecWeaponRotation;
			
			UnityEngine.Object.DestroyObject(weaponSFX);
			weaponSFX = objWeaponSFX;
			weaponSFX.transform.parent = dragAtk.transform;
		}
		
		// The skill trail is created only once and is never replaced by later bindings.
		if (!dragSkill)
		{
			dragSkill = GetDragSFX("drag_atk", iPartID);
			if (!dragSkill)
				dragSkill = GetDragSFX("drag_skill", iPartID);
			dragSkill.transform.parent = objDrag.transform;
		}
	}
	
	/// <summary>
	/// Parts 3 and 6 get no trail. For part 5, dragAtk is a single field, so the second call takes
	/// the replace branch: when trail_dummy2 exists, the trail ends up under it with part 7's
	/// reference points.
	/// </summary>
	public void BindDragSFX(string weapon_sfx, string drag_sfx, string skill_drag_sfx, int iPartID)
	{
		if (iPartID == 3 || iPartID == 6) // 腿部不掛拖尾
			return;
		
		BindDragSFX("trail_dummy", weapon_sfx, drag_sfx, skill_drag_sfx, iPartID);
		
		if (iPartID == 5) // 左手掌前
			BindDragSFX("trail_dummy2", weapon_sfx, drag_sfx, skill_drag_sfx, 7); // 右手掌前
	}
	
	/// <summary>
	/// Per-frame driver. It counts down the hit and knockback timers, picks the looping base clip
	/// when no attack is playing, holds the jump pose, and turns the end of an attack or hit into
	/// unfreeze messages. It also starts the deferred after-change clip.
	/// </summary>
	void Update() 
	{
		// While the change clip plays, all of Update is skipped, including timers and knockback;
		// LateUpdate still runs.
		if (lastChange != null)
			return;
		
		UpdateSoul(); // 種子
		
		float a = 0;
		if (CharController)
		{ 
			a = CharController.GetSpeed();
		}
		
		if (hitTimer > 0f)
		{
			hitTimer -= Time.deltaTime;
		
			if (hitBackTimer > 0f)
			{
				hitBackTimer -= Time.deltaTime;

				// hitBackDir points at the attacker, so the -1 pushes away from it. For example,
				// with m_fDistance 1 the speed is 1 / 0.25 = 4 units per second, which covers
				// about 1 unit over the 0.25 s window. Any frame whose target point is an obstacle
				// is skipped rather than shortened.
				Vector3 vWantMoveDistance = hitBackDir * -1f * hitBackDistance * Time.deltaTime;
				CharacterController Controller = this.GetComponent<CharacterController>();
				if(CurPathFinder.CheckObstacle(transform.position+vWantMoveDistance) == false)
				{
					Controller.Move(vWantMoveDistance);
				}
			}
		}
		
		if (hitAPTimer > 0f)
		{
			hitAPTimer -= Time.deltaTime;
		}
				
		if (bWaitFlyEnd && lastFlyEnd == null)
		{
			bFly = false;
			bWaitFlyEnd = false;
		}
		
		// Outside combat the idle clip always plays, whatever other state is set.
		if(_GetPlayer() && _GetPlayer().m_bFighting == false)
		{
			if (anim_wait == string.Empty)
			{
				anim_wait = PoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
			}
			
			animation.CrossFade(anim_wait);
		}
		else if (lastAtk == null)
		{
			//只要不是在播放技能動作，就可以修改回這三個bool值
			if (bAtkSkill)
				bAtkSkill = false;
			if (bArmorSkill)
				bArmorSkill = false;
			if (bRobotSkill)
				bRobotSkill = false;
			
			if (IsDead())
			{
				animation.CrossFade(anim_wait_dead);
			}
			else
			{
				// The flying loop takes over from the fly-start clip. The fly SFX and the looping
				// booster sound on index 1 start only once, and PlayFlyEnd stops them.
				if (bFly && (lastFlyStart == null || lastFlyEnd == null) && !bWaitFlyEnd)
				{
					if (!bFlySFX)
					{
						PlayMySFX("ms_fly", -1f);
						PlayMySound("ms_booster_06", 1, true);
						bFlySFX = true;
					}
					
					animation.CrossFade(anim_flying);
				}
				else if (a > 0.1f && lastDodge == null)
				{
					animation.CrossFade(anim_move);
				}
				else
				{
					if (anim_wait == string.Empty)
					{
						anim_wait = PoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
					}
					
					animation.CrossFade(anim_wait);
				}
			}
		}
		
		// Freezes the jump clip once it passes landBounceTime (0.6 s by default) while the
		// controller reports a jump; DidLand resumes it.
		if (CharController && CharController.IsJumping() == true)
        {
			if (lastJump.time > landBounceTime)
			{
				lastJump.speed = 0;
			}
        }
		
		// bAtk and bHit remember last frame's playing state, so the unfreeze and hide-trail
		// messages go out once, on the frame the clip ends. They are skipped if the other kind of
		// clip, or a skill, is still running.
		if (lastAtk)
		{
			if (!bAtk)
				bAtk = true;
		}
		else
		{
			if (bAtk)
			{
				if (!lastHit)
				{
					SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
					SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
					SendMessage("HideDragAll",  SendMessageOptions.DontRequireReceiver);
				}
				bAtk = false;
			}
		}
		
		if (lastHit)
		{
			if (!bHit)
				bHit = true;
		}
		else
		{
			if (bHit)
			{
				if (!lastAtk && !bAtkSkill)
				{
					SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
					SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
					SendMessage("HideDragAll",  SendMessageOptions.DontRequireReceiver);
				}
				bHit = false;
			}
		}
		
		// Set by PlayAfterChange. Everything is stopped, the after-change clip plays at once, and
		// the player is invincible for the clip's length.
		if (bPlayAfterChange)
		{
			bPlayAfterChange = false;
			
			animation.Stop();
			
			lastAfterChange = animation.CrossFadeQueued(anim_after_change, 0f, QueueMode.PlayNow);
			_GetPlayer().SetInvincible(lastAfterChange.length);
		}
	}
	
	void DidJump()
    {
		// The jump uses the anim_skill_start clip with a 0.3 s blend.
		lastJump = animation.CrossFadeQueued(anim_skill_start, 0.3f, QueueMode.PlayNow);
    }
	
	/// <summary>
	/// Starts a skill from the first pose of a SkillEntry: in human mode the current weapon's
	/// skill, in robot mode the table entry for the robot skill id. A normal attack in progress is
	/// ended first. Nothing plays when the first pose id has no clip in mapAtkPose.
	/// </summary>
	void DidAttakSkill()
	{
		// 如果已經在攻擊中，則不能施展技能
		if (bAtkSkill)
			return;
		
		if (lastAtk)
		{
			OnEventAttackEnd();
			ResetNormalAttack();
		}
		
		string pose_name = string.Empty;
		
		if(_GetPlayer().IsHumanMode)
		{
			pSkillInfo = _GetPlayer().GetCurrentWeaponSkill();
			
			if (pSkillInfo != null && mapAtkPose.ContainsKey(pSkillInfo.m_vPose[0]))
			{
				pose_name = mapAtkPose[pSkillInfo.m_vPose[0]];
			}
		}
		else if(_GetPlayer().IsRobotMode)
		{
			int skill_id = _GetPlayer().GetRobotSkill().m_iSkillID;
			pSkillInfo = CommonData.m_pSkillTable.m_mapEntry[skill_id];
			
			if (pSkillInfo != null && mapAtkPose.ContainsKey(pSkillInfo.m_vPose[0]))
			{
				pose_name = mapAtkPose[pSkillInfo.m_vPose[0]];
			}
		}
		
		if (pose_name != string.Empty) 
		{
			animation.Stop();
			
			// bArmorSkill is set only in robot mode. iCurrentMusoCount goes back to 0 so
			// OnEventAttackNext continues from pose index 1.
			lastAtk = animation.CrossFadeQueued(pose_name, 0f, QueueMode.PlayNow);
			bAtkSkill = true;
			if (_GetPlayer().IsRobotMode)
				bArmorSkill = true;
			
			iCurrentMusoCount = 0;
		}
	}
	
	/// <summary>
	/// Same as the human branch of DidAttakSkill, but it always uses the weapon skill and marks the
	/// skill as a robot skill for IsRobotSkillAnimationPlaying.
	/// </summary>
	void DidRobotSkill()
	{
		// 如果已經在攻擊中，則不能施展技能
		if (bAtkSkill)
			return;
		
		if (lastAtk)
		{
			OnEventAttackEnd();
			ResetNormalAttack();
		}
		
		pSkillInfo = _GetPlayer().GetCurrentWeaponSkill();
		if (pSkillInfo != null && mapAtkPose.ContainsKey(pSkillInfo.m_vPose[0]))
		{
			animation.Stop();
			
			lastAtk = animation.CrossFadeQueued(mapAtkPose[pSkillInfo.m_vPose[0]], 0f, QueueMode.PlayNow);
			bAtkSkill = true;
			bRobotSkill = true;
			
			iCurrentMusoCount = 0;
		}
	}
	
	/// <summary>
	/// A dodge is refused during a skill; a normal attack is ended first so the dodge clip replaces
	/// it.
	/// </summary>
	void DidDodge()
	{
		// 如果已經在攻擊中，則不能施展技能
		if (bAtkSkill)
			return;
		
		if (lastAtk)
		{
			OnEventAttackEnd();
			ResetNormalAttack();
		}
		
		lastDodge = animation.CrossFadeQueued(anim_dodge, 0f, QueueMode.PlayNow);
	}
	
	/// <summary>
	/// Each press raises atkSeqNow to one past the playing step, capped at atkSeqMax, and only the
	/// first step starts a clip here. For example, with atkSeq 2 and atkSeqMax 4, atkSeqNow becomes
	/// 3 and the next OnEventAttackNext plays step 3. Without another press, the step after that
	/// exceeds atkSeqNow and resets the combo.
	/// </summary>
	void DidFire()
    {
		// 如果正在特殊攻擊中，則無效點擊
		if (bAtkSkill || lastHit)
			return;
		
		if(lastAtk == null)
			ResetNormalAttack();
		
		atkSeqNow = atkSeq + 1;
		if(atkSeqNow > atkSeqMax)
			atkSeqNow = atkSeqMax;
		
		// Reaching 1 while lastAtk still plays means the combo cannot advance, for example with
		// atkSeqMax 1. The press then resets the counters instead of restarting the attack.
		if (atkSeqNow == 1)
		{
			if (lastAtk)
			{
				atkSeq = 0;
				atkSeqNow = 0;
				return;
			}
			
			atkSeq = 1;
			bAtkSkill = false;
			
			PlayAttack(atkSeq);
		}
    }
	
	void ResetNormalAttack()
	{
		atkSeq = 0;
		atkSeqNow = 0;
	}
	
	void DidLand()
	{
		lastJump.speed = 1;
	}
	
	/// <summary>
	/// Forwarded to the SmoothFollow on the main camera; nothing happens without a camera or that
	/// component.
	/// </summary>
	public void CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
	{
		if (cameraObj)
		{
			SmoothFollow pSmoothFollow = cameraObj.GetComponent<SmoothFollow>();
			if (pSmoothFollow)
				pSmoothFollow.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
		}
	}
	
	void OnEventAttack(AnimationEvent evt)
	{
		SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Looks up this event's frame data by clip name, time and int parameter and plays its SP2
	/// sound; unknown events are ignored.
	/// </summary>
	void OnEventAttackSound(AnimationEvent evt)
	{
		BscFrameData pAnimationEvent = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		if (pAnimationEvent == null)
			return;
		
		PlayMySound(pAnimationEvent.SP2);
	}
	
	void OnEventAttackLockMove()
	{
		SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEventAttackUnLockMove()
	{
		SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEventAttackLockFace()
	{
		SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEventAttackUnLockFace()
	{
		SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Animation event at a combo or skill joint. During a skill it steps through m_vPose: with 3
	/// poses, events play index 1 and then 2, and the third event finds 3 not below 3 and plays
	/// nothing. Later pose ids must be keys in mapAtkPose, since only the first one is checked.
	/// </summary>
	void OnEventAttackNext()
	{
		if (bAtkSkill)
		{
			if (pSkillInfo != null && ++iCurrentMusoCount < pSkillInfo.m_vPose.Count)
			{
				ProcessArtMove();
				
				animation.Stop();
				lastAtk = animation.CrossFadeQueued(mapAtkPose[pSkillInfo.m_vPose[iCurrentMusoCount]], 0f, QueueMode.PlayNow);
				bAtkSkill = true;
			}
		}
		else
		{
			// For a normal attack, the next step plays only if a press raised atkSeqNow far
			// enough; otherwise the combo counters reset and the clip simply ends.
			atkSeq ++;
			
			if (atkSeq <= atkSeqNow)
			{
				ProcessArtMove();
				PlayAttack(atkSeq);
			}
			else
			{
				ResetNormalAttack();
			}
		}
	}
	
	
	/// <summary>
	/// Moves the clip's APControl offset onto the root before stopping, snaps straight to idle,
	/// clears the skill flag and releases movement and facing.
	/// </summary>
	void OnEventAttackEnd()
	{
		ProcessArtMove();
		
		animation.Stop();
		animation.CrossFade(anim_wait, 0f);
		
		bAtkSkill = false;
		
		OnEventAttackUnLockMove();
		OnEventAttackUnLockFace();
	}
	
	/// <summary>
	/// The frame data's IP1 and FP1 to FP5 supply, in order, the mode, fade-in, duration, fade-out,
	/// amplitude and frequency of CameraShake.
	/// </summary>
	void OnEventCameraShake(AnimationEvent evt)
	{
		BscFrameData pAnimationEvent = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		
		CameraShake(pAnimationEvent.IP1, pAnimationEvent.FP1, pAnimationEvent.FP2, pAnimationEvent.FP3, pAnimationEvent.FP4, pAnimationEvent.FP5);
	}
	
	/// <summary>
	/// IP1 1 zooms in, using FP2 for an orthographic camera and FP1 otherwise. IP1 2 reverts:
	/// through MainController when orthographic, or to 7.5 in robot mode and 6.0 otherwise. Other
	/// IP1 values do nothing.
	/// </summary>
	void OnEventCameraZoom(AnimationEvent evt)
	{
		if (!bCameraZoom)
			return;
		
		BscFrameData pAnimationEvent = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		
		if (cameraObj)
		{
			SmoothFollow pSmoothFollow = cameraObj.GetComponent<SmoothFollow>();
			if (pSmoothFollow)
			{
				switch (pAnimationEvent.IP1)
				{
					case 1: // 開啟Zoom
					{
						if (pSmoothFollow.camera.isOrthoGraphic)
							pSmoothFollow.OrthoGraphicZoom(pAnimationEvent.FP2);
						else
							pSmoothFollow.Zoom(pAnimationEvent.FP1);
					} break;
					
					case 2: // 關閉Zoom
					{
						if (pSmoothFollow.camera.isOrthoGraphic)
						{
							if (controlleMain)
								controlleMain.RevertOrthoGraphicZoom(_GetPlayer().IsRobotMode);
						}
						else
							if(_GetPlayer().IsRobotMode) pSmoothFollow.Zoom(7.5f); else pSmoothFollow.Zoom(6.0f);
					} break;
				}
			}
		}
	}
	
	/// <summary>
	/// bFly is set at once, so CurPathFinder switches to the fly PathFinder from the next collision
	/// check.
	/// </summary>
	void PlayFlyStart()
	{
		if (lastFlyStart)
			return;
		
		animation.Stop();
		lastFlyStart = animation.CrossFadeQueued(anim_fly_start, 0f, QueueMode.PlayNow);
		bFly = true;
	}
	
	//機器人飛行中，在非編輯模式下，死亡會爆炸把飛行SFX炸不見，導致機器人在UI上會看到一頭有火but其它沒有的情形
	void StopFlySFX()
	{
		if (bFlySFX)
		{
			GameObject[] pObstacles = GameObject.FindGameObjectsWithTag("FlySFX");
			
			foreach (GameObject flySFX in pObstacles)
			{
				// The match is by root object name, so any FlySFX under a root with the same name
				// is destroyed too.
				if(flySFX.transform.root.name == this.transform.root.name)
					Destroy(flySFX);
			}
			
			bFlySFX = false;
		}
	}
	
	/// <summary>
	/// Ignored while an end is already under way. Update clears bFly only after the fly-end clip
	/// finishes. StopMySound(1) stops the looping booster sound that Update started on index 1.
	/// </summary>
	void PlayFlyEnd()
	{
		if (lastFlyEnd)
			return;
		if (bWaitFlyEnd)
			return;
		
		StopFlySFX();
		
		animation.Stop();
		lastFlyEnd = animation.CrossFadeQueued(anim_fly_end, 0f, QueueMode.PlayNow);
		bWaitFlyEnd = true;
		
		StopMySound(1);
	}
	
	/// <summary>
	/// Only raises a flag; Update plays the clip on its next frame, unless an after-change clip is
	/// already playing.
	/// </summary>
	void PlayAfterChange()
	{
		if(lastAfterChange == null)
			bPlayAfterChange = true;
	}
	
	void PlayChange()
	{
		if (lastChange)
			return;
		
		animation.Stop();
		lastChange = animation.CrossFadeQueued(anim_change, 0f, QueueMode.PlayNow);
	}
	
	void PlayRevert()
    {
		PlayMySFX("buff_unique_gold", 2f);
    }
	
	/// <summary>
	/// Stops the current clip and plays combo step 1 to 6. Steps 5 and 6 also set bAtkLast.
	/// </summary>
	void PlayAttack(int id)
	{
		animation.Stop();
		
        switch (id) 
		{
			case 1: 
			{
				lastAtk = animation.CrossFadeQueued(anim_atk_01, 0f, QueueMode.PlayNow);
			} break;
			case 2:
			{
				lastAtk = animation.CrossFadeQueued(anim_atk_02, 0f, QueueMode.PlayNow);
			} break;
			case 3: 
			{
				lastAtk = animation.CrossFadeQueued(anim_atk_03, 0f, QueueMode.PlayNow);
			} break;
			case 4:
			{
				lastAtk = animation.CrossFadeQueued(anim_atk_04, 0f, QueueMode.PlayNow);
			} break;
			case 5:
			{
				lastAtk = animation.CrossFadeQueued(anim_atk_05, 0f, QueueMode.PlayNow);
				bAtkLast = true;
			} break;
			case 6:
			{
				lastAtk = animation.CrossFadeQueued(anim_atk_06, 0f, QueueMode.PlayNow);
				bAtkLast = true;
			} break;
        }
		
		// Speed is 1.3 times the character's AttackSpeed; for example, an AttackSpeed of 1.2 gives
		// 1.56.
		if (lastAtk)
		{
			lastAtk.speed = 1.3f;
			//周攻
			if(m_Attr)
				lastAtk.speed *= m_Attr.AttackSpeed;
		}
	}
	
	/// <summary>
	/// Moves the root onto APControl so displacement the animation put into the APControl bone
	/// becomes real movement, then snaps APControl back onto the root. If the new ground point lies
	/// outside RectBoundary only APControl is snapped back onto the root, so the root keeps its place.
	/// Called before every Stop or clip switch, otherwise the offset gathered by the clip would be
	/// lost when the pose resets.
	/// </summary>
	void ProcessArtMove()
	{
		Transform aPControl = APControl;
		
		Vector3 rootDir = aPControl.position - gameObject.transform.position;
		float dirLen = rootDir.magnitude;
		
		// rootDir.normalized times its own length gives back rootDir, so moveVector is APControl's
		// position. Only its x and z are tested against the boundary.
		Vector3 moveVector = gameObject.transform.position + rootDir.normalized * dirLen;
		Vector2 movePoint = new Vector2(moveVector.x, moveVector.z);
		
		if (RectBoundary.Contains(movePoint))
		{
			gameObject.transform.position = moveVector;
			aPControl.position = gameObject.transform.position;
		}
		else
		{
			aPControl.position = gameObject.transform.position;
		}
	}

	//疑似被stun或hit的情況下
	void LateUpdate()
	{
		// Replays combo step bLastAtkSeq from the baked position when bLatePosition is set.
		if(bLatePosition)
		{
			ProcessArtMove();
			
			animation.Stop();
			PlayAttack(bLastAtkSeq);
			bLatePosition = false;
		}
		
		// CheckCollider compares against lastPositionAP, so it has to run before that field is
		// overwritten with this frame's position.
		CheckCollider();
		
		lastPositionAP = APControl.position;
	}

    /// <summary>
    /// Probes APControl and a point 0.15 further along the root-to-APControl direction. When
    /// APControl sits exactly on the root, the normalized zero vector makes both probes the same
    /// point. A missing PathFinder counts as no obstacle.
    /// </summary>
    private bool _CheckCollider( PathFinder cPathFinder )
    {
		if(cPathFinder == null)
			return false;

		Transform aPControl  = APControl;
		bool bObstacle0 = cPathFinder.CheckObstacle(aPControl.position);
		bool bObstacle1 = cPathFinder.CheckObstacle(aPControl.position + (aPControl.position - transform.position).normalized * 0.15f);
		return (bObstacle0 || bObstacle1);
    }

	/// <summary>
	/// In robot mode, flying ends once APControl is clear of ground obstacles. When grounded and
	/// idle, flying starts where the ground map is blocked but the fly map is not. In every other
	/// case a blocked APControl is handled by the collision undo below.
	/// </summary>
	void CheckCollider()
	{
		if(CurPathFinder == null)
			return;

		Transform aPControl  = APControl;
		
		bool	  flyStart		= false;
		
		if(_GetPlayer().IsRobotMode)
		{
			if(bFly)
			{
				if(!_CheckCollider( pathFinder ) && !bWaitFlyEnd)
				{
					PlayFlyEnd();
				}
				else
				{
					flyStart = true;
				}
			}
			else
			{
                if (lastAtk == null
                    && lastDodge == null
                    && lastHit == null
                    && lastChange == null
                    && lastAfterChange == null
                    && _CheckCollider(pathFinder)
                    && !_CheckCollider(flyPathFinder)
                        )
                {
                    PlayFlyStart();
                }
				else
				{
					flyStart = true;
				}
			}
		}
		else
		{
			flyStart = true;
		}
		
		if(flyStart)
		{
			if(_CheckCollider( CurPathFinder ))
			{
				// pChange is how far APControl moved since last LateUpdate. During an attack or
				// dodge the whole move is undone. Otherwise the code tries undoing only x, then
				// only z, so the character slides along the obstacle, and undoes both axes if
				// neither single axis is clear.
				Vector3 pChange = aPControl.position - lastPositionAP;
				
				if (lastAtk || lastDodge)
				{
					transform.position -= pChange;
				}
				else if (CurPathFinder.CheckObstacle(transform.position - new Vector3(pChange.x, 0, 0)) == false)
				{
					transform.position -= new Vector3(pChange.x, 0, 0);
				}
				else if(CurPathFinder.CheckObstacle(transform.position - new Vector3(0, 0, pChange.z)) == false)
				{
					transform.position -= new Vector3(0, 0, pChange.z);
				}
				else
				{
					transform.position -= pChange;
				}
				
				if (hitAPTimer <= 0f)
				{
					hitAPTimer = hitAPTimerMax;
				}
			}
		}
	}
		
	/// <summary>
	/// Hit sound and SFX play only for a living character that is not dodging.
	/// </summary>
	void OnHitWithEvent(AnimationEvent evt)
	{
		if (IsDead() || lastDodge != null)
			return;
		
		OnEventHitSound(evt);
		OnEventHitSFX(evt);
		
		OnHit();
	}
	
	/// <summary>
	/// Starts the stagger clip and knockback. Dead, flying or dodging characters ignore it, as does
	/// a hurt info that is null or has m_bHurt false. A new stagger can start only after hitTimer
	/// has run out.
	/// </summary>
	void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		if (IsDead() || hurt_info == null || hurt_info.m_bHurt == false || lastDodge || bFly) // 回避或飛行中不能被打暈
			return;
		
		if (hitTimer <= 0f)
		{
			// An attack is cut off by first baking its APControl offset, then stopping it and
			// resetting the combo, so the hit clip starts from the moved position.
			if(lastAtk || lastDodge)
			{
				ProcessArtMove();
				
				animation.Stop();
				ResetNormalAttack();
				
				bAtkSkill = false;
			}
			
			lastHit = animation.CrossFadeQueued(anim_hit, 0f, QueueMode.PlayNow);
			hitTimer = hitTimerMax;
			
			// 被攻擊的反作用力
			
			if (hurt_info.m_fDistance > 0f) // 如果反作用力為0，則跳過反作用力計算
			{
				// Converts the total distance into a speed over hitBackTimerMax. A distance of 0
				// or less leaves knockback off, and any earlier direction stays unused.
				hitBackDistance = hurt_info.m_fDistance / hitBackTimerMax;
				hitBackDir = (hurt_info.m_AttackerPos - transform.position).normalized;
				hitBackTimer = hitBackTimerMax;
			}
		}
	}
	
	void OnHit()
	{
		if (IsDead())
			return;
	}
	
	/// <summary>
	/// Any attack is ended first so movement and facing are unlocked. Fly effects are removed
	/// before the dead clip blends in over 0.1 s.
	/// </summary>
	void OnDead()
	{
		if(lastAtk || lastDodge)
		{
			OnEventAttackEnd();
			ResetNormalAttack();
			bAtkSkill = false;
		}
		
		StopFlySFX();
		
		lastDead = animation.CrossFadeQueued(anim_dead, 0.1f, QueueMode.PlayNow);
		PlayMySound("voice_male_09");
	}
		
	void OnResurrect()
	{
		animation.Stop();
		PlayMySFX("respown", 3f, true);
		PlayMySound("effect_revival_01");
	}
	
	void OnSFXInvincible()
	{
	}
	
	void OnSFXHealth()
	{
		PlayMySFX("potion_r", 2f, true);
	}
	
	void OnSFXSkill()
	{
		PlayMySFX("potion_b", 2f);
	}
	
	void OnSFXRobot()
	{
		PlayMySFX("potion_o", 2f);
	}
	
	void OnSFXLevelUp()
	{
		PlayMySFX("level_up", 3f, true);
	}
	
	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, the voice swaps when either a PC player or a
	/// friend is female. An empty lookup result keeps the original sound name.
	/// </summary>
	public override void PlayMySound(string name, int index, bool bLoop)
    {
		if(name == string.Empty) return;

		// 玩家是女角色時，聲音要使用女性聲優
		if (m_Attr.IsPC && _GetPlayer() && _GetPlayer().SEX == CommonData.GENDER_FEMALE 
			|| m_Attr.IsFriend && _GetFriend() && _GetFriend().SEX == CommonData.GENDER_FEMALE)
		{
			string voiceFemale = CommonData.m_pVoiceTable.GetFemaleVoice(name);
			if(voiceFemale != string.Empty)
			{
				name = voiceFemale;
			}
		}
		
		base.PlayMySound(name, index, bLoop);
    }
}
