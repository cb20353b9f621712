/*
 * Drives the animation of a displayed character model. It picks a pose table (robot, boy or girl)
 * and a weapon type from the attached CMainPlayerDisplayer, resolves the idle clip name from them,
 * and cross-fades to that idle whenever nothing is playing. The Did* methods start skills and
 * normal attacks, and the OnEvent* methods, fed by animation events, chain the next clip, end the
 * attack, or forward effects and locks. Skills step through the pose IDs of a SkillEntry, while
 * normal attacks count atkSeq up toward atkSeqNow, which is capped by atkSeqMax. Weapon trail
 * effects are created under tagged dummy children and, on later binds, swapped in place so they
 * keep their world pose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Char/CCharAnimationDisplayer")]

class CCharAnimationDisplayer : AnimationHandler
{
	//==================================================================
	CMainPlayerDisplayer m_AttachedPC; //! 指定到玩家控制角色
	/// <summary>
	/// Null until ResetAnimation or the lazy branch in Update assigns it, and anim_wait is always
	/// resolved from it.
	/// </summary>
	CPoseTable m_AttachedPoseTable; //! 指定到动作表
	/// <summary>
	/// Set at the end of both Awake and AttemptAwake; only AttemptAwake checks it, so the runtime
	/// path does its setup at most once.
	/// </summary>
	bool m_bAttemptAwake = false; //! 尝试Awake，因为动态挂载的东东被SendMessage无法触发Awake。
	//==================================================================
	public bool bAtk;
	public bool bHit;

	/// <summary>
	/// The current attack or skill clip state; code tests it through AnimationState's implicit bool
	/// conversion, as in if (lastAtk).
	/// </summary>
	public AnimationState lastAtk;
	public AnimationState lastHit;
	public AnimationState lastDodge;
	public AnimationState lastChange;
	public AnimationState lastAfterChange;

	/// <summary>
	/// True while a skill chain plays; set when a skill starts and cleared by OnEventAttackEnd or
	/// by the first hit in DidFire. While set it blocks new skills and normal attacks.
	/// </summary>
	public bool bAtkSkill;
	public bool bAtkLast;
	bool bPlayMoving = false;

	public float landBounceTime = 0.6f;

	/// <summary>
	/// atkSeqNow is the combo step requested by DidFire (atkSeq + 1, capped at atkSeqMax), and
	/// atkSeq is the step being played; OnEventAttackNext keeps advancing atkSeq until it passes
	/// atkSeqNow.
	/// </summary>
	public int atkSeqNow;
	public int atkSeq;
	public int atkSeqMax = 5;
	public int lastAtkPoseID;

	GameObject dragAtk;
	GameObject dragSkill;
	GameObject weaponSFX;

	/// <summary>
	/// Maps a pose ID to a clip name. Skill starts check ContainsKey and do nothing on a miss, but
	/// OnEventAttackNext indexes it directly.
	/// </summary>
	Dictionary<int, string> mapAtkPose = new Dictionary<int, string>();

	public int iWeaponType = 1001;

	SkillEntry pSkillInfo;
	/// <summary>
	/// Idle clip name; empty means it is not resolved yet, and Update then resolves it.
	/// </summary>
	string anim_wait = string.Empty;

	/// <summary>
	/// Index into pSkillInfo.m_vPose of the skill pose now playing; reset to 0 whenever a skill
	/// starts.
	/// </summary>
	int iCurrentMusoCount;

	public GameObject lastHitPrefab;
	public GameObject lastHitSFX;

	bool bDead;

	Transform tAPControl;

	/// <summary>
	/// XZ area from -4 to 4 on each axis that ProcessArtMove lets the model move within.
	/// </summary>
	Rect rectBoundary;
	AnimationEvent evt_hit;
	Vector3 vLatePosition;
	/// <summary>
	/// When set, LateUpdate applies the art move once, replays attack step bLastAtkSeq, and clears
	/// it.
	/// </summary>
	bool bLatePosition;
	int bLastAtkSeq;
    
	public CCharAnimationDisplayer()
	{
	}
    
	//! 指定到玩家控制角色
    public CMainPlayerDisplayer AttachedPC { get { return m_AttachedPC; } 
											 // AttemptAwake runs first so the setup exists even
											 // when Awake did not run; UpdateDisplayPC then reads
											 // the PC that was just stored, picks the weapon and
											 // resets the animation.
											 set	{	m_AttachedPC = value; AttemptAwake(); UpdateDisplayPC();}}

	//! 指定到动作表
    CPoseTable AttachedPoseTable { get { return m_AttachedPoseTable; } set { m_AttachedPoseTable = value; } }

	public bool bCameraZoom = true;
	/// <summary>
	/// Searches every Transform returned by GetComponentsInChildren, including this object's own,
	/// for the first one named "APControl" and caches it; while none is found the result stays null
	/// and the search repeats on each access.
	/// </summary>
	public Transform APControl { get
	{
		if (!tAPControl)
		{
			var comps = gameObject.GetComponentsInChildren<Transform>();

			foreach (var c in comps)
			{
				if (c.name == "APControl")
				{
					tAPControl = c;
					break;
				}
			}
		}

		return tAPControl;
	} }

	public bool IsAnimationPlaying()
	{
		// True if any of the attack, hit or change state references is set, using the implicit
		// bool conversion of AnimationState.
		return lastAtk || lastHit || lastChange;
	}

	public bool IsSkillAnimationPlaying()
	{
		if (lastAtk)
		{
			return bAtkSkill;
		}

		return false;
	}

	public bool IsSkill(int pose_id)
	{
		// Both ranges are inclusive, so a pose_id equal to SKILL_POSE_ID_END or
		// ROBOT_SKILL_POSE_ID_END counts as a skill.
		if (pose_id >= CPoseAction.SKILL_POSE_ID_BASE && pose_id <= CPoseAction.SKILL_POSE_ID_END)
		{
			return true;
		}
		else if (pose_id >= CPoseAction.ROBOT_SKILL_POSE_ID_BASE && pose_id <= CPoseAction.ROBOT_SKILL_POSE_ID_END)
		{
			return true;
		}

		return false;
	}

	#region CMainPlayer接口
	/// <summary>
	/// Picks the weapon type for this model. The robot model reads the robot weapon slot and falls
	/// back to 1001. The human model reads the human weapon slot and falls back to skean (1). With no
	/// attached PC, 1001 is used.
	/// </summary>
	public void UpdateDisplayPC()
	{
		int type = 1001;
		// Never assigned below, so ChangeWeapon always clears pSkillInfo on this path.
		SkillEntry skill = null;

		if (m_AttachedPC)
		{
			// Robot versus human is decided by comparing GameObjects; any model that is not the
			// robot model takes the human branch.
			if (m_AttachedPC.DisplayRobotModel == this.gameObject)
			{
				int item_id = m_AttachedPC.m_iEquipID[(int)EQUIP.eRobotWeaponA];
				if ( CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) )
				{
					ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[item_id];
					type = entry.m_iPartID;
				}
				else
				{
					type = 1001;
				}
			}
			else
			{
				int item_id = m_AttachedPC.m_iEquipID[(int)EQUIP.eHumanWeaponA];
				if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
				{
					ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[item_id];
					type = entry.m_iPartID;
				}
				else
				{
					type = (int)PlayerWeaponType.skean;
				}

			}
		}

		ChangeWeapon(type, skill);
	}
	/// <summary>
	/// Stores the weapon type and skill, then ResetAnimation rebuilds the pose table and idle name
	/// for that type. The clip already playing is not changed; the new idle plays once Update sees
	/// nothing playing or PlayIdle is called.
	/// </summary>
	public void ChangeWeapon(int type, SkillEntry skill_info)
	{
		iWeaponType = type;
		pSkillInfo = skill_info;
		ResetAnimation();
	}

    /// <summary>
    /// Maps level to combo length and dereferences m_AttachedPC, so a PC must be attached. Human
    /// mode gives 3 from level 3; robot mode steps up at levels 3, 9, 18 and 30, so a robot at lv
    /// 10 gets 4. In neither mode atkSeqMax keeps its value.
    /// </summary>
    public void UpdateAtkSeqMax( int lv )
    {
        if (m_AttachedPC.IsHumanMode)
        {
            if (lv < 3)
            {
                atkSeqMax = 2;
            }
            else
            {
                atkSeqMax = 3;
            }
        }
        else if (m_AttachedPC.IsRobotMode)
        {
            if (lv < 3)
            {
                atkSeqMax = 2;
            }
            else if (lv < 9)
            {
                atkSeqMax = 3;
            }
            else if (lv < 18)
            {
                atkSeqMax = 4;
            }
            else if (lv < 30)
            {
                atkSeqMax = 5;
            }
            else
            {
                atkSeqMax = 6;
            }
        }
    }
    #endregion

	/// <summary>
	/// Starts from the robot table, and only the human model with a male or female SEX gets the boy
	/// or girl table, so an unattached displayer uses the robot table. iWeaponType must already
	/// hold the wanted type, because the idle name is looked up with it.
	/// </summary>
	public void ResetAnimation()
	{
        	CPoseTable pose_table = CommonData.m_pRobotPoseTable;

		if (m_AttachedPC)
		{
			if (m_AttachedPC.DisplayHumanModel == this.gameObject) // Human model
			{
				if (m_AttachedPC.SEX == (int)CMainPlayerLoader.DisplaySexType.eMale)
				{
					pose_table = CommonData.m_pBoyPoseTable;
				}
				else if (m_AttachedPC.SEX == (int)CMainPlayerLoader.DisplaySexType.eFemale)
				{
					pose_table = CommonData.m_pGirlPoseTable;
				}
			}
		}

		//! 各种动作编码表 请参考y3/CPoseTable类
		AttachedPoseTable = pose_table;
		//! 机器人和人类有不同的表

		//! 可以根据装备更换此表内容达到换武器的目的
		anim_wait = AttachedPoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
	}

	/// <summary>
	/// Does the same setup as AttemptAwake, but without checking m_bAttemptAwake first.
	/// </summary>
	void Awake()
	{
		rectBoundary = new Rect(-4.0f, -4.0f, 8.0f, 8.0f);
		InitSFX(); //! 动态挂载的东东这个生命期方法无法被调用，所以用SendMessage调用。

		evt_hit = new AnimationEvent();
		evt_hit.time = 0.5f;
		evt_hit.intParameter = 1;
		evt_hit.stringParameter = "spear_atk01";

		m_bAttemptAwake = true;
	}

	public void AttemptAwake()
	{
		// is awake, just fly away
		if (m_bAttemptAwake)
		{
			return;
		}

		rectBoundary = new Rect(-4.0f, -4.0f, 8.0f, 8.0f);
		InitSFX(); //! 动态挂载的东东这个生命期方法无法被调用，所以用SendMessage调用。

		evt_hit = new AnimationEvent();
		evt_hit.time = 0.5f;
		evt_hit.intParameter = 1;
		evt_hit.stringParameter = "spear_atk01";

		m_bAttemptAwake = true;
	}

	// Use this for initialization
	void Start()
	{
		bDead = false;
		// With renderer-based culling, Unity stops sampling the animation while the model's
		// renderers are not visible.
		this.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

    /// <summary>
    /// Depth-first search of the descendants of the given transform, not the transform itself; each
    /// child is tested before its own subtree, and null is returned when no match is found.
    /// </summary>
    GameObject FindTrailDummy(Transform transform, string tag)
    {
        foreach( Transform t in transform )
        {
            if (t.gameObject.tag == tag)
            {
                return t.gameObject;
            }

            GameObject sub = FindTrailDummy(t, tag);

            if (sub)
            {
                return sub;
            }
        }

        return null;
    }
    /// <summary>
    /// Returns null if CreateMySFX yields nothing. If the effect has an XMotionTrail, its start and
    /// end reference points are set per weapon part ID, and IDs without a case keep the trail's own
    /// points.
    /// </summary>
    GameObject GetDragSFX(string sfx_name, int iPartID)
    {
	    GameObject target = CreateMySFX(sfx_name);
	    if (target == null)
	    {
			return null;
	    }

		
		XMotionTrail motion_trail = target.GetComponent<XMotionTrail>();
		
		if (motion_trail)
		{
			switch (iPartID)
			{
			case (int)PlayerWeaponType.skean:
				motion_trail.m_refStartPoint = new Vector3(0.11f, 0.18f, +0.01f);
				motion_trail.m_refEndPoint = new Vector3(0.16f, 0.27f, +0.23f);
				break;
			case (int)PlayerWeaponType.hammer:
				motion_trail.m_refStartPoint = new Vector3(0.10f, 0.17f, -0.01f);
				motion_trail.m_refEndPoint = new Vector3(0.13f, 0.24f, +0.17f);
				break;
			case (int)PlayerWeaponType.sword:
				motion_trail.m_refStartPoint = new Vector3(0.31f, 0.38f, +0.05f);
				motion_trail.m_refEndPoint = new Vector3(0.31f, 0.38f, +0.56f);
				break;
			case (int)PlayerWeaponType.knife:
				motion_trail.m_refStartPoint = new Vector3(0.30f, 0.38f, -0.04f);
				motion_trail.m_refEndPoint = new Vector3(0.30f, 0.38f, -0.24f);
				break;
			case (int)PlayerWeaponType.knife2:
				motion_trail.m_refStartPoint = new Vector3(-0.29f, 0.38f, -0.04f);
				motion_trail.m_refEndPoint = new Vector3(-0.29f, 0.38f, -0.24f);
				break;
			}
		}

	    return target;
    }
    /// <summary>
    /// Returns without changes if no descendant has the tag. The first bind creates the attack
    /// trail and the weapon effect, each falling back to a fixed name, and nests the weapon effect
    /// under the trail under the dummy. Later binds replace both, and dragSkill is created only
    /// while it is unset.
    /// </summary>
    void BindDragSFX(string tag, string weapon_sfx, string drag_sfx, string skill_drag_sfx, int iPartID)
    {
        GameObject dummy = FindTrailDummy(transform, tag);
        
        if (!dummy)
        {
            return;
        }

        if (!dragAtk)
        {
            dragAtk = GetDragSFX(drag_sfx, iPartID);
            if ( !dragAtk )
                dragAtk = GetDragSFX("drag_atk", iPartID);

            weaponSFX = GetDragSFX(weapon_sfx, iPartID);
            if ( !weaponSFX )
            {
                weaponSFX = GetDragSFX("weapon_sword_006", iPartID);
                // The fallback weapon effect is deactivated right after creation.
                weaponSFX.SetActiveRecursively(false);
            }
            weaponSFX.transform.parent = dragAtk.transform;
            dragAtk.transform.parent = dummy.transform;
        }
        else
        {
            Vector3 atk_position = new Vector3();
            Vector3 atk_angle = new Vector3();
            Vector3 weapon_position = new Vector3();
            Vector3 weapon_angle = new Vector3();

            // World position and angles are captured before the old effects are destroyed, so the
            // replacements appear exactly where the old ones were.
            atk_position = dragAtk.transform.position;
            atk_angle = dragAtk.transform.eulerAngles;
            weapon_position = weaponSFX.transform.position;
            weapon_angle = weaponSFX.transform.eulerAngles;

            GameObject target_atk = GetDragSFX(drag_sfx, iPartID);
            if (!target_atk)
                target_atk = GetDragSFX("drag_atk", iPartID);

            target_atk.transform.position = atk_position;
            target_atk.transform.eulerAngles = atk_angle;
            Destroy(dragAtk);
            dragAtk = target_atk;
            dragAtk.transform.parent = dummy.transform;

            GameObject target_weapon_sfx = GetDragSFX(weapon_sfx, iPartID);
            if (!target_weapon_sfx)
            {
                target_weapon_sfx = GetDragSFX("weapon_sword_006", iPartID);
                target_weapon_sfx.SetActiveRecursively(false);
            }

            target_weapon_sfx.transform.position = weapon_position;
            target_weapon_sfx.transform.eulerAngles = weapon_angle;
            Destroy(weaponSFX);
            weaponSFX = target_weapon_sfx;
            weaponSFX.transform.parent = dragAtk.transform;
        }

        if (!dragSkill)
        {
            dragSkill = GetDragSFX("drag_atk", iPartID);
            if (!dragSkill)
                dragSkill = GetDragSFX("drag_skill", iPartID);
            dragSkill.transform.parent = dummy.transform;
        }
    }
    public void BindDragSFX(string weapon_sfx, string drag_sfx, string skill_drag_sfx, int iPartID)
    {
		// Bow and gun get no trail.
		if (iPartID == (int)PlayerWeaponType.bow || iPartID == (int)PlayerWeaponType.gun)
		{
			return;
		}

        BindDragSFX("trail_dummy", weapon_sfx, drag_sfx, skill_drag_sfx, iPartID);

        // The knife also binds a second trail on the "trail_dummy2" tag, using knife2
        // trail points.
        if (iPartID == (int)PlayerWeaponType.knife)
        {
            BindDragSFX("trail_dummy2", weapon_sfx, drag_sfx, skill_drag_sfx, (int)PlayerWeaponType.knife2);
        }
    }

	// Update is called once per frame
	void Update()
	{
		#region 动作ID到动作名的运行时绑定
		// Lazy resolution for when no ResetAnimation ran yet; it chooses the pose table with the
		// same rules as ResetAnimation.
		if (anim_wait == string.Empty)
		{
            if (AttachedPoseTable == null)
            {
                CPoseTable pose_table = CommonData.m_pRobotPoseTable;

                if (m_AttachedPC)
                {
                    if (m_AttachedPC.DisplayHumanModel == this.gameObject) // Human model
                    {
                        if (m_AttachedPC.SEX == (int)CMainPlayerLoader.DisplaySexType.eMale)
                        {
                            pose_table = CommonData.m_pBoyPoseTable;
                        }
                        else if (m_AttachedPC.SEX == (int)CMainPlayerLoader.DisplaySexType.eFemale)
                        {
                            pose_table = CommonData.m_pGirlPoseTable;
                        }
                    }
                }

                //! 各种动作编码表 请参考y3/CPoseTable类
                AttachedPoseTable = pose_table;
                //! 机器人和人类有不同的表
            }

			//! 可以根据装备更换此表内容达到换武器的目的
			anim_wait = AttachedPoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
		}
		#endregion

		// Whenever no clip plays, idle is cross-faded in, so idle resumes on its own after an
		// attack clip finishes.
		if (!animation.isPlaying)
		{
			animation.CrossFade(anim_wait);
		}
	}

	void DidJump()
	{
	}

	/// <summary>
	/// Ignored with no PC or while a skill already plays, and any running normal attack is ended
	/// first. Only the first pose, m_vPose[0], is started here; the later poses follow through
	/// OnEventAttackNext.
	/// </summary>
	void DidAttakSkill()
	{
		if (!m_AttachedPC)
		{
			return;
		}

		if (bAtkSkill) { return; }

		if (lastAtk)
		{
			OnEventAttackEnd();
			ResetNormalAttack();
		}

		string anim = string.Empty;
		if (m_AttachedPC.IsHumanMode)
		{
			pSkillInfo = m_AttachedPC.GetCurrentWeaponSkill();
			if(pSkillInfo != null && mapAtkPose.ContainsKey(pSkillInfo.m_vPose[0]))
			{
				anim = mapAtkPose[pSkillInfo.m_vPose[0]];
			}
		}
		else if (m_AttachedPC.IsRobotMode)
		{
			int skill_id = m_AttachedPC.GetRobotSkill().m_iSkillID;
			// Indexes the skill table directly, so a robot skill ID missing from it throws instead
			// of being skipped.
			pSkillInfo = CommonData.m_pSkillTable.m_mapEntry[skill_id];
			if(pSkillInfo != null && mapAtkPose.ContainsKey(pSkillInfo.m_vPose[0]))
			{
				anim = mapAtkPose[pSkillInfo.m_vPose[0]];
			}
		}

		if (anim != string.Empty)
		{
			animation.Stop();
			// Stop followed by a zero-length PlayNow cross-fade starts the skill clip at once;
			// CrossFadeQueued returns a separate state for the queued clip, which is kept in
			// lastAtk.
			lastAtk = animation.CrossFadeQueued(anim, 0.0f, QueueMode.PlayNow);
			lastAtkPoseID = pSkillInfo.m_vPose[0];
			bAtkSkill = true;
			iCurrentMusoCount = 0;
		}
	}

	/// <summary>
	/// Runs the human-branch sequence of DidAttakSkill, always taking the skill from
	/// GetCurrentWeaponSkill whatever the mode.
	/// </summary>
	void DidRobotSkill() {
		if (bAtkSkill)
			return;

		if (lastAtk) {
			OnEventAttackEnd();
			ResetNormalAttack();
		}

		pSkillInfo = m_AttachedPC.GetCurrentWeaponSkill();
		if (pSkillInfo != null && mapAtkPose.ContainsKey(pSkillInfo.m_vPose[0])) {
			animation.Stop();
			lastAtk = animation.CrossFadeQueued(mapAtkPose[pSkillInfo.m_vPose[0]], 0.0f, QueueMode.PlayNow);
			lastAtkPoseID = pSkillInfo.m_vPose[0];
			bAtkSkill = true;
			iCurrentMusoCount = 0;
		}
	}

	void DidDodge()
	{
	}

	/// <summary>
	/// Ignored during a skill or while a hit state is set. From idle, atkSeq 0 gives atkSeqNow 1
	/// with no lastAtk, so step 1 plays. During step 1 a press gives atkSeqNow 2, which
	/// OnEventAttackNext later plays. If atkSeqNow is 1 while lastAtk is set, both counters return
	/// to 0.
	/// </summary>
	void DidFire()
	{
		if (bAtkSkill || lastHit)
		{
			return;
		}

		if (lastAtk == null)
		{
			ResetNormalAttack();
		}

		atkSeqNow = atkSeq + 1;
		if (atkSeqNow > atkSeqMax)
		{
			atkSeqNow = atkSeqMax;
		}

		if (atkSeqNow == 1)
		{
			if (lastAtk)
			{
				atkSeq = 0;
				atkSeqNow = 0;
			}
			else
			{
				atkSeq = 1;
				bAtkSkill = false;
				PlayAttack(atkSeq);
			}
		}
	}
	void ResetNormalAttack()
	{
		atkSeq = 0;
		atkSeqNow = 0;
	}
	void DidLand()
	{
	}

	public void CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
	{
	}

	/// <summary>
	/// Sends OnAttack to the parent first, then to this object's own components; neither send
	/// requires a receiver.
	/// </summary>
	void OnEventAttack(AnimationEvent evt)
	{
		#region 命中检测反馈
		if (transform.parent != null)
		{
			transform.parent.SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
		}
		#endregion

		// 通知显示对象 for non mainplayer
		SendMessage("OnAttack", evt, SendMessageOptions.DontRequireReceiver);
	}

	void OnEventAttackSound(AnimationEvent evt)
	{
		// Looks up frame data by the event's clip name, time and int parameter; with no data
		// nothing is played, otherwise the sound named by SP2 plays.
		BscFrameData sfx_effect = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);

		if (sfx_effect == null)
		{
			return;
		}

		this.PlayMySound(sfx_effect.SP2);
	}

	/// <summary>
	/// This method and the three that follow broadcast a move or face lock or unlock to the
	/// components on this object.
	/// </summary>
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
	/// Skill branch: iCurrentMusoCount is incremented and the chain stops past the last pose, so a
	/// skill with 3 poses plays indices 0, 1 and 2 and the fourth event returns. Normal branch:
	/// with atkSeq 1 and atkSeqNow 2 the event plays step 2, and the next event makes atkSeq 3,
	/// which exceeds 2 and resets both counters. Both branches commit the art move before the next
	/// clip.
	/// </summary>
	void OnEventAttackNext()
	{
		if (bAtkSkill == true)
		{
			if (pSkillInfo == null) { return; }
			if (++iCurrentMusoCount >= pSkillInfo.m_vPose.Count) { return; }

			ProcessArtMove();

			animation.Stop();
			// mapAtkPose is indexed directly here, so every pose of a chained skill must have an
			// entry.
			lastAtk = animation.CrossFadeQueued(mapAtkPose[pSkillInfo.m_vPose[iCurrentMusoCount]], 0.0f, QueueMode.PlayNow);
			lastAtkPoseID = pSkillInfo.m_vPose[iCurrentMusoCount];
			bAtkSkill = true;
		}
		else
		{
			++atkSeq;
			if (atkSeq <= atkSeqNow)
			{
				Debug.Log("OnEventAttackNext");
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
	/// Commits the art move, snaps back to idle with no fade, clears the skill flag, and releases
	/// the move and face locks.
	/// </summary>
	void OnEventAttackEnd()
	{
		ProcessArtMove();

		animation.Stop();
		animation.CrossFade(anim_wait, 0.0f);
		bAtkSkill = false;

		OnEventAttackUnLockMove();
		OnEventAttackUnLockFace();
	}

	void OnEventCameraShake(AnimationEvent evt)
	{
		BscFrameData sfx_effect = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);

		if (sfx_effect == null)
		{
			return;
		}

		// The frame data fields go to CameraShake in order: mode, fade-in, duration, fade-out,
		// amplitude and frequency.
		CameraShake(sfx_effect.IP1, sfx_effect.FP1, sfx_effect.FP2, sfx_effect.FP3, sfx_effect.FP4, sfx_effect.FP5);
	}

	void OnEventCameraZoom(AnimationEvent evt)
	{
	}

	void PlayAfterChange()
	{
	}

	void PlayChange()
	{
	}

	void PlayRevert()
	{
		this.PlayMySFX("buff_unique_gold", 2.0f);
	}

	void PlayAttack( int id )
	{
	}

	public void PlayIdle()
	{
		animation.CrossFade(anim_wait);
	}

	public void PlayDead()
	{

	}

	/// <summary>
	/// Moves the model to where APControl has drifted, but only if that point lies inside
	/// rectBoundary. Otherwise only APControl is snapped back onto the model, so the model keeps its place.
	/// </summary>
	void ProcessArtMove()
	{
		// APControl must be found, because its position is read at once.
		Transform art_control = APControl;

		Vector3 vOffset = art_control.position - this.gameObject.transform.position;
		float fLength = vOffset.magnitude;

		// This equals APControl's own position. Example: model at (0,0,0) and APControl at (3,0,2)
		// test as (3,2), which lies inside, so the model moves there; APControl at (5,0,0) tests
		// as (5,0), which lies outside, so only APControl moves back.
		Vector3 vInitPos = this.gameObject.transform.position + vOffset.normalized * fLength;

		Vector2 vTestPos = new Vector2(vInitPos.x, vInitPos.z);
		if (rectBoundary.Contains(vTestPos))
		{
			this.gameObject.transform.position = vInitPos;
			art_control.position = this.gameObject.transform.position;
		}
		else
		{
			art_control.position = this.gameObject.transform.position;
		}
	}

	void LateUpdate()
	{
		if (bLatePosition)
		{
			ProcessArtMove();

			animation.Stop();
			PlayAttack(bLastAtkSeq);

			bLatePosition = false;
		}

		// Runs every frame, after any pending art move.
		this.CheckCollider();
	}

	void CheckCollider()
	{
	}
	//! 事件接收，中转给对象
	void OnHitWithEvent(AnimationEvent evt)
	{
		if (bDead)
		{
			return;
		}

		OnEventHitSound(evt);
		OnEventHitSFX(evt);

		OnHit();
	}

	void OnHurtWithEvent(CHurtInfo hurt_info)
	{
	}

	void OnHit()
	{
		if (bDead)
		{
			return;
		}
	}

	void OnDead()
	{
	}

	/// <summary>
	/// Clears the dead flag, and plays the respawn effect and sound even when the model was not
	/// dead.
	/// </summary>
	void OnResurrect()
	{
		if (bDead)
		{
			bDead = false;
		}

		PlayMySFX("respown", 3.0f, true);
		PlayMySound("effect_revival_01");
	}

	void OnSFXInvincible()
	{
	}

	void OnSFXHealth()
	{
		PlayMySFX("potion_r", 2.0f, true);
	}

	void OnSFXSkill()
	{
		PlayMySFX("potion_o", 2.0f);
	}

	void OnSFXRobot()
	{
		PlayMySFX("potion_g", 2.0f);
	}

	void OnSFXLevelUp()
	{
		PlayMySFX("level_up", 3.0f, true);
		PlayMySound("effect_lvup_01", 1);
	}

	public bool PlayMoving
	{
		get
		{
			return bPlayMoving;
		}
		set
		{
			bPlayMoving = value;
		}
	}

    public void SyncPlayAttack( int pose_id )
    {

    }
}
