/*
 * Animates a scene entity that can attack, be hit and die, with clip names taken from the monster
 * pose table for iWeaponType; a weapon type of 0 skips all clip work, though OnDead still destroys
 * the object. Other components drive it by message: OnAttack plays the attack clip into lastAtk,
 * OnHurtWithEvent plays the hit clip, and OnDead plays the dead clip into lastDead before
 * destruction after fDeadTime. Being hit sends OnTrigger, and attack-clip events are forwarded as
 * OnAttackFlush, which lets the trigger scripts on the same object react. Start also finds the
 * Main Camera's SmoothFollow for CameraShake.
 */
using UnityEngine;

// 場景動畫物件

public class SceneEntityAnimation : AnimationHandler
{
	// 場景上的攝影機相關物件
	private GameObject cameraObj;
	private SmoothFollow cameraContorller;
	// 角色姿態
	private string anim_wait = string.Empty, anim_wait_dead = string.Empty;
	private string anim_hit  = string.Empty, anim_dead = string.Empty, anim_atk = string.Empty;
	// 角色武器類型
	public int iWeaponType = 30;
	// 角色死掉
	private bool bDead = false;
	public bool Dead { get { return bDead; } }
	// 死掉離開場景時間
	public float fDeadTime = 2.0f;
	// 攻擊動畫參考
	public AnimationState lastAtk = null;
	// 死亡動畫參考
	public AnimationState lastDead = null;

	// ---

	private void Awake()
	{
		// Names are resolved here already so messages arriving before Start find them; Start
		// resolves them again.
		ResetAnimation();
	}

	// ---

	private void Start()
	{
		// 角色動作
		ResetAnimation();

		// 角色參數
		InitAttr();

		// 設定特效
		InitSFX();
		InitSound();

		// 場景上的攝影機
		{
			cameraObj = GameObject.Find("Main Camera");
			if (cameraObj)
			{
				cameraContorller = cameraObj.GetComponent<SmoothFollow>();
			}
		}
	}

	private void ResetAnimation()
	{
		// 沒有武器的角色
		if (iWeaponType == 0)
		{
			return;
		}

		// 角色動作
		anim_wait = CommonData.m_pMonsterPoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
		anim_wait_dead = CommonData.m_pMonsterPoseTable.GetPoseName(2, iWeaponType);
		anim_hit  = CommonData.m_pMonsterPoseTable.GetPoseName(201, iWeaponType);
		anim_dead = CommonData.m_pMonsterPoseTable.GetPoseName(202, iWeaponType);
		anim_atk  = CommonData.m_pMonsterPoseTable.GetPoseName(301, iWeaponType);
		// Only the attack clip is registered with AnimationManager for its frame events.
		AnimationManager.InitAnimationEvent(anim_atk, animation);

		// 預設姿態
		if (anim_hit != string.Empty) SetAnimationState(anim_hit, 1, WrapMode.Once, false);
		if (anim_dead != string.Empty) SetAnimationState(anim_dead, 1, WrapMode.Once, false);
		if (anim_atk != string.Empty) SetAnimationState(anim_atk, 1, WrapMode.Once, false);
	}

	private void InitAttr()
	{
		CCharacterAttr pAttr = GetComponent<CCharacterAttr>();
		if (pAttr != null)
		{
			pAttr.SetAttr(2, 3);
		}
	}

	private void Update()
	{
		// 沒有武器的角色
		if (iWeaponType == 0)
		{
			return;
		}

		// 不同狀況的待機
		if (bDead)
		{
			// 待機狀態
			if (anim_wait_dead != string.Empty) animation.CrossFade(anim_wait_dead);
		}
		else
		{
			// 待機姿勢
			animation.CrossFade(anim_wait);
		}
	}

	private void OnHitWithEvent(AnimationEvent evt)
	{
		// 啟動 trigger
		SendMessage("OnTrigger", SendMessageOptions.DontRequireReceiver);
		return;
	}

	private void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		// 死亡或是沒有被打到
		if (bDead || hurt_info == null || !hurt_info.m_bHurt) return;

		// 沒有武器的角色
		if (iWeaponType == 0)
		{
			return;
		}

		// 被打到的動作
		if (anim_hit != string.Empty) animation.CrossFadeQueued(anim_hit, 0.0f, QueueMode.PlayNow);

		return;
	}

	/// <summary>
	/// Runs once: repeat messages, which SceneEntitySupportTrigger keeps sending after its timer
	/// expires, return on bDead. Destruction happens whatever the weapon type.
	/// </summary>
	private void OnDead()
	{
		// 是否已經死掉過
		if (bDead) return;

		// 死亡動作
		if (lastDead == null)
		{
			// 設定已經死掉
			bDead = true;

			// 沒有武器的角色
			if (iWeaponType != 0)
			{
				// lastDead stays null for weapon type 0 or an empty dead pose.
				if (anim_dead != string.Empty) lastDead = animation.CrossFadeQueued(anim_dead, 0.3f, QueueMode.PlayNow);
			}

			// 離開場景
			UnityEngine.Object.Destroy(this.gameObject, fDeadTime);
		}

		return;
	}

	/// <summary>
	/// The attack clip interrupts whatever plays, and its state is kept in lastAtk, which the
	/// damage and support triggers test before starting another attack.
	/// </summary>
	private void OnAttack(int pose_id)
	{
		// 死亡的角色
		if (bDead) return;

		// 沒有武器的角色
		if (iWeaponType == 0)
		{
			return;
		}

		// 播放攻擊動畫
		lastAtk = animation.CrossFadeQueued(anim_atk, 0.0f, QueueMode.PlayNow);
	}

	private void OnEventAttackPoint(AnimationEvent evt)
	{
		// Forwards the event to OnAttackFlush on sibling trigger components, which run the range
		// checks and damage.
		SendMessage("OnAttackFlush", evt, SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackSkill()
	{
	}

	private void OnEventAttack(AnimationEvent evt)
	{
		SendMessage("OnAttackFlush", evt, SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackLast()
	{
	}

	private void OnEventAttackSound(AnimationEvent evt)
	{
		BscFrameData pData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		this.PlayMySound(pData.SP2);
		return;
	}

	private void OnEventAttackLockMove()
	{
		SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackUnLockMove()
	{
		SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackLockFace()
	{
		SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackUnLockFace()
	{
		SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
	}

	private void OnEventAttackNext()
	{
	}

	private void OnEventCameraShake(AnimationEvent evt)
	{
		BscFrameData pData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		// The frame data's IP1 and FP1 to FP5 become the shake mode, fade-in, duration, fade-out,
		// amplitude and frequency.
		this.CameraShake(pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5);
		return;
	}

	// ---

	/// <summary>
	/// 攝影機震動
	/// </summary>
	public void CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
	{
		// Skipped when no Main Camera or no SmoothFollow was found in Start.
		if (cameraObj && cameraContorller) cameraContorller.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
		return;
	}
}
