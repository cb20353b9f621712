/*
 * Moves a monster toward a target GameObject set by ChangeTarget. It steers along nodes from a
 * PathFindMachine set up from the scene object named PathFind, and goes in a straight line when it
 * holds no path. FixedUpdate refreshes the path on a timer and stops inside the attack range or
 * while an animation locks movement. Otherwise the monster advances at fCurrentSpeed with its
 * height pinned, and it is destroyed once it strays more than 10 units from the origin.
 */
using UnityEngine;

class WalkAround : MonoBehaviour
{
	GameObject objChar = null;
	int iWalkMode = 0;

	CCharacterAttr pAttr;
	SuperCharAnimation pCharAnimation;
	SuperCharController pCharController;

	bool bMoving = false;

	float fAttackRange = 0.4f;

	public float fCurrentSpeed = 1.0f;

	public float fCurRealSpeed = 0.3f;

	CameraLineMaker cameraLineMaker = null;
	PathFindMachine pathFindMachine = new PathFindMachine();
	float pathFindTimer = 0.0f;
	float pathFindTimerMax = 2.0f;
	/// <summary>
	/// Index of the path node being walked to; -1 means no usable path, so FixedUpdate heads
	/// straight for the target.
	/// </summary>
	int pathFindTargetIndex = -1;
	bool isDrawPathFindLine = false;
	bool isExpandTooMuch = false;

	public void SetAttackRange(float range)
	{
		fAttackRange = range;
	}
	public void SetWalkMode(int mode)
	{
		iWalkMode = mode;
	}

	void _InitPathFindMachine(string pathFinderObjectName)
	{
		// find

		GameObject pFindObject = GameObject.Find(pathFinderObjectName);
		if (pFindObject == null)
			return;

		PathFinder pathFinder = pFindObject.GetComponent<PathFinder>();
		if (pathFinder == null)
			return;

		pathFinder.InitPathFindMachine(pathFindMachine);
	}
	CameraLineMaker _GetCameraLineMaker()
	{
		if (cameraLineMaker == null)
		{
			GameObject mainCameraObject = GameObject.Find("Main Camera");
			if (mainCameraObject == null)
				return null;

			cameraLineMaker = mainCameraObject.GetComponent<CameraLineMaker>();
		}
		return cameraLineMaker;
	}


	void Awake()
	{

		pAttr = GetComponent<CCharacterAttr>();
		if (pAttr != null)
			fCurrentSpeed *= pAttr.MonsterMoveScale;

		pCharAnimation = GetComponent<SuperCharAnimation>();
		pCharController = GetComponent<SuperCharController>();

	}

	void Start()
	{
		transform.Rotate(0, Random.Range(0, 360), 0);

		_InitPathFindMachine("PathFind");
	}

	void _FindPath(Vector3 target_pos)
	{

		PathFindState pathFindState = pathFindMachine.FindPath(transform.position, target_pos);
		if (pathFindState == PathFindState.OK)
		{
			isExpandTooMuch = true;
			// Walking starts at node 1, skipping node 0 of the result list.
			pathFindTargetIndex = 1;

			// A target more than 4 units away keeps its path for 5 seconds before a refresh; a
			// nearer one for 2.
			if ((target_pos - transform.position).magnitude > 4f)
				pathFindTimerMax = 5.0f;
			else
				pathFindTimerMax = 2.0f;
		}
		else if (pathFindState == PathFindState.ExpandTooMuch)
		{
			isExpandTooMuch = true;
			pathFindTimerMax = 5.0f;
			pathFindTargetIndex = -1;
		}
		else
		{
			pathFindTargetIndex = -1;
		}
		pathFindTimer = 0.0f;

	}

