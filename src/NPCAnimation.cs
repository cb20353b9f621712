/*
 * Drives a monster's legacy Animation component. Clip names for its weapon type come from the
 * monster pose table, and each frame it plays an idle, move or dead-idle loop. On request it
 * queues one-shot attack, hit, death and entrance clips. The queued states are kept in lastAtk,
 * lastHit and lastOnstage, and NPCWalkAround reads them to stop chasing while any is live; when
 * one ends, Update unlocks movement and facing through SendMessage. An attack clip can move the
 * APControl child, and ProcessArtMove later moves the object onto it within the stage boundary.
 */
using UnityEngine;
using System.Collections;

internal class NPCAnimation : AnimationHandler
{
	//Local m_Cache
	private MainController controllerMain;
	private NPCController npcController;
	private NPCWalkAround walkController;
	private GameObject cameraObj;
	private SmoothFollow cameraContorller;
	
	private AnimationState lastJump;
	/// <summary>
	/// Set when an attack clip is queued; Update clears it once lastAtk tests false and sends the
	/// unlock messages then, so they go out once per attack.
	/// </summary>
	private bool bAtkCheck = false;
	private bool bDead = false;
	/// <summary>
	/// bOnstage is armed by Onstage and consumed by CameraFocusYou; bOnstageCheck plays the same
	/// one-shot unlock role for the entrance clip that bAtkCheck plays for attacks.
	/// </summary>
	private bool bOnstage = false;
	private bool bOnstageCheck = false;

	/// <summary>
	/// While the controller reports a jump and lastJump has played past this many seconds, Update
	/// sets that state's speed to 0 so it holds its frame.
	/// </summary>
	private float landBounceTime = 0.6f;

	/// <summary>
	/// These states are tested as booleans, and the code treats a state that tests false as
	/// finished; that is how Update, IsInvincible and NPCWalkAround detect the end of an attack,
	/// hit or entrance clip.
	/// </summary>
	public AnimationState lastAtk;
	public AnimationState lastHit;
	public AnimationState lastOnstage;
	
	/// <summary>
	/// Paired with each pose id when looking clip names up; ResetAnimation reads it, so a change
	/// only takes effect after ResetAnimation runs again.
	/// </summary>
	public int iWeaponType = 17;
	/// <summary>
	/// An empty name means the table gave no clip for that pose, and the optional clips are skipped
	/// wherever they are empty.
	/// </summary>
	private string anim_wait = string.Empty;
	private string anim_wait_dead = string.Empty;
	private string anim_move = string.Empty;
	private string anim_hit = string.Empty;
	private string anim_dead = string.Empty;
	private string anim_atk_01 = string.Empty;
	private string anim_atk_02 = string.Empty;
	private string anim_atk_03 = string.Empty;
	private string anim_skill_01 = string.Empty;
	private string anim_skill_02 = string.Empty;
	private string anim_op = string.Empty;

	public GameObject hitSFX;
	/// <summary>
	/// OnDead destroys the object fDeadTime seconds after death, while timerDead first fires at
	/// fDeadTime/3 and then rearms at three times fDeadTime; with the default 2 s the soul plays at
	/// about 0.67 s and the object is gone at 2 s.
	/// </summary>
	public float fDeadTime = 2.0f;
	private float timerDead = 2.0f;
	
	/// <summary>
	/// Applied only to attack states queued after it is set, and only when it differs from 1.
	/// </summary>
	private float fAtkSpeed = 1.0f;
	
	public NPCAnimation() { }

	//For outsider
	public bool Dead {
		get { return bDead; }
	}
	public bool IsOnStage {
		get { return bOnstage; }
	}
	public string MovePoseName {
		get { return anim_move; }
	}
	public void UpdateAtkSpeed(float rate) {
		fAtkSpeed = rate;
	}

	/// <summary>
	/// Clip names are resolved here rather than in Start because NPCWalkAround.Start reads
	/// MovePoseName, and every Awake runs before any Start; the resource count is paired with
	/// ReleaseObj in OnDestroy.
	/// </summary>
	void Awake() {
		ResetAnimation();

		// Track the asset usages.
		if( gameObject )
			CGameObjectUtil.CountResource( gameObject );
	}

	void OnDestroy()
	
	{
		if( gameObject )
			CGameObjectUtil.ReleaseObj( gameObject );
	}
	
