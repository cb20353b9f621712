/*
 * Plays a three-step attack combo, a skill clip and idle or move loops for a character driven by
 * SuperFatController. The controller sends DidFire and DidAttakSkill, and DidFire counts presses
 * in atkSeqNow and starts the first step. OnEventAttackNext, fired from each attack clip, plays
 * the next step only if enough presses were counted. Update watches lastAtk and sends FreezMove,
 * FreezFace and their UnFreez forms back to the controller. PlayAttack sends DoRush or DoRushLast
 * so each step lunges forward.
 */
using UnityEngine;

class SuperFatAnimation : MonoBehaviour
{
	public AnimationState lastJump;
	/// <summary>
	/// Set while an attack is under way, so FreezMove is sent once at its start and UnFreezMove
	/// once at its end.
	/// </summary>
	public bool bAtk;
	
	/// <summary>
	/// State from the last attack or skill cross-fade. While it tests true, Update treats an attack
	/// as in progress.
	/// </summary>
	public AnimationState lastAtk;

	public bool bAtkSkill;
	/// <summary>
	/// Set by the third combo step; it keeps FreezFace going out every frame until the attack ends.
	/// </summary>
	public bool bAtkLast;
	public bool bAtkOff;
	
	/// <summary>
	/// Presses counted during the current combo, capped at atkSeqMax.
	/// </summary>
	public int atkSeqNow;
	/// <summary>
	/// The combo step now playing, 1 to 3, or 0 when idle.
	/// </summary>
	public int atkSeq;
	public int atkSeqMax = 3;
	public GameObject lastHitPrefab;
	public GameObject lastHitSFX;
		
	/// <summary>
	/// Index 0 holds the skill clip and indexes 1 to 3 the combo steps; Start fills them in.
	/// </summary>
	public string[] anim_name = new string[]{string.Empty,string.Empty,string.Empty,string.Empty};
	
	public float landBounceTime = 0.6f;
	public string queuedAtk = string.Empty;
	
	void Start ()
	{
		anim_name[0] = "mon_skill_000_all";
		anim_name[1] = "mon_atk_000";
		anim_name[2] = "mon_atk_001";
		anim_name[3] = "mon_atk_002";
		
		AnimationEvent a_skillFrame60 = new AnimationEvent();
		// The skill clip fires OnEventAttackSkill twice, at 0.6 s and 1.2 s.
		a_skillFrame60.time = 0.6f;
		a_skillFrame60.functionName = "OnEventAttackSkill";
		
		AnimationEvent a_skillFrame120 = new AnimationEvent();
		a_skillFrame120.time = 1.2f;
		a_skillFrame120.functionName = "OnEventAttackSkill";
			
		animation[anim_name[0]].clip.AddEvent(a_skillFrame60);
		animation[anim_name[0]].clip.AddEvent(a_skillFrame120);

		
		AnimationEvent a_frame80 = new AnimationEvent();
		a_frame80.time = 0.8f;
		a_frame80.functionName = "OnEventAttack";

		AnimationEvent a_frame100 = new AnimationEvent();
		a_frame100.time = 1.0f;
		// At 1.0 s the first step calls OnEventAttackNext to decide whether to chain. The second
		// step does this earlier, at 0.6 s.
		a_frame100.functionName = "OnEventAttackNext";
		
		animation[anim_name[1]].clip.AddEvent(a_frame80);
		animation[anim_name[1]].clip.AddEvent(a_frame100);



		AnimationEvent b_frame40 = new AnimationEvent();
		b_frame40.time = 0.4f;
		b_frame40.functionName = "OnEventAttack";

		AnimationEvent b_frame60 = new AnimationEvent();
		b_frame60.time = 0.6f;
		b_frame60.functionName = "OnEventAttackNext";
		
		animation[anim_name[2]].clip.AddEvent(b_frame40);
		animation[anim_name[2]].clip.AddEvent(b_frame60);



		AnimationEvent c_frame80 = new AnimationEvent();
		c_frame80.time = 0.8f;
		c_frame80.functionName = "OnEventAttackLast";

		AnimationEvent c_frame100 = new AnimationEvent();
		c_frame100.time = 1.0f;
		c_frame100.functionName = "OnEventAttackNext";

		AnimationEvent c_frame70 = new AnimationEvent();
		c_frame70.time = 0.7f;
		// At 0.7 s the last step spawns its hit effect, ahead of OnEventAttackLast at 0.8 s.
		c_frame70.functionName = "OnEventAttackLastSFX";
		
		animation[anim_name[3]].clip.AddEvent(c_frame80);
		animation[anim_name[3]].clip.AddEvent(c_frame100);
		animation[anim_name[3]].clip.AddEvent(c_frame70);
		
		
		animation.wrapMode = WrapMode.Loop;
		
		AnimationState state_0 = animation[anim_name[0]];
		state_0.layer = 1;	
		state_0.enabled = false;
		state_0.wrapMode = WrapMode.Once;
		
		AnimationState state_1 = animation[anim_name[1]];
		state_1.layer = 1;	
		state_1.enabled = false;
		state_1.wrapMode = WrapMode.Once;
		
		AnimationState state_2 = animation[anim_name[2]];
		state_2.layer = 1;	
		state_2.enabled = false;
		state_2.wrapMode = WrapMode.Once;
		
		AnimationState state_3 = animation[anim_name[3]];
		state_3.layer = 1;	
		state_3.enabled = false;
		state_3.wrapMode = WrapMode.Once;

	}
	