	void FixedUpdate()
	{
		if (!objChar || pAttr.HP == 0)
		{
			pCharController.SetSpeed(0);
			return;
		}

		// In walk mode 1, a monster that was not moving last tick repaths this tick, or stops
		// outright within 1 unit of the target.
		if (iWalkMode == 1 && bMoving == false)
		{
			Vector3 v = objChar.transform.position - transform.position;
			if (v.magnitude < 1.0f)
			{
				pCharController.SetSpeed(0);
				return;
			}

			_FindPath(objChar.transform.position);

		}

		// frequent update
		pathFindTimer += Time.fixedDeltaTime;
		if (pathFindTimer >= pathFindTimerMax)
		{
			_FindPath(objChar.transform.position);
		}

		bMoving = false;

		// While locked, bMoving stays false from the reset above, so the monster neither turns nor
		// moves this tick.
		if (_IsLockMove() == false)
		{
			Vector3 v = objChar.transform.position - transform.position;

			float fAtkRange = fAttackRange;
			// Comparing squared lengths avoids a square root; an attack range of 0.4 compares
			// against 0.16.
			fAtkRange = fAtkRange * fAtkRange;
			if (v.sqrMagnitude < fAtkRange)
			{
				bMoving = false;
			}
			else
			{
				v = Vector3.zero;

				if (pathFindTargetIndex > 0 && pathFindTargetIndex < pathFindMachine.m_ResList.Count)
				{
					v = pathFindMachine.m_ResList[pathFindTargetIndex] - transform.position;

					// path find : change to next node
					if (v.magnitude < 0.05f)
					{
						// A node counts as reached within 0.05 units; stepping past the last node
						// requests a new path.
						pathFindTargetIndex += 1;
						if (pathFindTargetIndex >= pathFindMachine.m_ResList.Count)
						{
							_FindPath(objChar.transform.position);
						}
					}
				}
				else
				{
					if (!isExpandTooMuch)
					{
						_FindPath(objChar.transform.position);
					}
					v = objChar.transform.position - transform.position;
				}

				bMoving = true;
			}

			// 朝向
			v.y = 0.0f;
			if (v != Vector3.zero)
			{
				transform.forward = v;
			}

		}

		// 位移
		if (bMoving)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so at speed 1 and a 0.02
			// s step the monster advances 0.02 along its facing.
			Vector3 vpos = transform.position + transform.forward * fCurrentSpeed * Time.deltaTime;
			vpos.y = 0.035f;
			transform.position = vpos;

			pCharController.SetSpeed(fCurrentSpeed);
		}
		else
		{
			pCharController.SetSpeed(0);
		}

		// 绝对边界

		if (Vector3.Distance(Vector3.zero, transform.position) > 10.0f)
		{
			// Distance is measured from the world origin, so any monster more than 10 units out is
			// removed.
			GameObject.Destroy(this.gameObject);
		}

	}

	void Update()
	{
		if (isDrawPathFindLine)
		{
			pathFindMachine.DrawResultPath(_GetCameraLineMaker(), 0.1f, Color.green);
		}
	}

	public bool IsMoving()
	{
		return bMoving;
	}

	/// <summary>
	/// Movement locks while pCharAnimation reports an animation playing or lastAfterChange set;
	/// without that component it never locks.
	/// </summary>
	bool _IsLockMove()
	{
		// 不可变向
		if (pCharAnimation && (pCharAnimation.IsAnimationPlaying() || pCharAnimation.lastAfterChange))
		{
			return true;
		}

		return false;
	}

	public void ChangeTarget(GameObject target)
	{
		// A null target is ignored, keeping the previous one.
		if (target)
		{
			objChar = target;

			// 不可变向

			if (_IsLockMove() == false)
			{
				Vector3 v = objChar.transform.position - transform.position;
				v.y = 0.0f;
				if (v != Vector3.zero)
				{
					transform.forward = v;
				}
			}
		}
	}

	public void FayAwayTarget(float distance)
	{
		return;
	}

	void UnFreezFace()
	{
		// Turns to face a living monster target, measured from the APControl transform rather than
		// the body, only after a last attack.
		if (!pCharAnimation || !pCharAnimation.lastAtk || !objChar)
			return;

		{
			CCharacterAttr pAttr = objChar.GetComponent<CCharacterAttr>();
			if (pAttr && pAttr.IsMonster && pAttr.HP > 0)
			{
				Vector3 v = objChar.transform.position - pCharAnimation.APControl.position;
				v.y = 0.0f;
				if (v != Vector3.zero)
				{
					transform.rotation = Quaternion.LookRotation(v);
				}
			}
		}
	}


};
