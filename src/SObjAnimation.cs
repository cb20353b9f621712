/*
 * Drives a scene object that can be hit and destroyed, using clips from its pose table entries.
 * Start resolves pose names for iWeaponType and makes the hit and dead clips play once. Update
 * then cross-fades every frame to the idle, dead-idle or queued entrance clip, and keeps hitSFX
 * above the object. Damage arrives as messages: OnHurtWithEvent plays the hit clip, and OnDead
 * marks the object dead, disables its collider, reports the drop and its index to the main
 * controllers, then destroys it after fDeadTime. GetOnstageAnimeTime reports the real clip length
 * only after Onstage has run and one Update pass has followed.
 */
using UnityEngine;

// 設定場景物件的動作


// =============== class SObjAnimation : AnimationHandler =====
// 控制靜態的場景物件

public class SObjAnimation : AnimationHandler
{
	// 主程式
	private MainController controlleMain;
	// 銷毀控制器相關參數
	public int m_iIndexNumber = -1;
	/// <summary>
	/// Both controllers come from the main_control object in Start; if that object is missing they
	/// stay null and OnDead skips the drop and index reports.
	/// </summary>
	private DestroyController controllerDestroy;
	// 角色姿態
	private string anim_wait = string.Empty, anim_wait_dead = string.Empty;
	private string anim_hit  = string.Empty, anim_dead = string.Empty;
	private string anim_op   = string.Empty;
	// 角色武器類型
	public int iWeaponType = 17;
	// 角色死掉
	private bool bDead = false;
	public bool Dead { get { return bDead; } }
	// 角色登場
	private bool bOnstage = false;
	// 死掉離開場景時間
	public float fDeadTime = 2.0f;
	// HIT特效
	public GameObject hitSFX = null;
	// 登場動作
	private AnimationState lastOnstage = null;

	// ---

	private void Start()
	{
		// 相關參數
		GameObject objMain = GameObject.FindGameObjectWithTag("main_control");
		if (objMain)
		{
			controlleMain = objMain.GetComponent<MainController>();
			controllerDestroy = objMain.GetComponent<DestroyController>();
		}

		// 角色動作
		anim_wait = CommonData.m_pMonsterPoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
		anim_wait_dead = CommonData.m_pMonsterPoseTable.GetPoseName(2, iWeaponType);
		anim_hit  = CommonData.m_pMonsterPoseTable.GetPoseName(201, iWeaponType);
		anim_dead = CommonData.m_pMonsterPoseTable.GetPoseName(202, iWeaponType);
		anim_op   = CommonData.m_pMonsterPoseTable.GetPoseName(901, iWeaponType);
		AnimationManager.InitAnimationEvent(anim_hit, animation);
		AnimationManager.InitAnimationEvent(anim_dead, animation);

		// 預設姿態
		animation.wrapMode = WrapMode.Loop;
		// Hit and dead clips are set to play once, while the Loop mode set above stays the default
		// for the idle clips.
		if (anim_hit != string.Empty) SetAnimationState(anim_hit, 1, WrapMode.Once, false);
		if (anim_dead != string.Empty) SetAnimationState(anim_dead, 1, WrapMode.Once, false);

		// 設定特效
		InitSFX();
		InitSound();
	}

	private void Update()
	{
		// 不同狀況的待機
		if (bDead)
		{
			// 待機狀態
			if (anim_wait_dead != string.Empty) animation.CrossFade(anim_wait_dead);
		}
		else if (bOnstage)
		{
			// 播放登場動畫
			lastOnstage = animation.CrossFadeQueued(anim_op);
			// Cleared at once so the entrance clip is queued only once per Onstage call.
			bOnstage = false;
		}
		else
		{
			// 待機狀態
			if (animation[anim_wait] != null) animation.CrossFade(anim_wait);
		}

		// HIT 特效
		if (hitSFX)
		{
			hitSFX.transform.position = this.transform.position;
			// Re-anchored every frame, 0.6 units above the object.
			hitSFX.transform.position += new Vector3(0.0f, 0.6f, 0.0f);
		}
	}

	// ---

	// 登場
	public void Onstage()
	{
		// Only raises the flag; the clip is queued on the next Update. Without an entrance pose
		// the call does nothing.
		if (anim_op != string.Empty) bOnstage = true;
		return;
	}
	// 取登場動畫長度
	public float GetOnstageAnimeTime()
	{
		if (lastOnstage) return lastOnstage.length;
		return 1.5f;
	}

	// ---

	private void OnHitWithEvent(AnimationEvent evt)
	{
		OnEventHitSFX(evt);
		return;
	}

	private void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		// 死亡或是沒有被打到
		if (bDead || hurt_info == null || !hurt_info.m_bHurt) return;

		// 被打到的動作
		if (anim_hit != string.Empty) animation.CrossFadeQueued(anim_hit, 0.1f, QueueMode.PlayNow);

		return;
	}

	private void OnDead()
	{
		// Set first so later hits are ignored and Update switches to the dead idle pose.
		bDead = true;

		DestroySFX(this.transform);
		if (anim_dead != string.Empty) animation.CrossFadeQueued(anim_dead, 0.3f, QueueMode.PlayNow);

		// 寶箱打開
		if (this.gameObject.name.IndexOf("sobj001") >= 0) this.PlayMySFX("box_open", 3.0f);

		// Disable 碰撞
		Collider collider = this.GetComponent<Collider>();
		if (collider) collider.enabled = false;

		// 送出死掉訊息
		if (controlleMain && !controlleMain.IsTutorial()) controlleMain.SceneObjectDrop(this.name, this.transform.position);

		// 紀錄 IndexNumber
		if (controllerDestroy) controllerDestroy.ObjectDead(m_iIndexNumber);

		// 離開場景
		GameObject.Destroy(this.gameObject, fDeadTime);
		return;
	}

	private void OnEventAttackPoint(AnimationEvent evt)
	{
	}

	private void OnEventAttackSkill()
	{
	}

	private void OnEventAttack(AnimationEvent evt)
	{
	}

	private void OnEventAttackLast()
	{
	}

	private void OnEventAttackSound(AnimationEvent evt)
	{
		// Frame data is looked up by the event's string, time and int, and its SP2 field names the
		// sound to play.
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
		return;
	}
}

// ---
