/*
 * Keyboard-driven knight movement. Axes relative to the main camera set direction and speed, the
 * jump button sets an upward speed, and each frame gravity and the CharacterController do the
 * rest. DidJump and DidLand go to sibling components such as SuperKnightAnimation, which also
 * reads GetSpeed and IsJumping.
 */
using UnityEngine;

// Require a character controller to be attached to the same game object
[RequireComponent (typeof(CharacterController))]
class SuperKnightController : MonoBehaviour
{
	public float speed = 3.0f;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	
	public float smoothSpeed = 10.0f;
	public float smoothDirection = 10.0f;
	
	public bool canJump = true;
	
	private float verticalSpeed;
	private float moveSpeed;
	
	private bool grounded = false;
	private bool jumping = false;
	
	private Vector3 moveDirection = Vector3.zero;
	
	void Awake ()
	{
		// Keeps moveDirection nonzero for LookRotation before any input arrives.
		moveDirection = transform.TransformDirection(Vector3.forward);
	}
	
	void UpdateSmoothedMovementDirection ()
	{					
		Transform cameraTransform = Camera.main.transform;

		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		
		// A right angle clockwise from forward, seen from above: forward (0,0,1) gives (1,0,0).
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		Vector3 targetDirection = Input.GetAxis("Horizontal") * right + Input.GetAxis("Vertical") * forward;
						
		if (targetDirection != Vector3.zero) {
			moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);			
			moveDirection = moveDirection.normalized;
		}
				
		float curSmooth = smoothSpeed * Time.deltaTime;
		
		if (!grounded) {
			curSmooth *= 0.5f;
		}
		
		// Example at 50 fps with full input and speed 3: curSmooth is 0.2, so moveSpeed goes 0,
		// 0.6, 1.08 and on toward 3.
		moveSpeed = Mathf.Lerp(moveSpeed, targetDirection.magnitude * speed, curSmooth);
	}

	void Update() 
	{		
		UpdateSmoothedMovementDirection();		
		
		if (grounded) 
		{
			verticalSpeed = 0;
			
			if (canJump && Input.GetButton ("Jump"))
			{
				// With jumpSpeed 8 and gravity 20 per second, the upward speed reaches zero after
				// 0.4 s.
				verticalSpeed = jumpSpeed;
				jumping = true;
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}

		verticalSpeed -= gravity * Time.deltaTime;
		
		Vector3 movement = moveDirection * moveSpeed + new Vector3 (0, verticalSpeed, 0);

		movement *= Time.deltaTime;
		
		CharacterController controller = GetComponent<CharacterController>();
		CollisionFlags flags = controller.Move(movement);

		// Grounded is true only when this move hit something below.
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		
		transform.rotation = Quaternion.LookRotation(moveDirection);
		
		if (grounded && jumping) {
			jumping = false;
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
		}
	}

	public float GetSpeed ()
	{
		return moveSpeed;
	}
	
	public bool IsJumping ()
	{
		return jumping;
	}
	
	
	public Vector3 GetDirection ()
	{
		return moveDirection;
	}
}
