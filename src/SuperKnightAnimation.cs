/*
 * Cross-fades a knight between walk and idle loops based on the controller's speed. It holds the
 * jump clip after landBounceTime until DidLand lets it play on.
 */
using UnityEngine;

class SuperKnightAnimation : MonoBehaviour
{
	public float landBounceTime = 0.6f;
	AnimationState lastJump;
	public int bAtk;
	
	void Start ()
	{
		animation.wrapMode = WrapMode.Loop;
		
		AnimationState state_0 = animation["knight_atk"];
		state_0.layer = 1;	
		state_0.enabled = false;
		state_0.wrapMode = WrapMode.Once;
		
		AnimationState state_1 = animation["knight_atk"];
		state_1.layer = 1;	
		state_1.enabled = false;
		state_1.wrapMode = WrapMode.Once;
		
		
	}
	
	void Update ()
	{
		SuperKnightController controller = GetComponent<SuperKnightController>();
		
		float speed  = controller.GetSpeed();
		// Speeds above 0.2 show the walk loop.
		if (speed > 0.2) {
			animation.CrossFade("knight_move");
		} else {
			animation.CrossFade("knight_wait");
		}	

		if (controller.IsJumping() && lastJump.time > landBounceTime)
		{
			lastJump.speed = 0;
		}
	}
	
	void DidJump()
	{		
			lastJump = animation.CrossFadeQueued("knight_wait", 0.3f, QueueMode.PlayNow);
	}
	
	void DidLand()
	{
		lastJump.speed = 1;
	}
}
