/*
 * Drives a monster's legacy Animation component. Start makes the attack, hit and death clips play
 * once on layer 1, makes the move loop play on layer 2 at double speed, and hooks clip-time events
 * to methods here. Each frame Update cross-fades to a dead pose, the move loop or an idle loop,
 * reading the sibling WalkAround and SuperCorpseController components. OnAttack, OnDead, DidJump
 * and DidLand arrive by name through SendMessage, and OnEventAttack passes each attack event on as
 * OnAttackFlush.
 */
using UnityEngine;

class SuperCorpseAnimation : MonoBehaviour
{
	public float landBounceTime = 0.6f;
	/// <summary>
	/// State from the last jump cross-fade. Update pauses it once it passes landBounceTime, and
	/// DidLand resumes it.
	/// </summary>
	AnimationState lastJump;
	
	/// <summary>
	/// Flips between 0 and 1 in DidJump to alternate two jump clips.
	/// </summary>
	public int bAtk;
	/// <summary>
	/// OnDead sets this to 1, and from then on Update shows only the dead pose.
	/// </summary>
	public int bDead;
	
	AnimationState lastMove;
	
	public int bHP = 10;
	public GameObject prefab;
	public GameObject hitSFX;
	public bool isDead;

	/// <summary>
	/// Alternates 0 and 1 in OnAttack to choose between the two attack clips.
	/// </summary>
	int iAtk;
	
	void Start ()
	{
		animation.wrapMode = WrapMode.Loop;

		//-- attack
		AnimationEvent frame70_000 = new AnimationEvent();
		// Calls OnEventAttack when the clip reaches 0.7 s.
		frame70_000.time = 0.7f;
		frame70_000.functionName = "OnEventAttack";
		animation["mon_atk_000"].clip.AddEvent(frame70_000);

		AnimationEvent frame70_001 = new AnimationEvent();
		frame70_001.time = 0.7f;
		frame70_001.functionName = "OnEventAttack";
		animation["mon_atk_001"].clip.AddEvent(frame70_001);
		
		//- mon_atk_000

		AnimationState atk_000 = animation["mon_atk_000"];
		// Layer 1 sits above the default loops on layer 0, so this one-shot clip overrides idle or
		// move while it plays and then falls back.
		atk_000.layer = 1;	
		atk_000.enabled = false;
		atk_000.wrapMode = WrapMode.Once;
		
		AnimationState atk_001 = animation["mon_atk_001"];
		atk_001.layer = 1;	
		atk_001.enabled = false;
		atk_001.wrapMode = WrapMode.Once;

		//-- hit
		AnimationState hit_000 = animation["mon_hit_000"];
		hit_000.layer = 1;	
		hit_000.enabled = false;
		hit_000.wrapMode = WrapMode.Once;

		AnimationState dead_000 = animation["mon_dead_000"];
		dead_000.layer = 1;	
		dead_000.enabled = false;
		dead_000.wrapMode = WrapMode.Once;

		AnimationState dead_001 = animation["mon_hit_004"];
		dead_001.layer = 1;	
		dead_001.enabled = false;
		dead_001.wrapMode = WrapMode.Once;
		
		AnimationState dead_002 = animation["mon_hit_004_move"];
		dead_002.layer = 1;	
		dead_002.enabled = false;
		dead_002.wrapMode = WrapMode.Once;
			
		AnimationState move_000 = animation["mon_move_artmove"];
		move_000.layer = 2;	
		move_000.enabled = false;
		move_000.wrapMode = WrapMode.Loop;
		// Speed 2 plays the loop twice as fast, so the 2.0 s event below fires after 1 s of real
		// time on each pass.
		move_000.speed = 2;
		
		AnimationEvent frame_move_eed = new AnimationEvent();
		frame_move_eed.time = 2.0f;
		frame_move_eed.functionName = "OnEventMoveEed";
		animation["mon_move_artmove"].clip.AddEvent(frame_move_eed);

	}
	
	void OnEventMoveEed()
	{
		ProcessArtMove();
	}
	
