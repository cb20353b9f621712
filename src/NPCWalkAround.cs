/*
 * Moves a monster toward its current target each physics step. It uses path-finding waypoints when
 * an object named PathFind has a PathFinder, and heads straight at the target otherwise.
 * FixedUpdate runs one mode per step: a timed knockback started by DoHitBack, a retreat armed by
 * FayAwayTarget, or chasing the target set by ChangeTarget. The chase and retreat modes only set
 * bMoving, after which _ExecuteMove steps the object. NPCAnimation's state fields suspend chasing
 * during attack, hit and entrance clips, and the object is destroyed once it is more than 10 units
 * from the origin.
 */
using UnityEngine;

class NPCWalkAround : MonoBehaviour
{
	private GameObject objChar;
	private SuperCharAnimation pObjCharAnimation;
	private NPCAnimation pNpcAnimation;
	private CharacterController pCharController;

	private Vector3 hitBackDir;
	private float hitBackTimePass;
	private bool isHitBack;
	private bool bLockMove = false;
	private bool bLockFace = false;
	private bool bMoving = false;
	private bool bPauseMove = false;
	
	private bool bBackToPosition = false;
	private Vector3 BackPostion;
	
	//PathFinder
	private PathFinder pathFinder;
	private CameraLineMaker cameraLineMaker; // 调试信息绘制
	private float pathFindTimer;
	private bool isDrawPathFindLine;
	/// <summary>
	/// When set, _MoveToTarget stops calling _FindPath on every step while it has no waypoint,
	/// leaving re-pathing to the timer.
	/// </summary>
	private bool isExpandTooMuch;

	/// <summary>
	/// APControl position at the end of the previous step; CheckCollider uses it to undo a step
	/// that ends in an obstacle.
	/// </summary>
	private Vector3 lastPositionAP;//fix the monster move pos

	private Transform tAPControl;
	
	private float fAttackRange = 0.4f;

	public float hitBackDistance = 0.20f;
	public float hitBackTime = 0.25f;
	/// <summary>
	/// Knockback length multiplier supplied by DoHitBack.
	/// </summary>
	private float hitBackPoseRate = 1.0f;
	public float fCurrentSpeed = 0.3f;
	public float fCurRealSpeed = 0.3f;
	
	PathFindMachine pathFindMachine = new PathFindMachine();
	/// <summary>
	/// Re-path interval: 5 seconds for far targets or an over-expanded search, otherwise 2.
	/// </summary>
	float pathFindTimerMax = 2.0f;
	/// <summary>
	/// Index of the next waypoint in m_ResList; -1 means no usable path, and a successful search
	/// starts at 1.
	/// </summary>
	int pathFindTargetIndex = -1;
	
	//For outsider
	private Vector3 TargetPos {
		// Aims at the target's APControl when it has a SuperCharAnimation; the zero vector when
		// there is no target.
		get {
			Vector3 p = Vector3.zero;
			if (objChar != null) {
				if(pObjCharAnimation!=null)
					p = pObjCharAnimation.APControl.position;
				else
					p = objChar.transform.position;
			}
			return p;
		}
	}
	public void SetAttackRange(float range) {
		fAttackRange = range;
	}
	public void SetPauseMove(bool pause) {
		bPauseMove = pause;
	}

	
	//PathFinder
	private void _InitPathFindMachine(string pathFinderObjectName)
	{
		// On failure pathFinder stays null, which disables the obstacle checks in _ExecuteMove and
		// CheckCollider.
		GameObject pathFinderGameObject = GameObject.Find(pathFinderObjectName);
		if(pathFinderGameObject == null)
		{
			return;
		}
		pathFinder = pathFinderGameObject.GetComponent<PathFinder>();
		if(pathFinder == null)
		{
			return;
		}
		pathFinder.InitPathFindMachine(pathFindMachine);
	}
	
	// 获取调试信息绘制
	private CameraLineMaker _GetCameraLineMaker()
	{
		if(cameraLineMaker == null)
		{
			GameObject mainCamera = GameObject.Find("Main Camera");
			if(mainCamera == null)
			{
				return null;
			}
			cameraLineMaker = mainCamera.GetComponent<CameraLineMaker>();
		}
		return cameraLineMaker;
	}
	/// <summary>
	/// pNpcAnimation must be assigned before UpdateRealSpeed, which reads its MovePoseName.
	/// </summary>
	void Start()
	{
		lastPositionAP = transform.position;
		pNpcAnimation = GetComponent<NPCAnimation>();
		pCharController = GetComponent<CharacterController>();
		CCharacterAttr pAttr = GetComponent<CCharacterAttr>();
		if(pAttr != null)
		{
			UpdateRealSpeed(pAttr.MonsterMoveScale);
		}
		_InitPathFindMachine("PathFind");
	}
	/// <summary>
	/// Also restarts the re-path timer. Example: a target 5 units away sets a 5-second interval,
	/// one 3 units away sets 2.
	/// </summary>
	private void _FindPath(Vector3 target_pos)
	{
		PathFindState findState = pathFindMachine.FindPath(transform.position, target_pos);
		
		if(findState == PathFindState.OK)
		{
			isExpandTooMuch = true;
			
			pathFindTargetIndex = 1;
			if((target_pos-transform.position).magnitude > 4.0f) {
				pathFindTimerMax = 5.0f;
			} 
			else {
				pathFindTimerMax = 2.0f;
			}
		}
		else
		{
			if(findState == PathFindState.ExpandTooMuch)
			{
				isExpandTooMuch = true;
				pathFindTimerMax = 5.0f;
			}
			pathFindTargetIndex = -1;
		}
		pathFindTimer = 0.0f;
	}

