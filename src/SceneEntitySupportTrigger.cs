/*
 * A helper entity that, once armed by an OnTrigger message, attacks corpse-tagged objects within
 * fAttackRange and leaves after fKillSelfTimer seconds. On each armed FixedUpdate, while no attack
 * or death clip is referenced, it turns toward each corpse in range and sends OnAttack to
 * SceneEntityAnimation. The attack clip's events come back as OnAttackFlush, which damages every
 * corpse in range through the shared formulas.
 */
using UnityEngine;

// 場景設定件動作

// ---

public class SceneEntitySupportTrigger : MonoBehaviour
{
	// 場景繪製角色動畫
	private SceneEntityAnimation pSceneAnimation;
	// 角色屬性
	private CCharacterAttr charAttr;
	// 攻擊動畫
	public int iAttack;
	// 攻擊範圍
	public float fAttackRange = 0.5f;
	// 執行動作
	private bool bTrigger = false;
	// 一段時間之後會離開
	public float fKillSelfTimer = 15.0f;

	// ---

	private void Start()
	{
		this.pSceneAnimation = gameObject.GetComponent(typeof(SceneEntityAnimation)) as SceneEntityAnimation;
		this.charAttr = gameObject.GetComponent(typeof(CCharacterAttr)) as CCharacterAttr;
		// iAttack is stored only when a CCharacterAttr exists; _ExecuteHit passes that same
		// CCharacterAttr to the damage formula as the attacker.
		if (charAttr) charAttr.SetAttr(17, iAttack);
	}

	private void Update()
	{
	}

	private void FixedUpdate()
	{
		if (bTrigger)
		{
			// Attacks only while SceneEntityAnimation, required on this object, holds neither an
			// attack nor a dead clip state.
			if (!this.pSceneAnimation.lastAtk && !this.pSceneAnimation.lastDead)
			{
				// 雜魚
				GameObject [] monsters = GameObject.FindGameObjectsWithTag("corpse");
				foreach (GameObject pTarget in monsters)
				{
					// 檢查範圍
					if (pTarget.transform)
					{
						Vector3 direction = pTarget.transform.position - this.transform.position;
						if (direction.magnitude < fAttackRange)
						{
							direction.y = 0.0f;
							// Facing is flattened to the ground plane; the zero check skips a
							// corpse standing straight above or below.
							if (direction != Vector3.zero) this.transform.forward = direction;
							// Sent for every corpse in range, so the last one in the array decides
							// the facing.
							this.SendMessage("OnAttack", 0, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}

			// 表現一段時間之後會離開
			fKillSelfTimer -= Time.deltaTime;
			if (fKillSelfTimer <= 0.0f)
			{
				// Sent on every fixed step after the timer runs out; SceneEntityAnimation.OnDead
				// returns early after the first.
				SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnTrigger()
	{
		if (!bTrigger)
		{
			bTrigger = true;
		}
	}

	private void OnAttackFlush(AnimationEvent evt)
	{
		// 雜魚
		GameObject [] monsters = GameObject.FindGameObjectsWithTag("corpse");
		foreach (GameObject pTarget in monsters)
		{
			// 檢查範圍
			if (pTarget.transform)
			{
				Vector3 direction = pTarget.transform.position - this.transform.position;
				if (direction.magnitude < fAttackRange)
				{
					this._ExecuteHit(pTarget, evt);
				}
			}
		}
	}

	private bool _AttackFlush(AnimationEvent evt, GameObject target)
	{
		if (target)
		{
			// Unlike OnAttackFlush, no range check is made here.
			this._ExecuteHit(target, evt);
		}

		return false;
	}

	private void _ExecuteHit(GameObject target, AnimationEvent evt)
	{
		if (target == null)
		{
			return;
		}

		// 無敵的狀態，不會受傷
		SuperCharController charController = target.GetComponent<SuperCharController>();
		if (charController && charController.IsInvincible())
		{
			return;
		}

		// 角色參數
		CCharacterAttr pSrcAttr = charAttr;
		CCharacterAttr pDstAttr = target.GetComponent<CCharacterAttr>();
		if (pDstAttr == null)
		{
			return;
		}

		// 不能被攻擊的角色
		if (pDstAttr.HP <= 0)
		{
			return;
		}

		// 扣血
		int damage = FightingFomula.ComputerDamage(evt.stringParameter, pSrcAttr, pDstAttr);
		// 計算受傷動作
		CHurtInfo hurt_info = FightingFomula.ComputerHurtPose(evt.stringParameter, pDstAttr, pSrcAttr, false);
		hurt_info.m_AttackerPos = this.transform.position;
		// 是否可以被攻擊打到
		if (charController && charController.IsSuperArmor())
		{
			hurt_info.m_bHurt = false;
		}

		// 送出訊息 - 扣血
		target.SendMessage("OnApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
		// 送出訊息 - HIT animation
		target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
		// 送出訊息 - HURT animation
		target.SendMessage("OnHurtWithEvent", hurt_info, SendMessageOptions.DontRequireReceiver);
	}
}
