/*
 * Moves a character from keyboard axes relative to the main camera, through the required
 * CharacterController. Each Update smooths direction and speed, applies gravity, moves the
 * character and sends DidJump and DidLand to sibling components. GetSpeed, IsJumping and
 * GetDirection expose the result to animation scripts.
 */
using UnityEngine;

// Require a character controller to be attached to the same game object
[RequireComponent (typeof(CharacterController))]
class SuperCorpseController : MonoBehaviour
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
		// Starting from the object's own facing keeps moveDirection nonzero, which LookRotation in
		// Update needs.
		moveDirection = transform.TransformDirection(Vector3.forward);
	}
	
	void UpdateSmoothedMovementDirection ()
	{					
		Transform cameraTransform = Camera.main.transform;

		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		
		// Forward turned 90° around the vertical axis: forward (0,0,1) gives right (1,0,0).
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		Vector3 targetDirection = Input.GetAxis("Horizontal") * right + Input.GetAxis("Vertical") * forward;
						
		// With no input the last direction is kept, so the character keeps facing the way it last
		// moved.
		if (targetDirection != Vector3.zero) {
			moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);			
			moveDirection = moveDirection.normalized;
		}
				
		float curSmooth = smoothSpeed * Time.deltaTime;
		
		if (!grounded) {
			// Halved smoothing makes speed change more slowly while airborne.
			curSmooth *= 0.5f;
		}
		
		// Example: both axes at 1 give a magnitude of about 1.41, so with speed 3 the target speed
		// is about 4.24.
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
				// The jump button leaves verticalSpeed at zero here; it only sets jumping and
				// sends DidJump.
				verticalSpeed = .0f;
				jumping = true;
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}

		verticalSpeed -= gravity * Time.deltaTime;
		
		Vector3 movement = moveDirection * moveSpeed + new Vector3 (0, verticalSpeed, 0);

		movement *= Time.deltaTime;
		
		CharacterController controller = GetComponent<CharacterController>();
		CollisionFlags flags = controller.Move(movement);

		// Grounded comes from this frame's move and decides jumping in the next Update.
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		
		transform.rotation = Quaternion.LookRotation(moveDirection);
		
		// Landing is reported once, on the first grounded frame after a jump.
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