	/// <summary>
	/// A pause skips everything, including the out-of-bounds check.
	/// </summary>
	void FixedUpdate()
	{
		if ( bPauseMove )
			return;
		
		bMoving = false;
		
		//backhit move
		if (isHitBack) 
		{
			float dTime = Time.fixedDeltaTime;
			hitBackTimePass += dTime;
			// The knockback is spread evenly over hitBackTime: with distance 0.2, rate 1, time
			// 0.25 and a 0.02 s step, each step moves 0.016. The mode then lasts until the hit
			// state ends.
			if (hitBackTimePass <= hitBackTime) {
				_ExecuteMove(true, dTime * hitBackDistance * hitBackPoseRate / hitBackTime);
			}
			
			if ( !pNpcAnimation.lastHit )  isHitBack = false;
		} 
		else if ( bBackToPosition )
		{
			_BackToPosition();
		}
		else
		{
			_MoveToTarget();
		}

		if(bMoving && !bLockMove) {
			// Speed is per second; inside FixedUpdate Time.deltaTime holds the fixed step.
			_ExecuteMove(bBackToPosition, fCurRealSpeed*Time.deltaTime);
		}

		CheckCollider();
		lastPositionAP = APControl.position;
		if (Vector3.Distance(Vector3.zero, transform.position)>10.0f) {
			 Destroy(gameObject);
		}
	}
	public Transform APControl
	{
		get {
			if (!tAPControl)
				tAPControl = CGameObjectUtil.FindTransformWithName(gameObject.transform, "APControl");
			return tAPControl;
		}
	}

