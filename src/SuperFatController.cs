/*
 * Moves a character from an on-screen joystick through the required CharacterController and turns
 * button presses into attack messages. SuperFatAnimation answers with FreezMove, FreezFace and
 * their UnFreez forms, which set bMove and bFace. It also sends DoRush or DoRushLast, which start
 * a short lunge that rushUpdate steers each frame. Tagged trail renderers switch on for attacks
 * and skills and off when freezes are released.
 */
using UnityEngine;

// Require a character controller to be attached to the same game object
[RequireComponent (typeof(CharacterController))]
class SuperFatController : MonoBehaviour
{
	public GameObject hudObj;
	/// <summary>
	/// Shown by Awake and updateScore; this class only reads it.
	/// </summary>
	public int killCount;
	
	/// <summary>
	/// Cleared during attacks; Update then zeroes moveSpeed before rushUpdate runs.
	/// </summary>
	public bool bMove = true;
	/// <summary>
	/// Cleared during the last combo step; Update then leaves the rotation as it is.
	/// </summary>
	public bool bFace = true;
	
	/// <summary>
	/// The shortest time between two fire or skill actions while a button is held.
	/// </summary>
	public float hitTimerMax = 0.2f;
	public float hitTimer;
	
	public Vector3 rushDestPos;
	public bool rushRunning;
	/// <summary>
	/// Starting speed of a lunge: DoRush sets it to 1 and DoRushLast to 5.
	/// </summary>
	public int rushMoveSpeed;
	
	public float speed = 3.0f;	
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	
	public float smoothSpeed = 10.0f;
	public float smoothDirection = 10.0f;
	
	public bool canJump = true;
	
	public GameObject joystickPrefab;
	
	public Joystick joystickLeft;
	public Joystick joystickRight;
	public Joystick joystickCenter;

	private float verticalSpeed;
	private float moveSpeed;
	
	private bool grounded = false;
	private bool jumping = false;
	
	private Vector3 moveDirection = Vector3.zero;
	
	void FreezMove()
	{
		bMove = false;
	}
	
	void UnFreezMove()
	{
		bMove = true;
		
		SwitchTrail(0,false);
		SwitchTrail(1,false);
	}
	
	void FreezFace()
	{
		bFace = false;
	}
	
	void UnFreezFace()
	{
		bFace = true;
		
		SwitchTrail(0,false);
		SwitchTrail(1,false);
	}
	
	/// <summary>
	/// Id 0 picks the skill trail tag and id 1 the attack trail tag. The first object with that tag
	/// has its TrailRenderer switched on or off.
	/// </summary>
	void SwitchTrail(int id, bool b)
	{
		string strID = string.Empty;
		
		if(id==0) strID = "trail_skill";
		if(id==1) strID = "trail_atk";
		
		GameObject obj = GameObject.FindGameObjectWithTag(strID);

		if(obj)
		{
			TrailRenderer render = obj.GetComponent<TrailRenderer>();
			render.enabled = b;
		}
	}

	void Awake ()
	{
		moveDirection = transform.TransformDirection(Vector3.forward);
		
		hudObj = GameObject.Find("CurrentScore");
		if(hudObj)
		{
			// Concatenating with an empty string turns killCount into text.
			hudObj.guiText.text = string.Empty+killCount;
		}
		
		if (joystickPrefab) 
		{
			GameObject joysticksObject = Instantiate(joystickPrefab) as GameObject;
			joysticksObject.name = "Joystick Left";
 
			joystickLeft = joysticksObject.GetComponent<Joystick>();
 
			GameObject joysticksObject2 = Instantiate(joystickPrefab) as GameObject;
			joysticksObject2.name = "Joystick Right";
			
			joystickRight = joysticksObject2.GetComponent<Joystick>();
			
			GameObject joysticksObject3 = Instantiate(joystickPrefab) as GameObject;
			joysticksObject3.name = "Joystick Center";
			
			joystickCenter = joysticksObject3.GetComponent<Joystick>();
			
			GUITexture guiTexture = joysticksObject2.GetComponent<GUITexture>();
			// Mirrors the left inset onto the right edge. Example: screen width 800, inset x 20
			// and width 100 give x = 680, leaving the same 20-pixel margin on the right.
			float x = Screen.width - guiTexture.pixelInset.x - guiTexture.pixelInset.width;
			guiTexture.pixelInset = new Rect(x, guiTexture.pixelInset.y, guiTexture.pixelInset.width, guiTexture.pixelInset.height);
			
			guiTexture = joysticksObject3.GetComponent<GUITexture>();
			// Same mirror, moved one more width to the left. With the numbers above x2 = 580,
			// placing this joystick just left of the right one.
			float x2 = Screen.width - guiTexture.pixelInset.x - guiTexture.pixelInset.width*2;
			guiTexture.pixelInset = new Rect(x2, guiTexture.pixelInset.y, guiTexture.pixelInset.width, guiTexture.pixelInset.height);
		}
		
		SwitchTrail(0,false);
		SwitchTrail(1,false);
	}
	