	/// <summary>
	/// Moves the object along its own forward by its distance to the transform named APControl,
	/// looked up from this object. If no such transform is found, the distance stays 0 and nothing
	/// moves. Example: APControl 1.5 units away moves the object 1.5 units forward.
	/// </summary>
	void ProcessArtMove()
	{
		float destDist = 0;
		Transform trans = CGameObjectUtil.FindTransformWithName(this.gameObject.transform,"APControl");
		if (trans) 
		{
			destDist = (trans.position - this.gameObject.transform.position).magnitude;			
		}
		
		this.gameObject.transform.position += this.gameObject.transform.forward * destDist;
	}
	
	void RevertArtMove()
	{
		float destDist = 0;
		Transform trans = CGameObjectUtil.FindTransformWithName(this.gameObject.transform,"APControl");
		if (trans) 
		{
			Vector3 revertPos = trans.position - this.gameObject.transform.position;
			destDist = revertPos.magnitude;

			Debug.Log("RevertArtMove!!A="+trans.position+","+this.gameObject.transform.position+"---"+revertPos+"["+destDist+"]");
			trans.position = this.gameObject.transform.position;
		}
	}

	void LateUpdate()
	{
	}
	
	float fAnimMoveSpeed = 1.0f;
	public void ChangeMoveAnimationSpeed(float speed)
	{
		fAnimMoveSpeed = speed;
	}

	
	void Update ()
	{	
		SuperCorpseController controller = GetComponent<SuperCorpseController>();
		WalkAround walkController = GetComponent<WalkAround>();
		bool bIsMoving = walkController.IsMoving();
		
		// Being dead outranks moving. Calling CrossFade every frame keeps fading toward the chosen
		// loop.
		if(bDead==1)
		{
			animation.CrossFade("mon_wait_002");
		}		
		else if(bIsMoving)
		{
			animation.CrossFade("mon_move_artmove");
		}		
		else
		{
			animation.CrossFade("mon_bwait_000");
		}

		// Freezes the jump clip once it is 0.6 s in, holding that pose until DidLand sets its
		// speed back to 1.
		if (controller.IsJumping() && lastJump.time > landBounceTime)
		{
			lastJump.speed = 0;
		}
		
		// Keeps the hit effect 0.6 units above the object's position.
		if(hitSFX)
		{
			hitSFX.transform.position = transform.position;
			hitSFX.transform.position += new Vector3(0,.6f,0);
		}
	}
	
	void DidJump()
	{		
		// Example: the first jump plays mon_attack_000 and sets bAtk to 1; the next plays
		// mon_attack_001 and sets it back to 0.
		if(bAtk==0)
		{
			lastJump = animation.CrossFadeQueued("mon_attack_000", 0.3f, QueueMode.PlayNow);
			bAtk = 1;
		}
		else if(bAtk==1)
		{
			lastJump = animation.CrossFadeQueued("mon_attack_001", 0.3f, QueueMode.PlayNow);
			bAtk = 0;
		}
	}
	

	
	void DidLand()
	{
		lastJump.speed = 1;
	}
	
	void OnDead()
	{
		bDead = 1;
	
		// PlayNow starts the clip at once instead of waiting behind queued clips.
		animation.CrossFadeQueued("mon_hit_004_move", 0.3f, QueueMode.PlayNow);
		isDead = true;
		// Removes the whole object 1 s after death.
		Destroy(this.gameObject,1.0f);
	}
	
	
	void OnAttack()
	{
		if(isDead == true) return;

		if(iAtk==0)
		{			
			animation.CrossFadeQueued("mon_atk_000", 0.1f, QueueMode.PlayNow);
		}
		else
		{
			animation.CrossFadeQueued("mon_atk_001", 0.1f, QueueMode.PlayNow);
		}

		// Example: with iAtk at 0, mon_atk_000 plays and iAtk becomes 1. The next call plays
		// mon_atk_001, and iAtk reaches 2 and wraps to 0.
		iAtk++;
		if(iAtk>1) iAtk=0;
	}

	void OnEventAttack()
	{
		// DontRequireReceiver lets the message go out even when no component on this object
		// handles OnAttackFlush.
		SendMessage("OnAttackFlush", SendMessageOptions.DontRequireReceiver);
	}

}