	private bool IsTargetFlying() {
		if(objChar != null && pObjCharAnimation!=null && pObjCharAnimation.bFly) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs only with a path finder, and only when the target is flying or this monster is dead. It
	/// probes APControl and a point 0.15 further along the AP direction, and on a hit shifts the
	/// object back by this step's AP displacement.
	/// </summary>
	private void CheckCollider()
	{
		//当攻击对象是飞行物或死亡物时
		if(pathFinder == null)
		{
			return;
		}
		if(!IsTargetFlying() && !pNpcAnimation.Dead)
			return;
		Transform ap_tf = APControl;// AP control position
		bool apc_col = pathFinder.CheckObstacle(ap_tf.position);
		Vector3 APDir = (ap_tf.position - transform.position).normalized;
		bool aptd_col = pathFinder.CheckObstacle(ap_tf.position + APDir * 0.15f);
		if(apc_col || aptd_col) {
			Vector3 diff = ap_tf.position - lastPositionAP;
			transform.position -= diff; //move back
		}
	}

	/// <summary>
	/// With a CharacterController a knockback is skipped when its destination is an obstacle, and a
	/// landing pins y to 0.03; without one the transform moves directly with the vertical part
	/// removed.
	/// </summary>
	private void _ExecuteMove(bool isback, float distance)
	{
		if(pCharController) {
			CollisionFlags flags = 0;
			if(isback){
				// hitBackDir points at the attacker, so the knockback goes the other way.
				if (pathFinder == null || !pathFinder.CheckObstacle(transform.position - hitBackDir*distance))
					flags = pCharController.Move(-hitBackDir*distance);
			}else{
				Vector3 dir = transform.forward.normalized;
				Vector3 dis = dir*distance;
				flags = pCharController.Move(dis);
			}

			if ((flags & CollisionFlags.Below) > 0) {
				Vector3 newpos = transform.position;
				newpos.y = 0.03f;
				transform.position = newpos;
			}
		}
		else {
			if ( isback ) {
				Vector3 dis = hitBackDir*distance;
				dis.y = 0;
				if (pathFinder == null || !pathFinder.CheckObstacle(transform.position - dis)) {
					transform.position -= dis;
				}
			}
			else {
				Vector3 dis = transform.forward*distance;
				dis.y = 0;
				transform.position += dis;
			}
		}
	}
	
	//移动到位置
	private void _MoveToTarget()
	{
		// Chasing is skipped while dead or while an attack or entrance state is live, but facing
		// still updates.
		if(objChar == null)
			return;
			
		pathFindTimer += Time.deltaTime;
		if(pathFindTimer >= pathFindTimerMax)
		{
			_FindPath(TargetPos);
		}
		
		//move to target
		if (objChar!=null && !pNpcAnimation.Dead && !pNpcAnimation.lastAtk && !pNpcAnimation.lastOnstage)
		{
			Vector3 diff = TargetPos - transform.position;
			
			//sqrMagnitude (2) away from pole, no need to move
			float fRange = fAttackRange * fAttackRange;
			// Squared distances avoid a square root: a range of 0.4 compares against 0.16.
			if (diff.sqrMagnitude < fRange) 
			{
				bMoving = false;
			}
			else 
			{
				diff = Vector3.zero;
				if(pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count)
				{
					diff = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;
					// A waypoint counts as reached within fCurRealSpeed*0.2, 0.06 at the default
					// speed; passing the last one triggers a new search.
					if(diff.magnitude < fCurRealSpeed * 0.2f)
					{
						pathFindTargetIndex += 1;
						if(pathFindTargetIndex >= pathFindMachine.m_ResList.Count)
						{
							_FindPath(TargetPos);
						}
					}
				}
				else
				{
					if(!isExpandTooMuch)
					{
						_FindPath(TargetPos);
					}
					// Without a waypoint the monster heads straight at the target.
					diff = TargetPos - transform.position;
				}
				bMoving = true;
			}
			
			// Facing follows diff with its height removed, so the step along transform.forward
			// stays level; inside attack range it still turns toward the target.
			if (!bLockFace)
			{
				diff.y = 0;
				if (diff != Vector3.zero)
					transform.forward = diff;
			}
		}
	}
	
	private void _BackToPosition()
	{
		// Retreating pauses while dead or while an attack or entrance state is live; within about
		// 0.16 units (0.025 squared) the mode ends, though this step still moves.
		bMoving = false;
		//quit when dead
		if(!pNpcAnimation.Dead 
		&& !pNpcAnimation.lastAtk 
		&& !pNpcAnimation.lastOnstage 
		&& !pNpcAnimation.lastOnstage) 
		{
			//move to target
			Vector3 diff = BackPostion - transform.position;
			
			//sqrMagnitude (2) away from pole, no need to move
			if (diff.sqrMagnitude < 0.025f) {
				bBackToPosition = false; //quit...
			}
			bMoving = true;
		}
	}
	
	void Update()
	{
		if(isDrawPathFindLine)
		{
			pathFindMachine.DrawResultPath(_GetCameraLineMaker(), 0.1f, Color.green);
		}
		
	}
	
	/// <summary>
	/// NPCAnimation.Update uses this to choose the move loop over idle.
	/// </summary>
	public bool IsMoving()
	{
		if ( bMoving && !bLockMove && !bPauseMove) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The direction is expected to point toward the attacker, since _ExecuteMove moves opposite to
	/// it.
	/// </summary>
	public void DoHitBack( Vector3 hitback_dir, float poserate_hitback )
	{
		isHitBack = true;
		hitBackPoseRate = poserate_hitback;
		hitBackTimePass = 0.0f;
		
		hitBackDir = hitback_dir; //moving dir vector, normalized
	}
	
	//Change target
	public void ChangeTarget(GameObject target) 
	{
		
		// A null target is ignored; an active retreat is cancelled and a new path is searched
		// toward the new target.
		if (target) {
			objChar = target;
			pObjCharAnimation = objChar.GetComponent<SuperCharAnimation>();
			// turn to the target position
			if (!bLockFace) {
				Vector3 diff = TargetPos - transform.position;
				diff.y = 0;
				if (diff != Vector3.zero) //zero vector
					transform.forward = diff;
			}
			//back to target...
			if (bBackToPosition) {
				bBackToPosition = false; //recover, re-find path
				//recalculate path
				_FindPath(TargetPos);
			}
		}
	}
	/// <summary>
	/// BackPostion lies distance units from the target on this object's side: target at the origin,
	/// self at (1,0,0) and distance 2 give (2,0,0). The retreat starts only if the search finds a
	/// path.
	/// </summary>
	public void FayAwayTarget(float distance) {
		if (!objChar)
			return;
		
		Vector3 diff = TargetPos - transform.position;
		BackPostion = diff * (-distance/diff.magnitude) + TargetPos;
		_FindPath(BackPostion);
		if(pathFindTargetIndex != -1)
		{
			bBackToPosition = true;
			diff.y = 0;
			if (diff != Vector3.zero) //zero vector
				transform.forward = diff;
		}
	}
	
	
	//For animation handler
	public void UpdateRealSpeed(float rate) 
	{ 
		// Also sets the move clip's playback speed: rate 1.5 gives 0.45 units per second and the
		// clip plays at 1.5x.
		fCurRealSpeed = fCurrentSpeed * rate;
		
		if ( animation[pNpcAnimation.MovePoseName] ) {
			animation[pNpcAnimation.MovePoseName].speed = rate;
		}
	}
	
	/// <summary>
	/// Reached through SendMessage from NPCAnimation's attack events and its Update unlocks.
	/// </summary>
	public void FreezMove() 	 { bLockMove = true; }
	public void UnFreezMove() { bLockMove = false; }
	public void FreezFace()		{ bLockFace = true; }
	public void UnFreezFace() { bLockFace = false; }
}
