/*
 * Runs table-driven AI each physics tick for either a monster or the player's friend companion,
 * branching on pAttr.IsFriend throughout. Init looks up the AI entry in CommonData, caches its
 * state-change and summon entries, and selects a first behavior; the selection reads the stored
 * entry, so Init supplies what FixedUpdate later depends on. A behavior is an ordered list of pose
 * IDs walked by iCurrentAction; once it is exhausted, stalled or interrupted, _StartCDTime begins
 * a cooldown, after which _ChangeAIBehavior picks the first behavior whose condition fits the HP
 * percentage and target distance. Monsters cast (freeze, play sound and effect, wait) before each
 * pose, while friends drive their attack combo through SuperCharAnimation. Animation events then
 * hit-test targets with CheckInRange and send damage and hurt messages to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCAI : MonoBehaviour
{
	private MainController	 pMainController 	= null;
	private AIBehaviorTable  pAIBehaviorTable	= null;

	WalkAround				 pWalkAround		= null;
	SuperCharController		 pCharController	= null;
	
 	GameObject				 pTarget			= null;
 	CCharacterAttr			 pTargetAttr		= null;
	CCharacterAttr			 pAttr				= null;
	
	NPCAnimation			 pNPCAnime			= null;
	NPCWalkAround			 pNPCWalkAround		= null;
	SuperCharAnimation		 pCharAnime			= null;

	AIEntry					 pAIEntry			= null;
	AIBehaviorEntry			 pCurrentBehavior	= null;
	
	/// <summary>
	/// Index of the next pose in pCurrentBehavior.m_vAction; _StartCDTime sets it to the list's
	/// Count to mark the behavior as finished, and the friend path resyncs it from the animation's
	/// atkSeqNow.
	/// </summary>
	int						iCurrentAction		= 0;
	
	/// <summary>
	/// Cooldown length is the AI entry's wait time plus the behavior's own CD time; once
	/// fCDTimePass reaches it, a new behavior is chosen.
	/// </summary>
	float					fTotalCDTime		= 0.0f;
	float					fCDTimePass			= 0.0f;
		
	/// <summary>
	/// Accumulates only while no action has been taken yet (iCurrentAction is 0); after 3 seconds
	/// the behavior is abandoned and reselected.
	/// </summary>
	float					fAIExecuteTime		= 0;

	/// <summary>
	/// Compared as a squared distance; recomputed from each pose, clamped to 0.1–10, and set to 1.0
	/// for a behavior with no actions.
	/// </summary>
	float					fAttackRange		= 0.4f;
	
	bool					bCDTime				= false;

	float					fCastingCDTime		= 0.0f;
	float					fCastingTimePass	= 0.0f;
	bool					bCasting			= false;

	AISummonEntry			pAISummonEntry		= null;
	float					fSummonTime			= 0.0f;
	
	// aistate hp, speed
	List<AIState>           vAIStateChange      = new List<AIState>();

	/// <summary>
	/// Friend only: if the friend is farther than this from the player while chasing a monster, it
	/// returns to the player; LockTarget reloads it from misc table entry 10003.
	/// </summary>
	float					fComeBackDistance = 1.0f;

	public GameObject Target
	{
		get { return pTarget; }
	}
	
	GameObject Player
	{
		get { return pMainController.GetMainPC(); }
	}

	/// <summary>
	/// The friend companion's model, or null when there is no friend.
	/// </summary>
	GameObject Friend
	{
		get 
		{
			if (pMainController.GetFriend() != null)
				return pMainController.GetFriend().Model;
			return null;
		}
	}
	
	// 计算目标位置
	Vector3 _GetTargetPosition(GameObject target)
	{
		// Prefers the target's APControl transform when it has one, otherwise its root position; a
		// missing target yields the origin.
		if(target)
		{
			SuperCharAnimation pScAni = target.GetComponent<SuperCharAnimation>();
			if (pScAni && pScAni.APControl)
				return pScAni.APControl.position; 
			else
				return target.transform.position;
		}
		return Vector3.zero;
	}
	
	// Walk aroud
	WalkAround GetWalkAround
	{
		get 
		{
			if (pWalkAround == null)
				pWalkAround = GetComponent<WalkAround>();
			return pWalkAround;
		}
	}
	
	void Start()
	{
		pWalkAround		= GetComponent<WalkAround>();
		pCharController = GetComponent<SuperCharController>();
	}
	
	void FixedUpdate()
	{
		// Fetched here as well as in Init; a character at HP 0 runs no AI at all.
		if (pAttr == null)
		{
			pAttr = GetComponent<CCharacterAttr>();
		}

		if (pAttr.HP == 0)
			return;

		_UpdateAIState();
		_UpdateSummon();
		
		// While cooling down, nothing else runs; when the cooldown expires the next behavior is
		// picked.
		if(bCDTime)
		{
			fCDTimePass += Time.fixedDeltaTime;
			if(fCDTimePass >= fTotalCDTime)
			{
				_ChangeAIBehavior(false);
			}
		}
		else
		{
			// Inside FixedUpdate Time.deltaTime equals the fixed step, so this counts physics time
			// spent idle at the first action.
			if (iCurrentAction == 0)
			{
				fAIExecuteTime += Time.deltaTime;
				if (fAIExecuteTime > 3)
				{
					_ChangeAIBehavior(false);
					return;
				}
			}

			if(pAttr.IsFriend)
			{
				if(pTarget && pTargetAttr)
				{
					// Distance from the friend to the player, not to its current target.
					float fValue = (_GetTargetPosition(Player) - transform.position).magnitude;

					// While following the player, LockTarget reruns every tick so a nearby corpse
					// can be picked up as the new target.
					if(pTargetAttr.IsPC)
					{
						LockTarget();
					}
					else if(pTargetAttr.IsMonster && fValue > fComeBackDistance)
					{
						// Leash: walk back to the player in walk mode 1 and cool down instead of
						// chasing further.
						_SetTarget(Player, 1);
						_StartCDTime();
					}
					else if(pCharAnime && (pCharAnime.bFly || pCharAnime.lastAfterChange != null))
					{
						// No attacks while flying or after a form change; the friend goes straight
						// to cooldown.
						_StartCDTime();
					}
					else if (pTargetAttr.HP > 0)
					{
						Vector3 _v_distance = _ComputerTargetDistance();
						// Squared to avoid a square root, e.g. a range of 0.4 compares against
						// 0.16.
						float dis = fAttackRange * fAttackRange;
						if (_v_distance.sqrMagnitude < dis)
						{
							_DoAction();
						}
					}
					else if (pCharAnime != null && !pCharAnime.IsAnimationPlaying())
					{
						// Target is dead: wait for the current animation to finish before cooling
						// down.
						_StartCDTime();
					}
				}
				else
				{
					// No target or no target attributes: cool down, which reselects and relocks.
					_StartCDTime();
				}
			}
			else
			{
				if (pCurrentBehavior == null)
					return;

				if (bCasting == false)
				{
					// Casting starts only when the monster is idle: alive, not attacking, not
					// being hit and not in an onstage sequence.
					if (pTarget != null && pNPCAnime.Dead == false
						&& pNPCAnime.lastAtk == null && pNPCAnime.lastHit == null
						&& pNPCAnime.IsOnStage == false && pNPCAnime.lastOnstage == null)
					{
						// Measured from the monster's root, whereas the friend path measures from
						// its own APControl.
						Vector3 _v_distance = _GetTargetPosition(pTarget) - transform.position;
						float dis = fAttackRange * fAttackRange;
						if(_v_distance.sqrMagnitude < dis)
						{
							FaceToTarget();
							_DoCasting();
						}
					}
				}
				else
				{
					// Casting
					fCastingTimePass += Time.deltaTime;
					// When the casting time elapses the queued pose fires; with a zero casting
					// time it fires on the next tick.
					if (fCastingTimePass >= fCastingCDTime)
					{
						_DoAction();
						bCasting = false;
					}
				}
			}
		}
	}

	void _UpdateAIState()
	{
		// Only monsters change state; each entry applies its effect once when its condition turns
		// true and reverts once when it turns false, with m_bDoing tracking which side it is on.
		if (vAIStateChange.Count == 0 || !pAttr.IsMonster)
			return;

		foreach (AIState _state in vAIStateChange)
		{
			// check
			bool _ret = _state.m_pAIStateEntry.CheckCondition(_ComputerHPRate(), _ComputerTargetDistance().magnitude, false);
			if (_ret)
			{
				// do
				if (_state.m_bDoing)
					continue;

				_state.m_bDoing = true;

				switch (_state.m_pAIStateEntry.m_iAttr)
				{
				case (int)CHAR_ATTR.eAttackSpeed:
					// Parameters are in units of 1/10000, so 15000 gives an attack speed factor of
					// 1.5.
					pNPCAnime.UpdateAtkSpeed(_state.m_pAIStateEntry.m_iParam * 0.0001f);
					// sfx
					if (_state.m_pAIStateEntry.m_bEffect && pAttr.HP > 0)
					{
						pNPCAnime.PlayMySFX("buff_mon", 2);
					}
					break;
				case (int)CHAR_ATTR.eMoveSpeed:
					// Move speed is the monster's base scale times the parameter, e.g. scale 1.2
					// and 5000 give 0.6.
					pNPCWalkAround.UpdateRealSpeed(pAttr.MonsterMoveScale * _state.m_pAIStateEntry.m_iParam * 0.0001f);
					// sfx
					if (_state.m_pAIStateEntry.m_bEffect && pAttr.HP > 0)
					{
						pNPCAnime.PlayMySFX("buff_mon", 2);
					}
					break;
				default:
					break;
				}
			}
			else
			{
				// undo
				if (_state.m_bDoing == false)
					continue;

				_state.m_bDoing = false;

				switch (_state.m_pAIStateEntry.m_iAttr)
				{
				case (int)CHAR_ATTR.eAttackSpeed:
					// Reverting restores attack speed factor 1.0 or the base move scale, not any
					// earlier buffed value.
					pNPCAnime.UpdateAtkSpeed(1.0f);
					break;
				case (int)CHAR_ATTR.eMoveSpeed:
					pNPCWalkAround.UpdateRealSpeed(pAttr.MonsterMoveScale);
					break;
				}
			}
		}
	}

	void _UpdateSummon()
	{
		if (pAISummonEntry == null)
			return;

		fSummonTime += Time.fixedDeltaTime;
		if (fSummonTime > pAISummonEntry.m_fTime)
		{
			// Subtracting keeps the overshoot, e.g. interval 5 and 5.02 elapsed leaves 0.02 toward
			// the next summon.
			fSummonTime -= pAISummonEntry.m_fTime;
			// summon
			if (pAISummonEntry.m_bInside)
			{
				// 获取中心当前位置
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI, pAISummonEntry.m_iNumber, transform.position);
			}
			else
			{
				// Not inside: the summon is requested with the origin as its position.
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI, pAISummonEntry.m_iNumber, Vector3.zero);
			}
		}
	}

	/// <summary>
	/// Returns false when the main controller, the AI entry or the character attributes cannot be
	/// found; with no object tagged main_control the table setup is skipped but behavior selection
	/// below still runs.
	/// </summary>
	public bool Init(int ai_id)
	{
		GameObject _mclObjs = GameObject.FindWithTag("main_control");
		if (_mclObjs)
		{
			pMainController = _mclObjs.GetComponent<MainController>();
			
			if (pMainController == null)
				return false;
			
			if(!CommonData.m_pAITable.m_mapEntry.ContainsKey(ai_id))
				return false;
			
			pAttr = GetComponent<CCharacterAttr>();
			if(pAttr == null)
				return false;

			pAIBehaviorTable	= CommonData.m_pAIBehaviorTable;
			pAIEntry			= CommonData.m_pAITable.m_mapEntry[ai_id];

			// cache ai state
			foreach (int id in pAIEntry.m_vAIStateID)
			{
                // State IDs missing from the state table are skipped silently.
                if (CommonData.m_pAIStateTable.m_mapEntry.ContainsKey(id))
				{
					AIState _state = new AIState();
					_state.m_pAIStateEntry = CommonData.m_pAIStateTable.m_mapEntry[id];
					vAIStateChange.Add(_state);
				}
			}

			// A summon ID of 0 or less means the AI summons nothing.
			if (pAIEntry.m_iSummonID > 0 && CommonData.m_pAISummonTable.m_mapEntry.ContainsKey(pAIEntry.m_iSummonID))
			{
				pAISummonEntry = CommonData.m_pAISummonTable.m_mapEntry[pAIEntry.m_iSummonID];
			}
		}

		// Monsters use NPCAnimation and NPCWalkAround; friends use WalkAround and
		// SuperCharAnimation instead.
		if (!pAttr.IsFriend)
		{
			pNPCAnime		= GetComponent<NPCAnimation>();
			pNPCWalkAround 	= GetComponent<NPCWalkAround>();
		}
		
		// 找到有效的行为
		_ChangeAIBehavior(true);
		return true;
	}

	/// <summary>
	/// Re-points the walker at the current target without changing walk mode, refreshing
	/// pTargetAttr on the way.
	/// </summary>
	void FaceToTarget()
	{
		if(pTarget)
		{
			pTargetAttr = pTarget.GetComponent<CCharacterAttr>();
			if (pAttr.IsFriend)
			{ 
				if (GetWalkAround)
				{ 
					GetWalkAround.ChangeTarget(pTarget);
				}
			}
			else
			{
				pNPCWalkAround.ChangeTarget(pTarget);
			}
		}
	}
	
	/// <summary>
	/// Monsters: with a living friend, 70% of the time the player; otherwise whichever of player
	/// and friend is nearer, ties going to the player. Friends: the first living corpse-tagged
	/// object within search range, else the player.
	/// </summary>
	void LockTarget()
	{
		if (pAttr.IsMonster)
		{
			if (Friend && pMainController.GetFriend().HP > 0)
			{
				if (UnityEngine.Random.value < 0.7f)
				{
					_SetTarget(Player, 0);
				}
				else
				{
					// 注意敌我双方的距离
					float mag_friend = (_GetTargetPosition(Friend) - transform.position).sqrMagnitude;
					float mag_player = (_GetTargetPosition(Player) - transform.position).sqrMagnitude;
					if (mag_player <= mag_friend)
					{
						_SetTarget(Player, 0);
					}
					else
					{
						_SetTarget(Friend, 0);
					}
				}
			}
			else
			{
				_SetTarget(Player, 0);
			}
		}
		else if (pAttr.IsFriend)
		{
			GameObject[] corpses = GameObject.FindGameObjectsWithTag("corpse");

			// look for back awake state
			float search_range = CommonData.m_pMiscTable.m_mapEntry[10003].m_Params[1] * 0.0001f;
			fComeBackDistance = CommonData.m_pMiscTable.m_mapEntry[10003].m_Params[3] * 0.0001f;


			Vector3 _pos = transform.position;
			foreach (GameObject corpse in corpses)
			{
				CCharacterAttr _attr = corpse.GetComponent<CCharacterAttr>();
				if (_attr == null || _attr.HP == 0)
				{
					continue;
				}
				
				Vector3 _dis = _GetTargetPosition(corpse) - _pos;
				if (_dis.magnitude < search_range)
				{
					_SetTarget(corpse, 0);
					return;
				}
			}

			// No corpse in range: follow the player using walk mode 1.
			_SetTarget(Player, 1);
		}
	}

	public void RelockTarget()
	{
		LockTarget();
	}
		
	/// <summary>
	/// Walk mode is applied only to friends; a monster's walker receives just the target.
	/// </summary>
	void _SetTarget(GameObject target, int walk_mode)
	{
		pTarget = target;
		if(pTarget)
		{
			pTargetAttr = pTarget.GetComponent<CCharacterAttr>();
			if (pAttr.IsFriend)
			{ 
				if (GetWalkAround)
				{ 
					GetWalkAround.ChangeTarget(pTarget);
					GetWalkAround.SetWalkMode(walk_mode);
				}
			}
			else
			{
				pNPCWalkAround.ChangeTarget(pTarget);
			}
		}
	}
	
	void CancelAIBehavior()
	{
		// 进入CD时间
		_StartCDTime();
	}
	
	// 找到满足条件的行为
	void _ChangeAIBehavior(bool first)
	{
		// Clears cooldown, idle timer and action progress before searching, so a reselection
		// always starts a behavior from its first pose.
		bCDTime			= false;
		fCDTimePass 	= 0;
		fAIExecuteTime	= 0;
		iCurrentAction	= 0;
		pCurrentBehavior= null;

		// List order is priority: the first behavior whose condition passes wins.
		foreach (int id in pAIEntry.m_vBehavior)
		{
			if (!pAIBehaviorTable.m_mapEntry.ContainsKey(id))
				continue;

			AIBehaviorEntry _abe = pAIBehaviorTable.m_mapEntry[id];
			
			if(_abe.CheckCondition(_ComputerHPRate(),_ComputerTargetDistance().magnitude, first))
			{
				pCurrentBehavior = _abe;
				break;
			}
		}
		
		// 如果AI表里无效的行为,那么使用默认的行为
		if (pCurrentBehavior == null)
		{
			// Fallback default behavior; it may itself be null, hence the check below.
			pCurrentBehavior = pAIBehaviorTable.m_pNullAI;
		}
			
		// 如果找到合法的行为
		if(pCurrentBehavior != null)
		{
			// 计算AI切换时间
			fTotalCDTime 		= pAIEntry.m_fWaitTime + pCurrentBehavior.m_fCDTime;
			
			// 从第一步开始执行
			iCurrentAction	= 0;
			
			// 切换攻击距离
			if (pCurrentBehavior.m_vAction.Count > 0)
				_ComputerAttackRange();
			else
				fAttackRange = 1.0f;

			if(pAttr.IsFriend)
			{
				if (GetWalkAround)
					GetWalkAround.SetAttackRange(fAttackRange);

				// The target is relocked on every reselection, after the attack range has been
				// pushed to the walker.
				LockTarget();
			}
			else
			{
				pNPCWalkAround.SetAttackRange(fAttackRange);
				
				LockTarget();
			}
		}
	}
	
	void _StartCDTime()
	{
		// Selects a behavior first when none is active; that selection clears bCDTime, so the
		// cooldown flag is raised afterwards.
		if(pCurrentBehavior == null)
		{
			_ChangeAIBehavior(false);
		}
		
		bCDTime			= true;
		fCDTimePass		= 0;

		iCurrentAction	= pCurrentBehavior.m_vAction.Count;
		
		// Retreat: if the target is within m_fGoBack, back away by that distance, e.g. 2.0 with
		// the target 1.5 away compares 2.25 < 4 and retreats.
		if(pCurrentBehavior.m_fGoBack > 0 && pTarget)
		{
			if ((_GetTargetPosition(pTarget) - transform.position).sqrMagnitude < pCurrentBehavior.m_fGoBack * pCurrentBehavior.m_fGoBack)
			{
				if (pAttr.IsFriend)
				{
					if (GetWalkAround)
					{					
						GetWalkAround.FayAwayTarget(pCurrentBehavior.m_fGoBack);
					}
				}
				else
				{
					pNPCWalkAround.FayAwayTarget(pCurrentBehavior.m_fGoBack);
				}
			}

		}
	}

	// 蓄力
	void CancelCasting()
	{
		// Ends an active cast and releases the movement and facing freeze that _DoCasting set.
		if (bCasting)
		{
			bCasting = false;
			SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
			SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Friends never cast. Without a pose-rate entry it returns with bCasting set and a zero
	/// casting time, so the pose fires on the next tick without freezing.
	/// </summary>
	void _DoCasting()
	{
		if(pCurrentBehavior == null)
			return;

		if (pAttr.IsFriend)
			return;

		bCasting = true;

		fCastingTimePass = 0;
		fCastingCDTime	 = 0;

		if (iCurrentAction < pCurrentBehavior.m_vAction.Count)
		{
			int pose_id = pCurrentBehavior.m_vAction[iCurrentAction];
			string pose = CommonData.m_pMonsterPoseTable.GetPoseName(pose_id, pNPCAnime.iWeaponType);
            if (!CommonData.m_pPoseRateTable.m_mapEntry.ContainsKey(pose))
                return;
            CPoseRateEntry entry = CommonData.m_pPoseRateTable.m_mapEntry[pose];
            if (entry.m_sSound != string.Empty)
            {
				pNPCAnime.PlayMySound(entry.m_sSound);
            }
			if (entry.m_sSFX != string.Empty)
			{
				pNPCAnime.PlayMySFX(entry.m_sSFX, entry.m_fCastingTime);
            }
            fCastingCDTime = entry.m_fCastingTime;

			// Movement and facing stay frozen until _DoAction fires the pose or CancelCasting
			// runs.
			SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
			SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
		}
	}

	void _DoAction()
	{
		if(pCurrentBehavior == null)
			return;

		// friend
		if (pAttr.IsFriend)
		{ 
			// No actions while the friend is mid-transformation or just after one.
			if((pCharAnime && pCharAnime.lastChange) || (pCharAnime && pCharAnime.lastAfterChange))
				return;

			if (iCurrentAction >= pCurrentBehavior.m_vAction.Count)
			{
				if (pCharAnime && !pCharAnime.IsAnimationPlaying())
					_StartCDTime();
			}
			else
			{
				int pose_id = pCurrentBehavior.m_vAction[iCurrentAction];
			
				// A skill pose uses exactly one action slot and triggers the skill instead of a
				// normal attack.
				if (pCharAnime && pCharAnime.IsSkill(pose_id))
				{
	                if (pCharController)
	                {
	                    pCharController.ShowDragSkill();
	                }
					SendMessage("DidAttakSkill", SendMessageOptions.DontRequireReceiver);

					iCurrentAction++;
					return;
				}

				pCharAnime = GetComponent<SuperCharAnimation>();
				// Continue the combo while the animation's attack sequence has not fallen behind,
				// then adopt the animation's current step as progress.
				if (pCharAnime && pCharAnime.atkSeq >= iCurrentAction)
				{
					if (pCharController)
					{
						pCharController.ShowDragAtk();
					}
					SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
					iCurrentAction = pCharAnime.atkSeqNow;
				}
				else if (pCharAnime != null && pCharAnime.atkSeq == 0 && iCurrentAction > 0)
				{
					// The combo reset to 0 after it had started, so the behavior ends early.
					_StartCDTime();
				}
			}
		}
		else
		// monster
		{ 
			if (iCurrentAction >= pCurrentBehavior.m_vAction.Count)
			{
				_StartCDTime();
			}
			else
			{
				// Release the casting freeze before the attack pose is sent.
				SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
				SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);

				int pose_id = pCurrentBehavior.m_vAction[iCurrentAction];
				SendMessage("OnAttack", pose_id, SendMessageOptions.DontRequireReceiver);
				iCurrentAction++;
			
				if (iCurrentAction < pCurrentBehavior.m_vAction.Count)
				{
					// The range is recomputed for the next pose, so the next cast waits until the
					// target is within that pose's reach.
					_ComputerAttackRange();
				}
			}
		}
	}
	
	/// <summary>
	/// Resolves the pose name from the friend's human (by sex) or robot table, or the monster
	/// table, then scales its base range; e.g. 2.0 × 1.0 × 0.8 = 1.6, while a product of 20 is
	/// clamped to 10.
	/// </summary>
	void _ComputerAttackRange()
	{
		string pose_name = string.Empty;
		int weapon_type = 1;
		
		if (pAttr.IsFriend)
		{ 
			CNPCPlayer friend = pMainController.GetFriend();
			weapon_type		  = friend.GetCurrentWeaponType();
			if (friend)
			{ 
				if (friend.IsHumanMode)
				{ 
					if (friend.SEX == 0)
						pose_name = CommonData.m_pBoyPoseTable.GetPoseName(pCurrentBehavior.m_vAction[iCurrentAction], weapon_type);
					else if (friend.SEX == CommonData.GENDER_FEMALE)
						pose_name = CommonData.m_pGirlPoseTable.GetPoseName(pCurrentBehavior.m_vAction[iCurrentAction], weapon_type);
				}
				else if (friend.IsRobotMode)
				{
					pose_name = CommonData.m_pRobotPoseTable.GetPoseName(pCurrentBehavior.m_vAction[iCurrentAction], weapon_type);
				}
			}			
		}
		else
		{
			weapon_type = pNPCAnime.iWeaponType;
			pose_name = CommonData.m_pMonsterPoseTable.GetPoseName(pCurrentBehavior.m_vAction[iCurrentAction], weapon_type);
		}

		fAttackRange = AnimationManager.GetPoseAttackRange(pose_name) * pAttr.MonsterAttackRangeScale * pCurrentBehavior.m_fAttackRangeParam;
		fAttackRange = Mathf.Clamp(fAttackRange, 0.1f, 10.0f);
	}
	
	int _ComputerHPRate()
	{
		// Integer percentage, truncated: 37 HP of 120 gives 30.
		return (int)((float)pAttr.HP / (float)pAttr.MaxHP * 100.0f);
	}
	
	Vector3 _ComputerTargetDistance()
	{
		Vector3 _v_distance = Vector3.zero;
		
		if(pTarget)
		{
			// pCharAnime is assigned only in the friend path of _DoAction, so until then, and
			// always for monsters, the root position is the origin.
			Vector3 _v_position = Vector3.zero;
			
			if (pCharAnime && pCharAnime.APControl)
				_v_position = pCharAnime.APControl.position;
			else
				_v_position = transform.position;
			
			_v_distance = _GetTargetPosition(pTarget) - _v_position;
		}
		return _v_distance;
	}
	
	// Check anim in frame event range.
	bool CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		Transform tc = transform;
		if(type == 10)
		{
			float offsetForward = fp1;
			float offsetRight   = fp2;
			float anglex        = fp3;
			float angleRan      = fp4;
			float dis           = fp5 * pAttr.MonsterAttackRangeScale;
			
			if(angleRan == 0 || angleRan == 360)
				angleRan = 180;
			angleRan*= 0.5f;

			Vector3 _v_pos = tc.position;
			_v_pos += transform.forward * offsetForward;
			_v_pos += transform.right   * offsetRight;

			Vector3 v_disVector = positionTarget - _v_pos;
			if(v_disVector.magnitude < dis)
			{
				Vector3 v_dis = v_disVector.normalized;
				
				float angle = Mathf.Acos(Vector3.Dot(v_dis, transform.forward)) * Mathf.Rad2Deg;
				float angle_x = angle;
				
				Vector3 tran = transform.right * -1;
				
				float angle2 = Mathf.Acos(Vector3.Dot(v_dis, tran)) * Mathf.Rad2Deg;
				float angle3 = Mathf.Acos(Vector3.Dot(v_dis, transform.right)) * Mathf.Rad2Deg;
				
				// Target on the left side: the angle is mirrored so angles run 0–360 clockwise
				// from forward, right side 0–180.
				if (angle2 < angle3)
				{
					angle_x = 360 - angle_x;
				}
				
				// Sector spans fp3 to fp3+fp4; past 360 it wraps, e.g. fp3 300 and fp4 120 accept
				// at least 300 or at most 60.
				if (fp3 + fp4 <= 360.0f)
				{ 
					if (angle_x >= fp3 && angle_x <= fp3 + fp4)
					{
						return true;
					}
				}
				else
				{ 
					if (angle_x >= fp3 || angle_x <= fp4 - (360 - fp3))
					{
						return true;
					}
				}				
			}
		}
		else if(type == 11)
		{
			float offsetForward = fp1;
			float offsetRight   = fp2;
			float offsetWidth   = fp3;
			float offsetLenght  = fp4;
			float dis	        = fp5 * pAttr.MonsterAttackRangeScale;
			
			// A zero width defaults to 0.3, so the target must lie within 0.15 sideways.
			if(offsetWidth == 0)
				offsetWidth = 0.3f;
			
			Vector3 _v_pos = tc.position;
			_v_pos += transform.forward * offsetForward;
			_v_pos += transform.right   * offsetRight;
			
			Vector3 v_disVector = positionTarget - _v_pos;
			Vector3 projectionForward = Vector3.Project(v_disVector, transform.forward);
			float mforward = projectionForward.magnitude;
			Vector3 projectionRight = Vector3.Project(v_disVector, transform.right);
			float mright = projectionRight.magnitude;
			
			Vector2 dir = new Vector2(transform.forward.x, transform.forward.z);
			Vector2 target = new Vector2(v_disVector.x, v_disVector.z);
			// Positive dot on the horizontal plane keeps only targets in front; projection
			// magnitudes alone cannot tell front from back.
			float v = Vector2.Dot(dir, target);
				
			if(mright < offsetWidth * 0.5f && mforward < dis && v > 0)
			{
				return true;
			}
		}
		return false;
	}

 	// 攻击事件
 	void OnAttackFlush(AnimationEvent evt)
 	{ 
		// 攻击NPC
		if (pAttr.IsMonster)
		{
			// A monster's attack frame is tested against both friend and player; others hit only
			// their current target.
			_AttackFlush(evt, Friend);
			_AttackFlush(evt, Player);
		}
		else
		{
			_AttackFlush(evt, pTarget);
		}

		// An event with IP5 equal to 1 also makes this character kill itself after the hits.
		BscFrameData is_data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		if (is_data.IP5 == 1)
		{
			SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnHitWithEvent(AnimationEvent evt)
	{
	}

	/// <summary>
	/// A real hurt interrupts any cast and switches behavior at once; hurts during cooldown are
	/// ignored.
	/// </summary>
	void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		if (bCDTime)	// cannot be hurt
			return;

		if (hurt_info == null || !hurt_info.m_bHurt)
			return;

		CancelCasting();

		_ChangeAIBehavior(false);
	}

	/// <summary>
	/// Frame events with IP1 above 9 carry a range shape to test; lower values hit the target
	/// unconditionally. Returns whether a hit was attempted.
	/// </summary>
	bool _AttackFlush(AnimationEvent evt, GameObject target)
	{
		if (target)
		{ 
			bool _effect = true;
			BscFrameData _animation = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
			if (_animation.IP1 > 9)	// range
			{
				_effect = CheckInRange(_GetTargetPosition(target), _animation.IP1, _animation.FP1, _animation.FP2, _animation.FP3, _animation.FP4, _animation.FP5);
			}
			if (_effect == true)
			{
				_ExecuteHit(target, evt);
			}

			return _effect;
		}
		return false;
	}

	/// <summary>
	/// Skips invincible, attribute-less or already dead targets. Super armor still takes damage but
	/// suppresses the hurt reaction; damage is sent before the hit and hurt events.
	/// </summary>
	void _ExecuteHit(GameObject target, AnimationEvent evt)
	{
		if (target == null)
			return;

		SuperCharController target_controller = target.GetComponent<SuperCharController>();
		if (target_controller && target_controller.IsInvincible())
		{
			return;
		}
		
		CCharacterAttr attacker 		= pAttr;
		CCharacterAttr _target_attribute = target.GetComponent<CCharacterAttr>();
		
		if (_target_attribute == null)
			return;

		// already dead
		if (_target_attribute.HP <= 0)
			return;

		int _damage = FightingFomula.ComputerDamage(evt.stringParameter, attacker, _target_attribute);
		CHurtInfo _hurt_pose = FightingFomula.ComputerHurtPose(evt.stringParameter, _target_attribute, attacker, false);
		_hurt_pose.m_AttackerPos	= transform.position;

		if (target_controller && target_controller.IsSuperArmor())
			_hurt_pose.m_bHurt = false;

		target.SendMessage("OnApplyDamage", _damage, SendMessageOptions.DontRequireReceiver);

		target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnHurtWithEvent", _hurt_pose, SendMessageOptions.DontRequireReceiver);
	}
}
