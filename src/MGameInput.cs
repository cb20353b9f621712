/*
 * Tracks the first touch and exposes static touch state and drag measures through a lazily created
 * singleton component. Update runs first each frame: a new touch records a start point and a touch
 * end clears the drag offset. LateUpdate then, while touched, measures movement since the stored
 * point in coordinates with y from the top. It divides that movement by the real-time frame delta
 * to get a velocity and moves the stored point to the current position. Static getters all go
 * through Instance, so reading any of them creates the hosting GameObject when none exists.
 */
using UnityEngine;
using MiniJSON;

public class MGameInput : MonoBehaviour
{
    private static bool m_bTouched = false;
    private Vector2     m_TouchedPos = Vector2.zero;

    private static Vector2     m_vDragOffset = Vector2.zero;
    private static Vector2     m_vDragVelocity = Vector2.zero;

    public static Vector2 vDragOffset
    {
        get { return m_vDragOffset; }
    }
    public static Vector2 vDragVelocity
    {
        get { return m_vDragVelocity; }
    }
    public static bool IsTouched
    {
        get { return m_bTouched; }
    }


    private float               m_fLastRealTime;
    private float               m_fDeltaTime;

    private static MGameInput   m_Instance = null;
    private static GameObject   m_ObjAttached = null;
    public static MGameInput Instance
    {
        // The host object is kept in its own field, so if the component is gone but the object
        // remains, a new component is added to that same object.
        get
        { 
            if( m_Instance == null )
            {
                if( m_ObjAttached == null )
                {
                    m_ObjAttached = new GameObject("MGameInputObj");
                }           
                m_Instance = m_ObjAttached.AddComponent<MGameInput>();
            }
            return m_Instance;
        }
    }


	// Use this for initialization
	void Start ()
    {
        m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // realtimeSinceStartup ignores Time.timeScale, so the velocity stays measured in real
        // seconds; the first frame's delta runs from Start.
        m_fDeltaTime = Time.realtimeSinceStartup - m_fLastRealTime;
        m_fLastRealTime = Time.realtimeSinceStartup;

        if( IsTouchBegan() )
        {
            m_bTouched = true;

            float dx = 0;
            float dy = 0;
            dx = DeltaPosition.x;
            // The delta's y is negated because touch y grows upward from the bottom, while the
            // stored points use y measured from the top.
            dy = -DeltaPosition.y;

            // Subtracting this frame's move puts the start point where the finger was before it,
            // so LateUpdate reports that move. Example on an 800-high screen: position (100,300)
            // with delta (10,5) stores (90,505), and LateUpdate gives an offset of (10,-5).
            m_TouchedPos.x = Position.x - dx;
            m_TouchedPos.y = Screen.height - Position.y - dy;
        }
        else if (IsTouchEnd())
        {
            //end touch
            m_bTouched = false;

            // Only the offset is cleared on release; vDragVelocity keeps its last value until the
            // next drag frame.
            m_vDragOffset = Vector2.zero;
        }
    }

    void LateUpdate()
    {
        if( m_bTouched )
        {
            //dragging
            m_vDragOffset.x = Position.x - m_TouchedPos.x;
            m_vDragOffset.y = (Screen.height - Position.y) - m_TouchedPos.y;

            float dt = m_fDeltaTime;

            m_vDragVelocity = m_vDragOffset / dt;

            // Moving the stored point to the current one makes each offset the movement of this
            // frame only, not the total since the touch began.
            m_TouchedPos.x = Position.x;
            m_TouchedPos.y = Screen.height - Position.y;
        }
    }

    private bool _IsTouchBegan()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                return true;
            }
        }

        return false;
    }
    private bool _IsTouch()
    {
        if (Input.touchCount > 0)
        {
            // A finger that is stationary or has ended counts as not touching here.
            if (Input.GetTouch(0).phase == TouchPhase.Began ||
                Input.GetTouch(0).phase == TouchPhase.Moved )
            {
                return true;
            }
        }

        return false;
    }
    private bool _IsTouchEnd()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended )
            {
                return true;
            }
        }

        return false;
    }

    private Vector2 _Position
    {
        get
        {
            // With no touch active, the last position kept in the static m_vTouchPos is returned.
            if (Input.touchCount > 0)
            {
                m_vTouchPos = Input.GetTouch(0).position;
            }

            return m_vTouchPos;
        }
    }
    private Vector2 _PositionFromLeftTop
    {
        get
        {
            Vector2 pos = new Vector2();
            pos.x = Position.x;
            // y is flipped against Screen.height for a top-left origin, so y 100 on an 800-high
            // screen becomes 700.
            pos.y = Screen.height - Position.y;

            return pos;
        }
    }
    private Vector2 _DeltaPosition
    {
        get
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).deltaPosition;
            }
            return Vector2.zero;
        }
    }
    private Vector2 _DragOffset
    {
        get
        {
            return m_vDragOffset;
        }
    }
 
    public static bool IsTouchBegan()
    {
        return Instance._IsTouchBegan();
    }
    public static bool IsTouch()
    {
        return Instance._IsTouch();
    }
    public static bool IsTouchEnd()
    {
        return Instance._IsTouchEnd();
    }

    static Vector2      m_vTouchPos = Vector2.zero;
    public static Vector2 Position
    {
        get
        {
            return Instance._Position;
        }
    }
    public static Vector2 PositionFromLeftTop
    {
        get
        {
            return Instance._PositionFromLeftTop;
        }
    }
    public static Vector2 DeltaPosition
    {
        get
        {
            return Instance._DeltaPosition;
        }
    }
    public static Vector2 DragOffset
    {
        get
        {
            return Instance._DragOffset;
        }
    }
}
