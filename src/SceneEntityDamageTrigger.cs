/*
 * A damage zone that arms itself when the player comes within MonsterAttackRangeScale while
 * SceneEntityAnimation holds no attack clip state. Once armed, Update counts down fDelayTime, and
 * OnActive hits the player and friend if they are in range, then plays the effect and sound. With
 * bOnce set it fires a single time, hides the mesh and sends OnDead; otherwise it keeps firing.
 * Hits use the shared damage and hurt-pose formulas and reach the target as damage, hit and hurt
 * messages.
 */
using UnityEngine;

// 場景設定件動作

// ---

public class SceneEntityDamageTrigger : MonoBehaviour
{
	// 相關參數
	private MainController pMainController;
	private GameObject Player
	{
		get
		{
			return pMainController.GetPlayer().Model;
		}
	}
	private GameObject Friend
	{
		get
		{
			if (!pFriend && pMainController.GetFriend() != null)
			{
				pFriend = pMainController.GetFriend().Model;
			}

			return pFriend;
		}
	}
	// 場景繪製角色動畫
	private SceneEntityAnimation pSceneAnimation;
	// 角色屬性
	private CCharacterAttr charAttr;
	// 特效相關
	public string sSFXName = string.Empty;
	public string sSoundName = string.Empty;
	// 發射延遲
	public float fDelayTime = 0.0f;
	private float fCurDelay = 0.0f;
	// 是否只有使用一次
	public bool bOnce = true;
	// 目標
	private bool bDead = false;
	private bool bTrigger = false;
	private GameObject pTarget;
	private GameObject pPlayer;
	private GameObject pFriend;

	// ---

	private void Start()
	{
		// 相關參數
		GameObject obj = GameObject.FindWithTag("main_control");
		if (obj)
		{
			this.pMainController = obj.GetComponent(typeof(MainController)) as MainController;
			this.pPlayer = this.pMainController.GetMainPC();
		}
		this.pSceneAnimation = gameObject.GetComponent(typeof(SceneEntityAnimation)) as SceneEntityAnimation;
		this.charAttr = gameObject.GetComponent(typeof(CCharacterAttr)) as CCharacterAttr;

		fCurDelay = fDelayTime;
	}

	private void Update()
	{
		// 攻擊開始
		if (bTrigger && fCurDelay >= 0.0f)
		{
			fCurDelay -= Time.deltaTime;
			if (fCurDelay < 0.0f)
			{
				OnActive();
				// 重新計時
				fCurDelay = fDelayTime;
			}
		}
	}

	private void FixedUpdate()
	{
		// Arms only while SceneEntityAnimation, which must be on this object, holds no attack clip
		// state; bTrigger is never reset, so the zone stays armed once the player has come in
		// range.
		if (!pSceneAnimation.lastAtk)
		{
			SetTarget(this.Player);
			if (pTarget)
			{
				// 角色與場景的距離
				if ((this.Player.transform.position - this.transform.position).magnitude < charAttr.MonsterAttackRangeScale)
				{
					bTrigger = true;
				}
			}
		}
	}

	private void SetTarget(GameObject target)
	{
		this.pTarget = this.Player;
	}

	private void OnActive()
	{
		// Stops a one-shot zone from firing again before it is destroyed.
		if (bDead) return;
		this.OnAttackFlush(new AnimationEvent());

		// 特效
		if (pSceneAnimation) pSceneAnimation.DestroySFX(this.transform);
		if (pSceneAnimation) pSceneAnimation.PlayMySFX(this.sSFXName, pSceneAnimation.fDeadTime);
		if (pSceneAnimation) pSceneAnimation.PlayMySound(this.sSoundName);

		// 只有使用一次
		if (bOnce)
		{
			bDead = true;
			// 送出死亡訊息
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer) meshRenderer.enabled = false;
			this.SendMessage("OnDead", 0, SendMessageOptions.DontRequireReceiver);
		}
	}

	// ---

	private void OnAttackFlush(AnimationEvent evt)
	{
		// 主角
		this._AttackFlush(evt, this.Player);
		// Only the player and friend are hit here; corpse-tagged objects are not.
		this._AttackFlush(evt, this.Friend);
	}

	private bool _AttackFlush(AnimationEvent evt, GameObject target)
	{
		if (target)
		{
			// 檢查範圍
			Vector3 direction = target.transform.position - this.transform.position;
			// Strictly closer than MonsterAttackRangeScale; a target at exactly that distance is
			// missed.
			if (direction.magnitude < charAttr.MonsterAttackRangeScale)
			{
				this._ExecuteHit(target, evt);
			}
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
			// Super armor still takes the damage and hit message; only the hurt reaction is
			// suppressed.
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