	void UpdateSmoothedMovementDirection ()
	{					
		Transform cameraTransform = Camera.main.transform;

		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		// Only the left joystick drives movement; its x and y act like the horizontal and vertical
		// axes.
		Vector3 targetDirection = joystickLeft.position.x * right + joystickLeft.position.y * forward;
						
		if (targetDirection != Vector3.zero) {
			moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);			
			moveDirection = moveDirection.normalized;
		}
				
		float curSmooth = smoothSpeed * Time.deltaTime;
		
		if (!grounded) {
			curSmooth *= 0.5f;
		}
		
		moveSpeed = Mathf.Lerp(moveSpeed, targetDirection.magnitude * speed, curSmooth);
	}

	void Update() 
	{		
		UpdateSmoothedMovementDirection();		
		
			
		// Zeroing here, after smoothing and before rushUpdate, stops walking during attacks but
		// still lets a lunge move the character.
		if(!bMove) {
			moveSpeed = 0;
		}
		
		rushUpdate();	
		
		if (grounded) 
		{
			verticalSpeed = 0;
			
			if (canJump && Input.GetButton ("Jump"))
			{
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

		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		
		if(bFace)
		{
			// While bFace is false the rotation is left alone, even if moveDirection changes.
			transform.rotation = Quaternion.LookRotation(moveDirection);
		}
		
		if (grounded && jumping) {
			jumping = false;
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
		}
		
		
		// Counts down the cooldown that DoFire and DoSkill set.
		if(hitTimer>0) hitTimer -= Time.deltaTime;
		
		if(Input.GetButton("Fire1"))
		{
			// Holding the button calls DoFire every frame, and the cooldown limits it to one
			// DidFire every 0.2 s.
			DoFire();
		}
		
		if(Input.GetButton("Fire2"))
		{
			DoSkill();
		}
	}
	
	public void DoFire()
	{
		// Both actions share hitTimer, so a fire in one frame blocks a skill in that same frame.
		if(hitTimer<=0)
		{
			SwitchTrail(0,false);
			SwitchTrail(1,true);
			SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
			hitTimer = hitTimerMax;
		}
	}
	
	public void DoSkill()
	{
		if(hitTimer<=0)
		{
			SwitchTrail(0,true);
			SwitchTrail(1,false);
			
			SendMessage("DidAttakSkill", SendMessageOptions.DontRequireReceiver);
			
			hitTimer = hitTimerMax;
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
	
	public void CameraShake()
	{		
		GameObject carmera = GameObject.Find("Main Camera");
		if(carmera)
		{
			// CompleteOthers plays the shake after the camera's current clips finish. A fade
			// length of 0 means no blend.
			carmera.animation.CrossFadeQueued("camera_shake", 0, QueueMode.CompleteOthers);
		}
	}
	
	// hud score
	public void updateScore()
	{
		if(hudObj)
		{
			hudObj.guiText.text = string.Empty+killCount;
		}
	}
	
	public void OnDisable ()
	{
		if(joystickLeft) {
			joystickLeft.enabled = false;
		}
		if(joystickRight) {
			joystickRight.enabled = false;
		}
		if(joystickCenter) {
			joystickCenter.enabled = false;
		}
	}
 
	/// <summary>
	/// Unity calls this after Awake and on each re-enable, so the joysticks created in Awake come
	/// back on with the controller.
	/// </summary>
	public void OnEnable (){
		if(joystickLeft) {
			joystickLeft.enabled = true;
		}
		if(joystickRight) {
			joystickRight.enabled = true;
		}
		if(joystickCenter) {
			joystickCenter.enabled = true;
		}
	}

	public void DoRushLast()
	{
		rushMoveSpeed = 5;
		
		// Both lunges aim 2 units ahead of the current facing; they differ only in starting speed.
		rushDestPos = transform.position + transform.forward*2f;
		rushRunning = true;
	}
	
	public void DoRush()
	{
		rushMoveSpeed = 1;
		
		rushDestPos = transform.position + transform.forward*2f;
		rushRunning = true;
	}
	
	public void rushUpdate()
	{
		//-- rush
		if(rushRunning)
		{
			moveSpeed = rushMoveSpeed;
			
			Vector3 rushDirection = rushDestPos - this.transform.position;
			rushDirection.y=0;			
			
			// The rush stops within 1 unit of the target on the ground plane. The steering below
			// still runs on that frame because the offset is not yet zero.
			if(rushDirection.magnitude < 1.0f)
			{
				rushRunning = false;
				moveSpeed = 0;
			}
					
			if (rushDirection != Vector3.zero) {
				moveDirection = Vector3.Lerp(moveDirection, rushDirection, smoothDirection * Time.deltaTime);
				moveDirection = moveDirection.normalized;
				float curSmooth = smoothSpeed * Time.deltaTime;
				// Example: 2 units from target, speed 3, curSmooth 0.2 at 50 fps. moveSpeed moves
				// from 1 toward 6, giving 2 on the first frame.
				moveSpeed = Mathf.Lerp(moveSpeed,rushDirection.magnitude*speed,curSmooth);
			}			
		}
	}
}
