/*
 * Joystick-driven knight movement with a rush. The left joystick steers relative to the main
 * camera, and a rush started by rushInit or DoRush overrides direction and speed until the knight
 * is within 1 unit of its target. Awake creates two joysticks from one prefab, moves the second to
 * the right edge and fills in the score text. Update smooths the input, runs the rush, applies
 * gravity and moves through the CharacterController. Nothing in this class sets jumping to true.
 */
using UnityEngine;
[RequireComponent(typeof(CharacterController))]
class SuperKnightController : MonoBehaviour
{
	public float speed = 3.0f;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public float smoothSpeed = 10.0f;
	public float smoothDirection = 10.0f;
	public bool canJump = true;
	public GameObject hudObj;
	public int killCount = 0;
	private float verticalSpeed = 0.0f;
	private float moveSpeed = 0.0f;
	private Vector3 moveDirection = Vector3.zero;
	private bool grounded = false;
	private bool jumping = false;
	public float hitTimer = 0.001f;
	public float hitTimerMax = 0.001f;
	public GameObject joystickPrefab;
	public Joystick joystickLeft;
	public Joystick joystickRight;

	public Vector3 rushDestPos;
	public bool rushRunning;
	void Awake()
	{
		moveDirection = transform.TransformDirection(Vector3.forward);
		hudObj = GameObject.Find("CurrentScore"); 
		if (hudObj) {
			hudObj.guiText.text = "" + killCount;
		}
		//create joystick
		if (joystickPrefab) {
			GameObject o = Instantiate(joystickPrefab) as GameObject;
			o.name = "Joystick Left";
			joystickLeft = o.GetComponent<Joystick>();
			
			o = Instantiate(joystickPrefab) as GameObject;
			o.name = "Joystick Right";
			joystickRight = o.GetComponent<Joystick>();
			
			// Enables both joysticks right away. Unity calls OnEnable again after Awake, which
			// only sets the same flags.
			OnEnable();
			
			// By this point o holds the right joystick, so only that one is moved.
			GUITexture gt = o.GetComponent<GUITexture>();
			// Mirrors the left inset onto the right edge: screen 800, x 20 and width 100 give 680.
			float x = Screen.width - gt.pixelInset.x - gt.pixelInset.width;
			gt.pixelInset = new Rect(x, gt.pixelInset.y, gt.pixelInset.width, gt.pixelInset.height);
		}
	}
	
	
	private void UpdateSmoothedMovementDirection()
	{
		Transform cameraTransform = Camera.main.transform;
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		Vector3 targetDirection;
		// Only the left joystick steers; the right one is not read here.
		targetDirection = joystickLeft.position.x * right + joystickLeft.position.y * forward;
		if (targetDirection != Vector3.zero) {
			moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);
			moveDirection = moveDirection.normalized;
		}
		float curSmooth = smoothSpeed * Time.deltaTime;
		if (!grounded) {
			curSmooth *= 0.5f;
		}
		// The 15% boost is applied to the target, so the settled speed ends up above speed rather
		// than equal to it.
		moveSpeed = Mathf.Lerp(moveSpeed, targetDirection.magnitude * speed * 1.15f, curSmooth);
	}
	
	
	void Update()
	{
		
		UpdateSmoothedMovementDirection();

		// Runs after smoothing, so a live rush overrides the joystick's speed and direction for
		// this frame.
		rushUpdate();
		// There is no jump input here; being grounded only resets the vertical speed, so gravity
		// starts again from zero.
		if (grounded) {
			verticalSpeed = 0.0f;
		}
		
		verticalSpeed -= gravity * Time.deltaTime;
		
		Vector3 movement = moveDirection * moveSpeed + new Vector3(0, verticalSpeed, 0);
		movement *= Time.deltaTime;
		
		CharacterController controller = GetComponent<CharacterController>();
		CollisionFlags flags = controller.Move(movement);
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		transform.rotation = Quaternion.LookRotation(moveDirection);
		
		if (grounded && jumping) {
			jumping = false;
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	public void DoRushInit(Vector3 pos) {
		rushInit(pos);
	}
	public void DoRush(Vector3 dir) {
		transform.forward = dir;
		// Turns to dir at once and targets a point 10 units ahead.
		rushDestPos = transform.position + transform.forward * 10;
		rushRunning = true;
	}

	public void rushInit(Vector3 pos) {
		// Casts a ray from a screen point. Only a hit within 100 units starts a rush, aimed 1 unit
		// above the hit point.
		Ray ray = Camera.main.ScreenPointToRay(pos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100.0f)) {
			rushDestPos = hit.point + new Vector3(0, 1, 0);
			rushRunning = true;
		}
	}
	public void rushUpdate() {
		if (rushRunning ) {
			// Example: 10 units from target, speed 3 and curSmooth 0.2. moveSpeed starts at 50 and
			// lerps toward 30, giving 46.
			moveSpeed = 50;
			Vector3 dt = rushDestPos - transform.position;
			dt.y = 0;
			// Only horizontal distance counts because dt.y was zeroed, so a target above or below
			// can still end the rush.
			if (dt.magnitude<1.0f) {
				rushRunning = false;
				moveSpeed = 0;
			}
			if (dt != Vector3.zero) {
				moveDirection = Vector3.Lerp(moveDirection, dt, smoothDirection * Time.deltaTime);
				moveDirection = moveDirection.normalized;
				float curSmooth = smoothSpeed * Time.deltaTime;
				moveSpeed = Mathf.Lerp(moveSpeed, dt.magnitude * speed, curSmooth);
			}
		}
	}
	public float GetSpeed()
	{
		return moveSpeed;
	}
	public bool IsJumping()
	{
		return jumping;
	}
	public Vector3 GetDirection()
	{	
		return moveDirection;
	}
	/// <summary>
	/// Shows killCount, which this class only reads.
	/// </summary>
	public void updateScore() {
		if (hudObj) {
			hudObj.guiText.text = ""+killCount;
		}
	}

	public void OnDisable()
	{
		if (joystickLeft) {
			joystickLeft.enabled = false;
		}
		if (joystickRight) {
			joystickRight.enabled = false;
		}
	}
	
	public void OnEnable()
	{
		if (joystickLeft) {
			joystickLeft.enabled = true;
		}
		if (joystickRight) {
			joystickRight.enabled = true;
		}
	}
}