	void Update ()
	{
		SuperFatController controller = GetComponent<SuperFatController>();
		
		float speed  = controller.GetSpeed();
		// A speed above 0.1 counts as moving.
		if (speed > 0.1f) {
			animation.CrossFade("mon_bmove_000");
		} else {
			animation.CrossFade("mon_bwait_000");
		}	

		if (controller.IsJumping() && lastJump.time > landBounceTime)
		{
			lastJump.speed = 0;
		}
			
		
		//-- 공격 동작 중
		if(lastAtk)
		{
			if(!bAtk) // start
			{
				bAtk = true;
				
				// The skill leaves movement free; only combo attacks freeze it.
				if(!bAtkSkill)
				{
					SendMessage("FreezMove", SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if(bAtkLast)
			{
				SendMessage("FreezFace", SendMessageOptions.DontRequireReceiver);
			}
		}
		//-- 공격 종료
		else
		{
			// Once no attack state is live, each flag is cleared and each freeze is released once.
			if(bAtkSkill) 
			{
				bAtkSkill = false;
			}			
			
			if(bAtk) 
			{
				bAtk = false;
				SendMessage("UnFreezMove", SendMessageOptions.DontRequireReceiver);
			}
			
			if(bAtkLast) 
			{
				bAtkLast = false;
				SendMessage("UnFreezFace", SendMessageOptions.DontRequireReceiver);
			}
		}
		
	}
	
	void DidJump()
	{		
		lastJump = animation.CrossFadeQueued(anim_name[0], 0.3f, QueueMode.PlayNow);
	}

	void DidAttakSkill()
	{
		if(!lastAtk)
		{
			// CompleteOthers waits for playing clips to finish before the skill starts. The
			// lastAtk check blocks a second skill while one is pending or running.
			lastAtk = animation.CrossFadeQueued(anim_name[0], 0.3f, QueueMode.CompleteOthers);
			bAtkSkill = true;
		}
	}
	
	void DidFire()
	{
		atkSeqNow++;
		// Example: five quick presses leave atkSeqNow at 3, so at most three steps chain.
		if(atkSeqNow>atkSeqMax) atkSeqNow = atkSeqMax;
		
		if(atkSeqNow==1)
		{
			// A first press that arrives while an attack or skill state is still live resets the
			// combo instead of starting it.
			if(lastAtk)
			{
				atkSeq = 0;
				atkSeqNow = 0;
				return;
			}
			
			atkSeq = 1;
			
			PlayAttack(atkSeq);
		}
	}
	
	void DidLand()
	{
		lastJump.speed = 1;
	}
	
	void OnEventAttackLastSFX()
	{
		// Only one effect exists at a time. Destroy removes it after 0.5 s, and the next last hit
		// then spawns a new one.
		if(lastHitPrefab && !lastHitSFX)
		{
			lastHitSFX = Instantiate(lastHitPrefab) as GameObject;
			Destroy(lastHitSFX,0.5f);
		}
		
		if(lastHitSFX)
		{
			lastHitSFX.transform.position = this.transform.position;
			// Places the effect 2 units in front of the character and 0.2 units up.
			lastHitSFX.transform.position += this.transform.forward * 2f;
			lastHitSFX.transform.position += new Vector3(0,0.2f,0);
		}
	}
	
	void OnEventAttackNext()
	{
		atkSeq++;
					
		// Example: after one press atkSeqNow is 1. Step 1's event makes atkSeq 2, which exceeds 1,
		// so both counters reset. After three presses steps 2 and 3 play, then step 3's event
		// makes atkSeq 4 and resets.
		if(atkSeq<=atkSeqNow)
			PlayAttack(atkSeq);
		else
		{
			atkSeq=0;
			atkSeqNow = 0;
		}
	}
	
	void PlayAttack(int id)
	{
		// Ids outside 1 to 3 play nothing.
		switch(id)
		{
			case 1:
				lastAtk = animation.CrossFadeQueued(anim_name[1], 0.3f, QueueMode.PlayNow);
				SendMessage("DoRush", SendMessageOptions.DontRequireReceiver);				
				break;
			case 2:
				lastAtk = animation.CrossFadeQueued(anim_name[2], 0.3f, QueueMode.PlayNow);
				SendMessage("DoRush", SendMessageOptions.DontRequireReceiver);				
				break;
			case 3:
				lastAtk = animation.CrossFadeQueued(anim_name[3], 0.3f, QueueMode.PlayNow);
				SendMessage("DoRushLast", SendMessageOptions.DontRequireReceiver);	
				bAtkLast = true;
				break;
		}			
	}
}
