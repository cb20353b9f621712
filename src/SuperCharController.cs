/*
 * Moves and fights as a player character on Unity's CharacterController. Each Update counts down
 * the status and cooldown timers and turns joystick input into a camera-relative, smoothed
 * direction and speed. It then applies gravity, moves the controller and runs periodic rush hit
 * checks for dodging mechs or flying characters. Action entry points (DoFire, DoSkill, DoSuper,
 * DoDodge) check death and cooldowns, then broadcast SendMessage events for other components on
 * the object. OnAttack and OnAttackRush take an AnimationEvent, fetch shape data for that frame,
 * test each tagged target with CheckInRange and apply hits through _ExecuteHit. updateScore then
 * reports the accumulated hitCount as a combo.
 */
using System.Xml.Xsl;
using UnityEngine;

/// <summary>
/// Guarantees the CharacterController that Start caches and Update calls Move on every frame.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class SuperCharController : MonoBehaviour
{
    public Joystick joystickLeft;
    public Joystick joystickRight;
    public Joystick joystickCenter;

    public bool UseKeyboardMove;

    public GameObject objMain;

    /// <summary>
    /// Counts targets hit by _ExecuteHit since the last updateScore, which reports it and resets it
    /// to 0 only when it is positive.
    /// </summary>
    public int hitCount = 0;
    public MainController controlleMain;

    private SuperCharAnimation pCharAnimation;
    private CCharacterAttr m_Attr;
    /// <summary>
    /// Final cap is built in two steps, Awake before Start: non-mixed characters scale it by 0.66,
    /// then Start multiplies by Attr.MoveSpeed, e.g. 1.5 × 0.66 × 1.2 = 1.188.
    /// </summary>
    private float max_speed = 1.5f;
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    /// <summary>
    /// Both smoothing rates are per second and get multiplied by Time.deltaTime, so 10 at 60 fps
    /// gives a Lerp factor near 0.167 per frame; Lerp clamps its factor to 1, so very large rates
    /// snap instantly.
    /// </summary>
    public float smoothSpeed = 10.0f;
    public float smoothDirection = 10.0f;
    public bool canJump = true;

    private CharacterController controller;
    private GameObject pathfindObj;
    private PathFinder pPathFinder;

    private JoystickUI mJoystickUI;

    public bool bMove = true;                   //是否允许移动
    public bool bFace = true;                   //是否转面向
    public bool bInit = true;

    /// <summary>
    /// Each cooldown is set to its Max when the action fires and counts down in Update; the action
    /// is allowed again once it is at or below 0.
    /// </summary>
    private float AttackTimer = 0;               //按键 0.2秒内不允许攻击
    private float AttackTimerMax = 0.2f;
    private float SkillTimer = 0;                //按键 0.2秒内不允许技能
    private float SkillTimerMax = 0.2f;
    /// <summary>
    /// Also paces the rush hit checks in Update: when it reaches 0 the checks run once and it is
    /// reset to hitRushTimerMax.
    /// </summary>
    private float hitRushTimer = 0;              //击中时 0.3秒才能再移动？
    private float hitRushTimerMax = 0.3f;

    /// <summary>
    /// Damage multiplier for OnAttackRush hits; the result is truncated to int, so a base 100
    /// becomes 5 and a base 15 becomes 0.
    /// </summary>
    private float fRushFactor = 0.05f;           //魔女冲刺攻击，敌人受创因子

    private GameObject dragAtk_trail;
    private GameObject dragSkill_trail;

    public bool bMixed;
    public bool bMech;

    private GameObject cameraObj;
    private SmoothFollow cameraContorller;
    /// <summary>
    /// While positive the camera's follow target is detached; Update restores it to this object
    /// when the countdown drops below zero.
    /// </summary>
    private float cameraFreeTimer;
    private float cameraFreeTimerMax = 0.5f;

    /// <summary>
    /// DoRush and DoRushLast write these rush fields; this class does not read them.
    /// </summary>
    public Vector3 rushDestPos;
    public bool rushRunning = false;            //为冲刺动作
    public float rushTimer;
    public float rushMaxTime = 1.3f;            //冲刺的最迟时间
    public float rushMoveSpeed;                 //冲刺的速度

    /// <summary>
    /// Update resets this to 0 on grounded frames and then subtracts gravity × deltaTime, so even
    /// grounded frames push slightly down and Move keeps reporting a collision below.
    /// </summary>
    private float verticalSpeed;                //垂直方向的速度
    /// <summary>
    /// Kept normalized by the setter and the smoothing code; Awake starts it at the object's world
    /// forward.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;//移动方向
    private float moveSpeed;

    // Movement system
    private bool grounded;//脚底触地判断
    private bool jumping;

    //AP系统控制点位置
    private Transform transformAP;
    //攻击提示AP系统标识贴图的比例
    private Vector3 vAtkHintScale;
    public bool bAtkHint = false;                    //攻击提示，用于调试
    public GameObject hintAtkMarkPrefab;             //攻击提示位置标记，用于调试

    private bool bDead;
    /// <summary>
    /// Fixed event used by the mech dodge rush so OnAttackRush reads the frame data stored under
    /// its string, time and int parameters.
    /// </summary>
    private AnimationEvent evt_super;

    /// <summary>
    /// Each status flag below has its own countdown, which Update clears once it drops below zero.
    /// </summary>
    private bool bInvincible;   //用于解决不停被攻击的无敌
    private float invincibleTimer;

    private bool bArmorBreak;   //是否破甲状态
    private float armorbreakTimer;

    private bool bSuperArmor;   //是否霸体状态
    private float superarmorTimer;

    private CMainPlayer m_pMainPlayer;


    private void Awake()
    {
        bDead = false;
        // At 45 per second the direction Lerp factor is about 0.75 per frame at 60 fps, so
        // non-mixed characters turn almost instantly.
        if (!bMixed)
        {
            // 机械角色 转向速度
            smoothDirection = 45;
        }
        if (!bMixed)
        {
            // 机械角色 角色加速度 缩小
            max_speed *= 0.66f;
        }
        vAtkHintScale = new Vector3(20, 20, 20);
        moveDirection = transform.TransformDirection(Vector3.forward);
        // When no object has this tag, controlleMain stays null: pause checks are skipped,
        // updateScore does nothing and MainPlayer falls back to the parent's CMainPlayer.
        objMain = GameObject.FindGameObjectWithTag("main_control");
        if (objMain)
        {
            controlleMain = objMain.GetComponent<MainController>();
        }
        // Arms the one-shot step in the first Update that hides both drag trails and the super
        // effect.
        resetInit();

        evt_super = new AnimationEvent();
        evt_super.time = 0.5f;
        evt_super.intParameter = 1;
        evt_super.stringParameter = "horse_skill_atk01";
    }

    /// <summary>
    /// Depth-first search that checks each child's tag before descending into it and returns the
    /// first match. The passed transform's own tag is never checked, and the result is null when
    /// nothing matches.
    /// </summary>
    private GameObject FindTrailDummy(Transform transform, string tag)
    {
        for (int index = 0; index != transform.GetChildCount(); index++)
        {
            Transform trans = transform.GetChild(index);
            if (trans.gameObject.tag == tag)
            {
                return trans.gameObject;
            }
            else
            {
                GameObject sobj = FindTrailDummy(trans, tag);
                if (sobj)
                {
                    return sobj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Corpse-tagged targets are range-tested against their NPCAnimation.APControl point when one
    /// exists, otherwise against their pivot; a null target yields Vector3.zero.
    /// </summary>
    private Vector3 _GetTargetPosition(GameObject target)
    {
        if (target)
        {
            NPCAnimation pAnimation =target.GetComponent<NPCAnimation>();
            if (pAnimation && pAnimation.APControl)
            {
                return pAnimation.APControl.position;
            }
            else
            {
                return target.transform.position;
            }           
        }
        else
        {
            return Vector3.zero;
        }
    }

	void Start ()
    {
        // Runs after Awake, so this multiplies the already reduced non-mixed speed.
        if (Attr)
        {
            max_speed *= Attr.MoveSpeed;
        }
        pCharAnimation = GetComponent<SuperCharAnimation>();
        controller = GetComponent<CharacterController>();
        // Found by name; when it is missing, CameraShake and DoCameraFree do nothing.
        cameraObj = GameObject.Find("Main Camera");
        if (cameraObj)
        {
            cameraContorller = cameraObj.GetComponent<SmoothFollow>();
        }
        pathfindObj = GameObject.Find("PathFind");
        if (pathfindObj)
        {
            pPathFinder = pathfindObj.GetComponent<PathFinder>();
        }
        // When this UI exists, Update drives movement from it each frame and zeroes moveSpeed
        // whenever it reports no movement.
        GameObject joystick = GameObject.Find("hud_Joystick_button");
        if (joystick)
        {
            mJoystickUI = joystick.GetComponent<JoystickUI>();
            if (mJoystickUI)
            {
                mJoystickUI.enabled = true;
            }
        }
        
    }

    /// <summary>
    /// Falls back to GetComponent while the cache is null, so callers that run before Start still
    /// get the component.
    /// </summary>
    private SuperCharAnimation CharAnimation
    {
        get
        {
            if (pCharAnimation == null)
            {
                pCharAnimation = GetComponent<SuperCharAnimation>();
            }
            return pCharAnimation;
        }
    }
    private CCharacterAttr Attr
    {
        get
        {
            if (m_Attr == null)
    	    {
                m_Attr = GetComponent<CCharacterAttr>();
    	    }
            return m_Attr;
        }
    }

    public void resetInit()
    {
        bInit = true;
    }

    /// <summary>
    /// Normalizes the value; a zero vector stays zero, and Update then skips the facing rotation.
    /// </summary>
    public Vector3 MoveDirection
    {
        set { moveDirection = value.normalized; }
    }

    /// <summary>
    /// Uses the main controller's player when a controller was found, otherwise the parent's
    /// CMainPlayer; the result is cached once non-null.
    /// </summary>
    CMainPlayer MainPlayer
    {
        get
        {
            if (m_pMainPlayer == null)
            {
                m_pMainPlayer = controlleMain ? controlleMain.GetPlayer() : transform.parent.GetComponent<CMainPlayer>();
            }
            return m_pMainPlayer;
        }
    }

    /// <summary>
    /// Computes movement from joystickLeft in the same way as JoystickMove. It first zeroes speed
    /// when dead or when input is paused, and returns without change when there is no main camera.
    /// </summary>
    void UpdateSmoothedMovementDirection()
    {
        if (bDead || (controlleMain && controlleMain.IsPauseInput))
        {
            moveSpeed = 0;
            return;
        }
        if (Camera.main == null)
        {
            return;
        }

        Transform cameraTransform = Camera.main.transform;
        Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
        // Flattening to the ground plane keeps camera pitch from slowing movement or tilting it
        // into the ground.
        forward.y = 0; //向前方向的矩阵左边为0
        forward = forward.normalized;
        // Rotates the flat forward 90 degrees about Y, e.g. forward (0,0,1) gives right (1,0,0).
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        // 得到当前投位置
        Vector3 targetDirection = Vector3.zero;
        if (joystickLeft) //判断是否存在左边的虚拟操控杆
        {
            targetDirection = joystickLeft.position.x * right + joystickLeft.position.y * forward;
        }
        // 平滑移动
        if (targetDirection != Vector3.zero)
        {
            moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);
            moveDirection = moveDirection.normalized;
        }
        float smooth = smoothSpeed * Time.deltaTime;
        if (!grounded)
        {
            smooth *= 0.5f;
        }
        // Any nonzero input becomes full speed, so stick deflection only steers and does not scale
        // speed.
        float targetSpeed = targetDirection.magnitude;
        if (targetSpeed > 0)
        {
            targetSpeed = 1.0f;
        }
        // Eases toward the cap, e.g. from 0 toward 0.99 with factor 0.167 gives about 0.165 after
        // one frame.
        moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed * max_speed, smooth);
    }

    /// <summary>
    /// Same gate as the start of UpdateSmoothedMovementDirection, without touching moveSpeed.
    /// </summary>
    public bool CanMove()
    {
        if (bDead || (controlleMain && controlleMain.IsPauseInput))
        {
            return false;
        }
        if (Camera.main == null)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Input-driven twin of UpdateSmoothedMovementDirection with no death, pause or camera checks,
    /// so Camera.main must be non-null here.
    /// </summary>
    public void JoystickMove(Vector2 vec)
    {
        Transform cameraTransform = Camera.main.transform;
        Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
        forward.y = 0; //向前方向的矩阵左边为0
        forward = forward.normalized;
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        // 得到当前投位置
        Vector3 targetDirection = Vector3.zero;
        targetDirection = vec.x * right + vec.y * forward;

        // 平滑移动
        if (targetDirection != Vector3.zero)
        {
            moveDirection = Vector3.Lerp(moveDirection, targetDirection, smoothDirection * Time.deltaTime);
            moveDirection = moveDirection.normalized;
        }
        float smooth = smoothSpeed * Time.deltaTime;
        if (!grounded)
        {
            smooth *= 0.5f;
        }
        float targetSpeed = targetDirection.magnitude;
        if (targetSpeed > 0)
        {
            targetSpeed = 1.0f;
        }
        moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed * max_speed, smooth);
    }

    void Update()
    {
        // Revival: once OnDead has set bDead, HP rising above 0 clears it, grants 3 seconds of
        // invincibility and sends OnResurrect.
        if (bDead)
        {
            if (Attr && Attr.HP > 0)
            {
                bDead = false;
                SetInvincibleTime(3);
                SendMessage("OnResurrect", SendMessageOptions.DontRequireReceiver);
            }
        }

        if (bInvincible)
        {
            invincibleTimer -= Time.deltaTime;
            if (invincibleTimer < 0)
            {
                bInvincible = false;
            }
        }

        if (bArmorBreak)
        {
            armorbreakTimer -= Time.deltaTime;
            if (armorbreakTimer < 0)
            {
                bArmorBreak = false;
            }
        }

        if (bSuperArmor)
        {
            superarmorTimer -= Time.deltaTime;
            if (superarmorTimer < 0)
            {
                bSuperArmor = false;
            }
        }

        // One-shot reset armed by resetInit.
        if (bInit)
        {
            bInit = false;
            HideDragAll();
            SuperSFX(false);
        }

        if (mJoystickUI != null)
        {
            if (mJoystickUI.IsMoving)
            {
                JoystickMove(mJoystickUI.GetMove());
            }
            else
            {
                moveSpeed = 0;
            }
        }

        // 不允许移动
        if (!bMove)
        {
            moveSpeed = 0;
        }

        if (bDead)
        {
            moveSpeed = 0;
        }

        if (grounded)
        {
            verticalSpeed = 0.0f;
        }
        // Gravity accumulates only while airborne, e.g. 20 × 0.5 s gives −10 before scaling by
        // deltaTime.
        verticalSpeed -= gravity * Time.deltaTime;
        Vector3 movement = new Vector3(0, verticalSpeed, 0);
        // While flying (until the fly-end wait starts), horizontal motion is a fixed 1.6 along the
        // current facing, ignoring input.
        if (CharAnimation && CharAnimation.bFly && !CharAnimation.bWaitFlyEnd)
        {
            movement += transform.forward * 1.6f;
        }
        else
        {
            movement += moveDirection * moveSpeed;
        }

        // The velocity is per second, so it is scaled by frame time before Move.
        movement *= Time.deltaTime; //根据时间进行检查

        CollisionFlags collisionFlags = controller.Move(movement);//使用角色单位框架控制物体移动
        // Stored for the next frame; the check only sees this frame's Move.
        grounded = (collisionFlags & CollisionFlags.CollidedBelow) != 0;//用于判断是否接触地面

        // Facing follows the move direction unless FreezFace cleared bFace.
        if (bFace && moveDirection != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(moveDirection);
        }

        // Sends DidLand on the first grounded frame while jumping is set, then clears it so the
        // message fires once.
        if (grounded && jumping)
        {
            jumping = false;
            SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
        }

        if (AttackTimer > 0)
        {
            AttackTimer -= Time.deltaTime;
        }

        if (SkillTimer > 0)
        {
            SkillTimer -= Time.deltaTime;
        }

        if (hitRushTimer > 0)
        {
            hitRushTimer -= Time.deltaTime;
        }

        // The restore happens only on the frame the countdown crosses below zero.
        if (cameraFreeTimer > 0)
        {
            cameraFreeTimer -= Time.deltaTime;    //相机是否执行方法，前提时间大于0
            if (cameraFreeTimer < 0)
            {
                if (cameraObj && cameraContorller)
                {
                    cameraContorller.target = base.gameObject.transform;
                }
            }
        }

        // Every hitRushTimerMax seconds, a dodging mech deals a rush attack using evt_super and a
        // flying character hits nearby small enemies.
        if (hitRushTimer <= 0)
        {
            if (bMech && CharAnimation && CharAnimation.lastDodge)
            {
                OnAttackRush(evt_super);
            }
            if (CharAnimation && CharAnimation.bFly)
            {
                OnFlyRush();
            }
            hitRushTimer = hitRushTimerMax;
        }

        UpdateAP();
    }

    /// <summary>
    /// Re-finds "APControl" through CGameObjectUtil.FindTransformWithName every frame, so
    /// transformAP becomes null whenever that lookup returns nothing.
    /// </summary>
    private void UpdateAP()
    {
        Transform transAP = null;
        transAP = CGameObjectUtil.FindTransformWithName(base.gameObject.transform, "APControl");
        transformAP = transAP;

    }

    /// <summary>
    /// Only ever extends the remaining time: with 2 s left, a call with 1 keeps 2.
    /// </summary>
    public void SetInvincibleTime(float time)
    {
        bInvincible = true;             //无敌时间开启
        if (invincibleTimer < time)
        {
            invincibleTimer = time;
        }
    }

    /// <summary>
    /// Non-mixed characters in a skill attack count as invincible regardless of the timer.
    /// </summary>
    public bool IsInvincible()
    {
        if (!bMixed && CharAnimation && CharAnimation.bAtkSkill)
        {
            return true;
        }
        return bInvincible;             //是否正处于无敌状态
    }

    /// <summary>
    /// Unlike SetInvincibleTime, this overwrites the remaining time, so a shorter call shortens it.
    /// </summary>
    public void SetArmorBreak(float time)
    {
        bArmorBreak = true;
        armorbreakTimer = time;
    }

    public bool IsArmorBreak()
    {
        return bArmorBreak;
    }

    public void SetSuperArmor(float time)
    {
        bSuperArmor = true;
        superarmorTimer = time;
    }

    public bool IsSuperArmor()
    {
        return bSuperArmor;
    }

    public float GetSpeed()
    {
        return moveSpeed;
    }

    /// <summary>
    /// When the joystick UI exists, Update overwrites this on the next frame.
    /// </summary>
    public void SetSpeed(float speed)
    {
        moveSpeed = speed;
    }

    public bool IsJumping()
    {
        return jumping;
    }

    public Vector3 GetDirection()
    {
        return moveDirection;
    }

    // 不动
    public void FreezMove()
    {
        bMove = false;
    }

    // 可动
    public void UnFreezMove()
    {
        bMove = true;
    }

    // 不面向
    public void FreezFace()
    {
        bFace = false;
    }

    // 可面向
    public void UnFreezFace()
    {
        bFace = true;
    }

    public void ShowDragSkill()
    {
        SwitchTrail(0, true);
    }

    public void ShowDragAtk()
    {
        SwitchTrail(1, true);
    }

    public void HideDragAll()
    {
        SwitchTrail(0, false);
        SwitchTrail(1, false);
    }

    /// <summary>
    /// Id 0 caches the object tagged "trail_skill" in dragAtk_trail, and id 1 caches the object
    /// tagged "trail_atk" in dragSkill_trail. Other ids do nothing. Each lookup repeats while its
    /// cache is null.
    /// </summary>
    public void SwitchTrail(int id, bool b)
    {
        GameObject obj = null;
        if (id == 0)
        {
            if (dragAtk_trail == null)
            {
                dragAtk_trail = CGameObjectUtil.FindObjectWithTag(transform, "trail_skill");  //根据trail_skill的tag标记动态 实现技能拖尾
            }
            obj = dragAtk_trail;
        }
        else if (id == 1)
        {
            if (dragSkill_trail == null)
            {
                dragSkill_trail = CGameObjectUtil.FindObjectWithTag(transform, "trail_atk");  //根据trail_atk的tag标记动态 实现攻击拖尾
            }
            obj = dragSkill_trail;
        }
        if (obj)
        {
            TrailRenderer trail = obj.GetComponent<TrailRenderer>();  //获取当前的Transform的TrailRenderer组件
            trail.enabled = b;  //打开拖尾

            XMotionTrail xmtrail = obj.GetComponent<XMotionTrail>();//获取当前的Transform的XMotionTrail组件
            if (xmtrail)
            {
            	xmtrail.m_turnOn = b;  //打开xmMotion拖尾
            }
        }
    }

    public void CameraShake()
    {
        if (cameraObj && cameraContorller)
        {
           cameraContorller.DoShake();
        }
    }

    /// <summary>
    /// Detaches the camera for cameraFreeTimerMax seconds; a new call restarts the countdown.
    /// </summary>
    private void DoCameraFree()
    {
        DoCameraFree(cameraFreeTimerMax); //相机执行DoCameraFree方法已0.5秒作为限制
    }

    private void DoCameraFree(float time)
    {
        if (cameraObj)
        {
            if (cameraContorller)
            {
                cameraContorller.target = null;//解除跟随
            }
            cameraFreeTimer = time;//重新赋值，相当于重新计数
        }
    }

    /// <summary>
    /// Reports one combo update and one camera shake per batch of hits; mixed characters always
    /// pass false for the skill flag.
    /// </summary>
    public void updateScore()
    {
        if (controlleMain && hitCount > 0)
        {
            if (bMixed)
            {
                controlleMain.UpdateComboCount(hitCount, false);
            }
            else if (CharAnimation)
            {
                controlleMain.UpdateComboCount(hitCount, CharAnimation.bAtkSkill);
            }
            CameraShake();
            hitCount = 0;
        }
    }

    /// <summary>
    /// Keeps joystick input components in step with this component's enabled state; OnEnable
    /// reverses it.
    /// </summary>
    public void OnDisable()
    {
        if (joystickLeft)
        {
            joystickLeft.enabled = false;
        }
        if (joystickRight)
        {
            joystickRight.enabled = false;
        }
        if (joystickCenter)
        {
            joystickCenter.enabled = false;
        }
        if (mJoystickUI)
        {
            mJoystickUI.enabled = false;
        }
    }
    public void OnEnable()
    {
        if (joystickLeft)
        {
            joystickLeft.enabled = true;
        }
        if (joystickRight)
        {
            joystickRight.enabled = true;
        }
        if (joystickCenter)
        {
            joystickCenter.enabled = true;
        }
        if (mJoystickUI)
        {
            mJoystickUI.enabled = true;
        }
    }

    /// <summary>
    /// Fires at most once per AttackTimerMax seconds and returns whether it fired, so callers can
    /// tell throttled presses apart.
    /// </summary>
    public bool DoFire()       //开火
    {
        if (bDead)
        {
            return false;
        }

        if (AttackTimer <= 0)
        {
            ShowDragAtk();
            SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
            AttackTimer = AttackTimerMax;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also refused during a skill attack, so skills cannot chain while bAtkSkill is set.
    /// </summary>
    public bool DoSkill()
    {
        if (bDead || (CharAnimation && CharAnimation.bAtkSkill))
        {
            return false;
        }

        if (SkillTimer <= 0)
        {
            ShowDragSkill();
            SendMessage("DidAttakSkill", SendMessageOptions.DontRequireReceiver);
            SkillTimer = SkillTimerMax;
            return true;
        }
        return false;
    }

    /// <summary>
    /// No cooldown here; only death and an ongoing skill attack block it.
    /// </summary>
    public bool DoSuper()
    {
        if (bDead || (CharAnimation && CharAnimation.bAtkSkill))
        {
            return false;
        }

        SendMessage("DidRobotSkill", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Setting hitRushTimer delays the next rush hit check by a full hitRushTimerMax after the
    /// dodge starts.
    /// </summary>
    public bool DoDodge()
    {
        if (bDead || (CharAnimation && CharAnimation.bAtkSkill))
        {
            return false;
        }

        hitRushTimer = hitRushTimerMax;
        SendMessage("DidDodge", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Stores a destination 0.7 units ahead with speed 1.7; DoRush differs only in its speed of
    /// 0.3.
    /// </summary>
    public void DoRushLast()
    {
        if (bDead)
        {
            return;
        }

        rushMoveSpeed = 1.7f;
        rushDestPos = transform.position + transform.forward * 0.7f;
        rushRunning = true;
        rushTimer = rushMaxTime;
    }

    public void DoRush()
    {
        if (bDead)
        {
            return;
        }

        rushMoveSpeed = 0.3f;
        rushDestPos = transform.position + transform.forward * 0.7f;
        rushRunning = true;
        rushTimer = rushMaxTime;
    }

    public void SuperStart()
    {
        SuperTrail(true);
        HideDragAll();
    }

    public void SuperEnd()
    {
        SuperTrail(false);
    }

    /// <summary>
    /// The tag lookup is scene-wide and uses the first match, which need not belong to this
    /// character.
    /// </summary>
    public void SuperTrail(bool b)
    {
        string tag="trail_super";
        GameObject obj = GameObject.FindGameObjectWithTag(tag); //获取带有Tag标签里=“trail_super"
        if (obj)
        {
            TrailRenderer trail = obj.GetComponent<TrailRenderer>();
            trail.enabled = b;
        }
    }

    /// <summary>
    /// Same scene-wide tag lookup; the whole hierarchy under the found object is switched on or
    /// off.
    /// </summary>
    public void SuperSFX(bool b)
    {
        string tag = "sfx_super";
        GameObject obj = GameObject.FindGameObjectWithTag(tag);  //获取带有Tag标签里=“sfx_super"
        if (obj)
        {
            obj.SetActiveRecursively(b);   //激活或挂起这个物体
        }
    }

    /// <summary>
    /// Hits each "seobj" within 0.9 units at full damage with a default AnimationEvent; there is no
    /// shape test here.
    /// </summary>
    public void OnFlyRush()				//飞行时受到的攻击冲击
    {
        // 小怪攻击
        GameObject[] sobjList = GameObject.FindGameObjectsWithTag("seobj");
        foreach (GameObject sobj in sobjList)  //遍历指定标记的物体
        {
            if ((sobj.transform.position - transform.position).magnitude < 0.9f)
            {
                _ExecuteHit(sobj, new AnimationEvent(), 1f);
            }
        }
    }

    public void OnAttackRush(AnimationEvent evt)
    {
        // Shape data for the current animation frame: IP1 selects the shape type and FP1–FP5 are
        // its parameters for CheckInRange.
        BscFrameData pData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        // 怪物攻击
        GameObject[] sobjList = GameObject.FindGameObjectsWithTag("corpse");
        foreach (GameObject sobj in sobjList)
        {
            if (sobj.transform && CheckInRange(_GetTargetPosition(sobj), pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
            {
                _ExecuteHit(sobj, evt, fRushFactor);
            }
        }

        // 大怪攻击
        GameObject[] msobjList = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject sobj in msobjList)
        {
            if (CheckInRange(sobj.transform.position, pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
            {
                _ExecuteHit(sobj, evt, fRushFactor);
            }
        }

        // 小怪攻击
        GameObject[] sobjList2 = GameObject.FindGameObjectsWithTag("seobj");
        foreach (GameObject sobj in sobjList2)
        {
            if (CheckInRange(sobj.transform.position, pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
            {
                _ExecuteHit(sobj, evt, fRushFactor);
            }
        }

        // 破坏物体攻击
        if (MainPlayer.IsRobotMode)
        {
            GameObject[] bsobjList = GameObject.FindGameObjectsWithTag("bsobj");
            foreach (GameObject sobj in bsobjList)
            {
                if (CheckInRange(sobj.transform.position, pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
                {
                    _ExecuteBreakSobj(sobj, evt);
                }
            }
        }

        // Reports the hits gathered above as one combo.
        updateScore();
    }

    // 攻击判定
    public void OnAttack(AnimationEvent evt)
    {
        // Same target sweep as OnAttackRush, but at full damage.
        BscFrameData pData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
        
        // 怪物攻击
        GameObject[] sobjList = GameObject.FindGameObjectsWithTag("corpse");
        foreach (GameObject sobj in sobjList)
        {
            if (sobj.transform && CheckInRange(_GetTargetPosition(sobj), pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
            {
                _ExecuteHit(sobj, evt);
            }
        }

        // 大怪攻击
        GameObject[] msobjList = GameObject.FindGameObjectsWithTag("msobj");
        foreach (GameObject sobj in msobjList)
        {
            
            if (CheckInRange(sobj.transform.position, pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
            {
                _ExecuteHit(sobj, evt);
            }
        }

        // 小怪攻击
        GameObject[] sobjList2 = GameObject.FindGameObjectsWithTag("seobj");
        foreach (GameObject sobj in sobjList2)
        {
            if (CheckInRange(sobj.transform.position, pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
            {
                _ExecuteHit(sobj, evt);
            }
        }

        // 破坏物体攻击
        if (MainPlayer.IsRobotMode)
        {
            GameObject[] bsobjList = GameObject.FindGameObjectsWithTag("bsobj");
            foreach (GameObject sobj in bsobjList)
            {
                if (CheckInRange(sobj.transform.position, pData.IP1, pData.FP1, pData.FP2, pData.FP3, pData.FP4, pData.FP5))
                {
                    _ExecuteBreakSobj(sobj, evt);
                }
            }
        }

        updateScore();
    }

    /// <summary>
    /// Tests whether a point lies in the attack shape. Type 10 is a ring sector and type 11 is a
    /// rectangle, both offset from the AP point along this object's forward and right. Any other
    /// type returns false.
    /// </summary>
    private bool CheckInRange(Vector3 positionTarget,int type, float fp1, float fp2, float fp3, float fp4, float fp5)
    {
        Transform targetAttackPos = transform;
        if (transformAP)
        {
            targetAttackPos = transformAP;
        }

        // Debug aid: spawns a marker at every tested position and removes it after 5 seconds.
        if (bAtkHint && hintAtkMarkPrefab)
        {
            GameObject atkMark = (GameObject)GameObject.Instantiate(hintAtkMarkPrefab);
            atkMark.transform.position = positionTarget;
            Destroy(atkMark, 5);
        }
        if (type == 10)
        {
            float dist = fp1;
            float distRight = fp2;
            float targetAngle = fp3;// 0 - 360
            float attackAngle = fp4;// 0 - 360
            float attackDist = fp5; // 最大距离
            if (attackAngle == 360 || attackAngle == 0)
            {
                attackAngle = 180;
            }
            // 从中心到左右两翼
            attackAngle *= 0.5f;

            // Shape centre is offset fp1 forward and fp2 right from the AP point or the root
            // transform.
            Vector3 attackPos = targetAttackPos.position;
            attackPos += transform.forward * dist;
            attackPos += transform.right * distRight;
            if (bAtkHint)
            {
                GameObject atkCircle = GameObject.FindGameObjectWithTag("AtkCircle");
                if (atkCircle)
                {
                    atkCircle.transform.position = attackPos + new Vector3(0, 0.13f, 0);
                    atkCircle.transform.localScale = vAtkHintScale * attackDist;
                }
                GameObject atkArrow = GameObject.FindGameObjectWithTag("AtkMarkPC");
                if (atkArrow)
                {
                    atkArrow.transform.position = attackPos + transform.forward * 0.15f + new Vector3(0, 0.13f, 0);
                    atkArrow.transform.forward = transform.forward;
                }
                GameObject atkPic = GameObject.FindGameObjectWithTag("AtkMarkPC2");
                if (atkPic)
                {
                    atkPic.transform.position = attackPos + new Vector3(0, 0.13f, 0);
                    atkPic.transform.forward = transform.forward;
                }
            }

            Vector3 dirVector3 = positionTarget - attackPos;
            // 检查距离
            if (dirVector3.magnitude < fp5)
            {
                Vector3 dirNormalize = dirVector3.normalized;
                // 如果敌人在自己前方正负 180度范围内 则只要判断一次
                float posDegree = Mathf.Acos(Vector3.Dot(dirNormalize, transform.forward)) * Mathf.Rad2Deg;
                float finalDegree = posDegree;
                // 否则需要用俩个左右方向分别判断 0-180 80
                Vector3 rigthDirect = transform.right * -1;

                float posRightDegree = Mathf.Acos(Vector3.Dot(dirNormalize, rigthDirect)) * Mathf.Rad2Deg;
                float posLeftDegree = Mathf.Acos(Vector3.Dot(dirNormalize, transform.right)) * Mathf.Rad2Deg;
                // 计算出在左右哪个方向
                // 左边
                if (posRightDegree < posLeftDegree)
                {
                    // A target on the left gets 360 minus its angle: straight right stays 90,
                    // straight left becomes 270.
                    finalDegree = 360 - finalDegree;
                }
                // 检查能否处于技能攻击范围内
                if (fp3 + fp4 <= 360)
                {
                    // A sector from fp3 spanning fp4 degrees that does not cross 0, e.g. fp3 = 45
                    // and fp4 = 90 accepts bearings 45 to 135.
                    if (finalDegree >= fp3 && finalDegree <= (fp3 + fp4))
                    {
                        return true;
                    }
                }
                else
                {
                    // The sector wraps past 360: fp3 = 300 and fp4 = 120 accepts 300 to 360 and 0
                    // to 60, a 120-degree cone centred on forward.
                    if (finalDegree >= fp3 || finalDegree <= (fp4 - (360 - fp3)))
                    {
                        return true;
                    }
                }
            }
        }
        else if (type == 11)
        {
            float dist = fp1; // front dist
            float distRight = fp2;// right dist
            float attackWitch = fp3; // 判断宽度
            float attackHeitgh = fp4;
            float attackLength = fp5; // 判断长度，注意：检查最大距离的长度
            // A zero width falls back to 0.3, i.e. 0.15 on each side.
            if (attackWitch == 0)
            {
                // 默认宽度
                attackWitch = 0.3f;
            }
            Vector3 attackPos = targetAttackPos.position;
            attackPos += transform.forward * dist;
            attackPos += transform.right * distRight;
            if (bAtkHint)
            {
                GameObject rectObject = GameObject.FindGameObjectWithTag("AtkRect");
                if (rectObject)
                {

                    rectObject.transform.position = attackPos + transform.forward * attackLength * 0.5f + new Vector3(0, 0.13f, 0);
                    rectObject.transform.localScale = new Vector3(vAtkHintScale.x * attackWitch * 0.5f, vAtkHintScale.y * attackLength * 0.5f, vAtkHintScale.z * attackLength * 0.5f);
                    rectObject.transform.forward = transform.forward;
                }
                GameObject atkArrow = GameObject.FindGameObjectWithTag("AtkMarkPC");
                if (atkArrow)
                {
                    atkArrow.transform.position = attackPos + transform.forward * 0.15f + new Vector3(0, 0.13f, 0);
                    atkArrow.transform.forward = transform.forward;
                }
                GameObject atkPic = GameObject.FindGameObjectWithTag("AtkMarkPC2");
                if (atkPic)
                {
                    atkPic.transform.position = attackPos + new Vector3(0, 0.13f, 0);
                    atkPic.transform.forward = transform.forward;
                }
            }
            // The target's offset from the centre is split into its forward and sideways parts;
            // the forward part's magnitude ignores sign, so the ground-plane dot product below is
            // what rejects targets behind.
            Vector3 dirVector3 = positionTarget - attackPos;
            Vector3 forwardProject = Vector3.Project(dirVector3, transform.forward);
            float forwardDist = forwardProject.magnitude;

            Vector3 leftProject = Vector3.Project(dirVector3, transform.right);
            float leftDist = leftProject.magnitude;
            Vector2 forward2D = new Vector2(transform.forward.x, transform.forward.z);
            Vector2 dir2V = new Vector2(dirVector3.x, dirVector3.z);
            float forwardValue = Vector2.Dot(forward2D, dir2V);
            // Accepts when sideways offset is under half the width, forward offset is under the
            // length, and the target is ahead; with width 0.3 and length 1, a target 0.1 right and
            // 0.5 ahead passes.
            if (leftDist < attackWitch * 0.5f
                && forwardDist < attackLength
                && forwardValue > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Full-damage overload used by OnAttack.
    /// </summary>
    private void _ExecuteHit(GameObject target, AnimationEvent evt)
    {
        _ExecuteHit(target, evt, 1.0f);
    }

    private void _ExecuteHit(GameObject target, AnimationEvent evt, float factor)
    {
        // Skips the hit entirely for a null target, one without CCharacterAttr, a dead one or an
        // invincible NPC, so hitCount only counts applied hits.
        if (target == null)
        {
            return;
        }

        // 查看我的伤害
        CCharacterAttr attacker = Attr;

        // 查看对手的数值
        CCharacterAttr attackee = target.GetComponent<CCharacterAttr>();

        if (attackee == null)
        {
            return;
        }

        // Targets with MaxHP 0 are never treated as dead.
        if (attackee.MaxHP > 0 && attackee.HP <= 0)
        {
            return;
        }

        // 无敌判断
        NPCAnimation npc_anim = target.GetComponent<NPCAnimation>();
        if (npc_anim && npc_anim.IsInvincible())
        {
            return;
        }

        // 播放攻击音效
        SendMessage("OnEventHitSound", evt, SendMessageOptions.DontRequireReceiver);

        // 计算伤害
        int demage = FightingFomula.ComputerDamage(evt.stringParameter, attacker, attackee);

        // 计算承受打击的姿势
        CHurtInfo hurtInfo = FightingFomula.ComputerHurtPose(evt.stringParameter, attackee, attacker, bMixed);
        //设置冲击方向
        if (transformAP)
        {
            hurtInfo.m_AttackerPos = transformAP.position;
        }
        else
        {
            hurtInfo.m_AttackerPos = transform.position;
        }

        // Scaling happens after the hurt pose is computed, so reduced rush damage still uses the
        // full-strength pose.
        if (factor != 1.0f)
        {
            demage = (int)(demage * factor);
        }

        // 破甲状态，强制设置为可击飞状态
        if (IsArmorBreak())
        {
            // Armor break on this character forces the target into its hurt reaction regardless of
            // the computed pose.
            hurtInfo.m_bHurt = true;
        }

        // Damage is sent first, then the raw event, then the hurt info, each to components on the
        // target.
        target.SendMessage("OnApplyDamage", demage, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnHurtWithEvent", hurtInfo, SendMessageOptions.DontRequireReceiver);
        hitCount++;
    }

    /// <summary>
    /// Plays the hit sound, removes the target from pathfinding obstacles only for mixed
    /// characters, then destroys it.
    /// </summary>
    private void _ExecuteBreakSobj(GameObject target, AnimationEvent evt)
    {
        if (target == null)
        {
            return;
        }
        SendMessage("OnEventHitSound", evt, SendMessageOptions.DontRequireReceiver);
        if (bMixed && pathfindObj && pPathFinder)
        {
            pPathFinder.RemoveObstacle(target);
        }
        Destroy(target);
    }

    private void OnDead()
    {
        // Stops movement and actions until Update sees HP above 0 again and revives.
        bDead = true;
    }
}
