/*
 * Makes a scene entity a delayed bomb. An OnTrigger message, sent by SceneEntityAnimation when the
 * entity is hit, arms it. Update then counts down fDelayTime while growing the object, and
 * OnActive hits everything in range, plays the blast effect and sound, hides the mesh and sends
 * OnDead. The player, the friend and every corpse-tagged object closer than
 * MonsterAttackRangeScale are hit. Each hit runs the shared damage and hurt-pose formulas and
 * delivers damage, hit and hurt messages to the target in that order.
 */
using UnityEngine;

// 場景設定件動作

// ---

public class SceneEntityBombTrigger : MonoBehaviour
{
	// 相關參數
	private MainController pMainController;
	private GameObject Player
	{
		get
		{
			// Read on each access; needs the main controller found in Start.
			return pMainController.GetPlayer().Model;
		}
	}
	private GameObject Friend
	{
		get
		{
			// Cached once found; the Unity null test also looks it up again after the cached
			// object is destroyed.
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
	public float fScaleRate = 1.0f;
	private float fCurScale = 1.0f;
	// 發射延遲
	public float fDelayTime = 0.0f;
	private float fCurDelay = 0.0f;
	// 目標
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
		// 延遲發射
		if (bTrigger && fCurDelay >= 0.0f)
		{
			fCurDelay -= Time.deltaTime;
			if (fCurDelay < 0.0f)
			{
				OnActive();
			}

			// The bomb swells at a rate of MonsterSizeScale*fScaleRate divided by fDelayTime. For
			// example, with a scale of 1, a rate of 1 and a delay of 2 s, the bomb grows from 1 to
			// about 2. With no delay it blasts at once and does not swell.
			if (fDelayTime > 0.0f) fCurScale += (charAttr.MonsterSizeScale * fScaleRate) * Time.deltaTime / fDelayTime;
			// Written on every armed frame, so with no delay the object takes MonsterSizeScale
			// from OnTrigger and blasts at that size.
			this.transform.localScale = new Vector3(fCurScale, fCurScale, fCurScale);
		}
	}

	private void FixedUpdate()
	{
	}

	private void SetTarget(GameObject target)
	{
		this.pTarget = this.Player;
	}

	private void OnTrigger()
	{
		// Repeat OnTrigger messages are ignored; growth starts from the entity's MonsterSizeScale.
		if (!bTrigger)
		{
			bTrigger = true;
			charAttr.SetAttr(5, 1);
			charAttr.SetAttr(4, 0);
			fCurScale = charAttr.MonsterSizeScale;
		}
	}

	private void OnActive()
	{
		// A fresh AnimationEvent with default fields feeds the damage formulas and the frame-data
		// lookup.
		this.OnAttackFlush(new AnimationEvent());

		// 特效
		if (pSceneAnimation) pSceneAnimation.DestroySFX(this.transform);
		if (pSceneAnimation) pSceneAnimation.PlayMySFX(this.sSFXName, pSceneAnimation.fDeadTime);
		if (pSceneAnimation) pSceneAnimation.PlayMySound(this.sSoundName);
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer) meshRenderer.enabled = false;

		// SceneEntityAnimation handles this by playing its dead clip and destroying the object
		// after fDeadTime, the same time the blast effect is given.
		this.SendMessage("OnDead", 0, SendMessageOptions.DontRequireReceiver);
	}

	// ---

	private void OnAttackFlush(AnimationEvent evt)
	{
		// 主角
		this._AttackFlush(evt, this.Player);
		this._AttackFlush(evt, this.Friend);

		// 雜魚
		GameObject [] monsters = GameObject.FindGameObjectsWithTag("corpse");
		// Corpse-tagged objects are looked up on each call and hit within the same range.
		foreach (GameObject pTarget in monsters)
		{
			// 檢查範圍
			if (pTarget.transform)
			{
				Vector3 direction = pTarget.transform.position - this.transform.position;
				if (direction.magnitude < charAttr.MonsterAttackRangeScale)
				{
					this._ExecuteHit(pTarget, evt);
				}
			}
		}

		// 停止邏輯
		BscFrameData pData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		// A null lookup skips this; only IP5 equal to 1 sends OnDead.
		if (pData != null && pData.IP5 == 1)
		{
			this.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
		}
	}

	private bool _AttackFlush(AnimationEvent evt, GameObject target)
	{
		if (target)
		{
			// 檢查範圍
			Vector3 direction = target.transform.position - this.transform.position;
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
		// Invincible targets get no damage and no messages at all.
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
			// dropped, since OnHurtWithEvent handlers return when m_bHurt is false.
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