	/// <summary>
	/// The main controller is found by tag and the camera by name; either may be absent, and the
	/// code that uses them checks for null.
	/// </summary>
	void Start()
	{
		InitSFX();
		InitSound(2);
		
		GameObject main_go =  GameObject.FindGameObjectWithTag("main_control");
		if(main_go != null)
		{
			controllerMain = main_go.GetComponent<MainController>();
		}
		npcController = GetComponent<NPCController>();
		walkController = GetComponent<NPCWalkAround>();
		cameraObj = GameObject.Find("Main Camera");
		if(cameraObj != null)
		{
			cameraContorller = cameraObj.GetComponent<SmoothFollow>();
		}
	}

	public void ResetAnimation()
	{
		// AlwaysAnimate keeps clips, and the events they carry, advancing when the model is off
		// screen, so attack events still fire.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		//poses update
		anim_wait = CommonData.m_pMonsterPoseTable.GetPoseName(CPoseAction.IDLE, iWeaponType);
		// The ids 302, 303, 401 and 402 used below reappear as pose_id values in OnAttack, which
		// must stay in step with this table lookup.
		anim_wait_dead = CommonData.m_pMonsterPoseTable.GetPoseName(2, iWeaponType);
		anim_move = CommonData.m_pMonsterPoseTable.GetPoseName(101, iWeaponType);
		anim_hit = CommonData.m_pMonsterPoseTable.GetPoseName(201, iWeaponType);
		anim_dead = CommonData.m_pMonsterPoseTable.GetPoseName(202, iWeaponType);
		
		anim_atk_01 = CommonData.m_pMonsterPoseTable.GetPoseName(301, iWeaponType);
		anim_atk_02 = CommonData.m_pMonsterPoseTable.GetPoseName(302, iWeaponType);
		anim_atk_03 = CommonData.m_pMonsterPoseTable.GetPoseName(303, iWeaponType);
		anim_skill_01 = CommonData.m_pMonsterPoseTable.GetPoseName(401, iWeaponType);
		anim_skill_02 = CommonData.m_pMonsterPoseTable.GetPoseName(402, iWeaponType);
		
		anim_op = CommonData.m_pMonsterPoseTable.GetPoseName(601, iWeaponType);
	
		// init Animation events
		AnimationManager.InitAnimationEvent(anim_move, animation);
		
		// Events are registered for move, the first two attacks, hit and dead unconditionally; the
		// optional clips only when the table named one.
		AnimationManager.InitAnimationEvent(anim_atk_01, animation);
		AnimationManager.InitAnimationEvent(anim_atk_02, animation);
		AnimationManager.InitAnimationEvent(anim_hit, animation);
		AnimationManager.InitAnimationEvent(anim_dead, animation);
		
		if (anim_atk_03 != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_atk_03, animation);
		}
		if (anim_skill_01 != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_skill_01, animation);
		}
		if (anim_skill_02 != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_skill_02, animation);
		}
		if (anim_op != string.Empty) {
			AnimationManager.InitAnimationEvent(anim_op, animation);
		}
		
		// Loop is the default for the idle, move and dead-idle clips; the one-shot clips below are
		// switched to WrapMode.Once so a queued play ends and its state can test false.
		animation.wrapMode = WrapMode.Loop;

		// Init as Queue Mode
		SetAnimationState(anim_atk_01, 1, WrapMode.Once, false);
		SetAnimationState(anim_atk_02, 1, WrapMode.Once, false);
		SetAnimationState(anim_hit, 1, WrapMode.Once, false);
		SetAnimationState(anim_dead, 1, WrapMode.Once, false);
		if (anim_atk_03 != string.Empty) {
			SetAnimationState(anim_atk_03, 1, WrapMode.Once, false);
		}
		if (anim_skill_01 != string.Empty) {
			SetAnimationState(anim_skill_01, 1, WrapMode.Once, false);
		}
		if (anim_skill_02 != string.Empty) {
			SetAnimationState(anim_skill_02, 1, WrapMode.Once, false);
		}
		if (anim_op != string.Empty) {
			SetAnimationState(anim_op, 1, WrapMode.Once, false);
		}
	}
	
	/// <summary>
	/// The base loop is cross-faded every frame; dead takes priority over moving, and idle is
	/// skipped when it has no clip.
	/// </summary>
	void  Update()
	{
		//Local animation
		bool bLocalMoving = walkController.IsMoving();

		if (bDead) {
			animation.CrossFade(anim_wait_dead);
		} else if (bLocalMoving) {
			animation.CrossFade(anim_move);
		}
		else if (anim_wait != string.Empty) { 
			animation.CrossFade(anim_wait);
		}
		
		// Releases the move and face locks once, on the first frame after the entrance clip stops
		// testing true.
		if (!lastOnstage) {
			if (bOnstageCheck) {
				//End camera focus
				bOnstageCheck = false;
				SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
				SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
			}
		}
		if (!lastAtk) {
			if (bAtkCheck){
				bAtkCheck = false;
				SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
				SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
			}
		}

		if (npcController != null) {
			if ( npcController.IsJumping() && lastJump.time > landBounceTime){
				lastJump.speed = 0;
			}
		}
		
		if(hitSFX != null) {
			hitSFX.transform.position = transform.position; 
			hitSFX.transform.position += new Vector3(0f, 0.6f, 0f);
		}
		
		if ( bDead ) {
			// Counts down only after OnDead; the soul effect is placed at the Blob child when one
			// exists, otherwise at the object, raised by 0.2.
			timerDead -= Time.deltaTime;
			if (timerDead < 0) {
				if(controllerMain != null) {
					Vector3 p = transform.position;
					Transform blobtf = CGameObjectUtil.FindTransformWithName(gameObject.transform, "Blob");
					if(blobtf) {
						p = blobtf.position;
					}
					p.y += 0.2f;
					controllerMain.PlaySoul(p);
				}
				timerDead = fDeadTime*3f;
			}
		}
	}

	void DidJump() { }
	void DidLand() { }

	/// <summary>
	/// Arms the entrance; the object counts as invincible from here until CameraFocusYou has queued
	/// the entrance clip and that clip ends.
	/// </summary>
	public void Onstage() {	
		bOnstage = true;
	}
	public bool IsInvincible() {
		if (bOnstage || lastOnstage) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Consumes bOnstage once; if no entrance clip exists, lastOnstage keeps its previous value and
	/// no unlock is scheduled.
	/// </summary>
	void CameraFocusYou() {
		if ( bOnstage ) {
			PlayMySFX("buff_mon", 2.0f);
			if (anim_op != string.Empty) {
				lastOnstage = animation.CrossFadeQueued(anim_op);
			}			
			if (lastOnstage) {
				bOnstageCheck = true;
			}
			bOnstage = false;
		}
	}
	/// <summary>
	/// Falls back to 1.5 seconds when no entrance state is live.
	/// </summary>
	public float GetOnstageAnimeTime() {
		if (lastOnstage) {
			return lastOnstage.length;
		}
		return 1.5f;
	}
	
	void OnHitWithEvent(AnimationEvent evt){
		OnEventHitSFX(evt);
		OnHit();
	}

	//CHURT INFO message receive
	void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		// Ignored after death or for infos not marked as hurt. An attack in progress is stopped
		// first and its displacement folded in, so the hit clip starts from where the attack left
		// the body.
		if ( bDead )
			return;
		if ( hurt_info == null || !hurt_info.m_bHurt)
			return;
		
		//change animation state
		if ( lastAtk ) {
			animation.Stop();
			ProcessArtMove();
		}
		lastHit = animation.CrossFadeQueued(anim_hit, 0.1f, QueueMode.PlayNow);

		//Invoke go back
		if ( lastHit ) {
			// The direction points from this object toward the attacker; NPCWalkAround moves
			// opposite to it, and m_fDistance scales the knockback length.
			walkController.DoHitBack( 
				(hurt_info.m_AttackerPos - transform.position).normalized,
				hurt_info.m_fDistance
			);
		}
	}
	void OnHit()
	{
		if ( bDead )
			return;
	}

	/// <summary>
	/// bDead is set first so later hurt and attack messages are ignored; the CharacterController is
	/// disabled and destruction is scheduled.
	/// </summary>
	void OnDead() {
		bDead = true;
		
		timerDead = fDeadTime / 3f;
		if ( lastAtk ) {
			animation.Stop();
			ProcessArtMove();
		}
		if (animation[anim_dead])
			animation.CrossFadeQueued(anim_dead, 0.3f, QueueMode.PlayNow);
		
		CharacterController charController = this.GetComponent<CharacterController>();
		if(charController != null)
		{
			charController.enabled = false;
		}
		Destroy(gameObject, fDeadTime);
	}

	/// <summary>
	/// Any other id, or a requested clip with an empty name, falls back to the first attack:
	/// pose_id 303 with no anim_atk_03 plays anim_atk_01.
	/// </summary>
	void OnAttack(int pose_id)
	{
		if (bDead)
			return;

		if (pose_id == 302 && anim_atk_02 != string.Empty) {
			lastAtk = animation.CrossFadeQueued(anim_atk_02, 0.0f, QueueMode.PlayNow);
		}
		else if (pose_id == 303 && anim_atk_03 != string.Empty) {
			lastAtk = animation.CrossFadeQueued(anim_atk_03, 0.0f, QueueMode.PlayNow);
		}
		else if (pose_id == 401 && anim_skill_01 != string.Empty) {
			lastAtk = animation.CrossFadeQueued(anim_skill_01, 0.0f, QueueMode.PlayNow);
		}
		else if (pose_id == 402 && anim_skill_02 != string.Empty) {
			lastAtk = animation.CrossFadeQueued(anim_skill_02, 0.0f, QueueMode.PlayNow);
		}
		else {
			lastAtk = animation.CrossFadeQueued(anim_atk_01, 0.0f, QueueMode.PlayNow);
		}
		if (fAtkSpeed != 1.0f && lastAtk) {
			lastAtk.speed = fAtkSpeed;
		}
		
		if (lastAtk) {
			bAtkCheck = true;
		}
	}
	
	/// <summary>
	/// Both attack-point events are forwarded as OnAttackFlush with the same event, for whichever
	/// component receives it.
	/// </summary>
	private void OnEventAttackPoint(AnimationEvent evt)
	{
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
	
	/// <summary>
	/// Frame data is looked up by the event's string parameter, time and int parameter; SP2 is the
	/// sound name.
	/// </summary>
	private void OnEventAttackSound(AnimationEvent evt)
	{
		BscFrameData data = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		PlayMySound(data.SP2);
	}
	/// <summary>
	/// These lock events reach NPCWalkAround's FreezMove, UnFreezMove, FreezFace and UnFreezFace
	/// through SendMessage.
	/// </summary>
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

	//MOVE OUT OF ENVIROMENT
	private Rect RectBoundary
	{
		// Without a main controller the fallback covers x and z from -4 to 4.
		get {
			if (controllerMain != null) {
				return controllerMain.rectBoundary;
			}
			//if controller null, create a space 
			return new Rect(-4,-4, 8,8);
		}
	}
	//AP Control
	private Transform tAPControl;//apcontrol
	/// <summary>
	/// Found lazily by child name and cached; searched again if the cached transform has been
	/// destroyed.
	/// </summary>
	public Transform APControl
	{
		get {
			if (!tAPControl)
				tAPControl = CGameObjectUtil.FindTransformWithName(gameObject.transform, "APControl");
			return tAPControl;
		}
	}
	/// <summary>
	/// The object moves to the APControl position only if that point's x and z lie inside
	/// RectBoundary; either way APControl is snapped back onto the object. Example: object at
	/// (1,0,1) and APControl at (1.5,0,1) moves the object to (1.5,0,1).
	/// </summary>
	private void ProcessArtMove()
	{
		Transform t = APControl;
		Vector3 offset = t.position - gameObject.transform.position;
		Vector3 newpos = gameObject.transform.position + offset.normalized * offset.magnitude;
		Vector2 pos2 = new Vector2(newpos.x, newpos.z);
		if (RectBoundary.Contains(pos2)) {
			gameObject.transform.position = newpos;
			t.position = gameObject.transform.position;
		}
		else {
			t.position = gameObject.transform.position;
		}
	}
	/// <summary>
	/// Both events fold in the clip's displacement, then stop every clip and switch to idle with no
	/// fade.
	/// </summary>
	private void OnEventAttackNext()
	{
		ProcessArtMove();
		animation.Stop();
		animation.CrossFade(anim_wait, 0.0f);
	}
	private void OnEventAttackEnd()
	{
		ProcessArtMove();
		animation.Stop();
		animation.CrossFade(anim_wait, 0.0f);
	}
	void OnEventCameraShake(AnimationEvent evt)
	{
		BscFrameData fdata = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		CameraShake(fdata.IP1, fdata.FP1, fdata.FP2, fdata.FP3, fdata.FP4, fdata.FP5);
	}
	
	/// <summary>
	/// Does nothing unless the camera object was found and carries SmoothFollow.
	/// </summary>
	public void CameraShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
	{
		if(cameraObj != null && cameraContorller != null)
		{
			cameraContorller.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
		}
	}
}
