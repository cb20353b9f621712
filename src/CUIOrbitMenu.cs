/*
 * Places station objects along a line drawn by a LineRenderer through the numbered children of
 * ControlPoints, either as a closed Catmull-Rom ring or an open curve, and lets touch drags slide
 * the stations along it or move the camera along it instead. The current spot is an index into the
 * sampled LinePoints array, and each stop is a control point's index times LineVertexCount. Awake
 * sorts the points, computes the stops and builds the line. Update reads input, follows drags and
 * then glides to the chosen stop, while LateUpdate places the camera in camera mode.
 * m_fnOnChangeIndex reports each new stop index and m_fnOnClick reports a tap on a resting
 * station.
 */
using UnityEngine;
using System;

public class CUIOrbitMenu : MonoBehaviour {

    private Camera MainCamera;  //	the main camera

    public GameObject ControlPoints;            //    the parent object of control points

    public GameObject[] Station;        // the station
    public int[] StationToCP;           // Station的配置

    public Material LineMaterial;       // 线的帖图

    
    private Vector3[] LinePoints;        // 线的数据
    private Vector3[] m_orgLinePoints;

    public int LineVertexCount = 50;        // LineVertex的总数
    public float LineStartWidth = 0.2f;     // 线开始宽度
    public float LineEndWidth = 0.2f;		// 线结束宽度
    public float m_fParticleSize = 1.0f;
    
    public bool m_bHorizontal = true;		// 是否是水平方向   
    public bool m_bRingMode = true;         // 是否轮盘模式   
    public bool m_bCameraMode = false;      // 镜头感应模式
        
    private LineRenderer m_LineRender;	    // 这个对象的 LineRender
    /// <summary>
    /// Index into LinePoints of the current spot; station 0 is placed here.
    /// </summary>
    private int m_iNowPos;				    // 当前图标的位置
    /// <summary>
    /// Vertex index of the target stop, taken from m_aStopPos.
    /// </summary>
    private int m_iStopPos;                 // 当前需要停住的位置   
    private bool m_bDir = true;			    // 转动方向
    public float m_fSwitchTime = 0.5f;      // 每次旋转花费掉的时间
    public float m_fMaxSwitchSpeed = 200f;  // 允许的最大旋转速度(默认200)
    private float m_fSwitchSpeed = 50f;	    // 旋转速度
    /// <summary>
    /// Index into m_aStopPos of the last chosen stop, not a vertex index.
    /// </summary>
    private int m_iStopIndex;				// 停下来时的

    private Vector2 m_MousePos;
    private Vector2 m_OrgTouchedPos;       //	originate position when touching
    private bool    m_bDrag;
    private Vector3 m_vCameraOffset;

    private GameObject[] m_aControlPoints;
    /// <summary>
    /// Vertex index in LinePoints of each stop, one per StationToCP entry.
    /// </summary>
    private int[] m_aStopPos;

    private int m_iSwitchDist;              // 旋转的像素数
    /// <summary>
    /// Fractional vertices of progress that the glide methods carry between frames.
    /// </summary>
    private float m_fSwitchStep;

    private bool m_bPause;
    /// <summary>
    /// Set once a drag actually moves the position and cleared when the glide reaches its stop,
    /// whereas m_bDrag only tracks whether a touch is held.
    /// </summary>
    private bool m_bDragging;				// 正在被拖动

    public Action<int> m_fnOnChangeIndex = (int iIndex) => {};
    public Action<CUIOrbitMenu, int, string> m_fnOnClick = (CUIOrbitMenu menu, int iIconIndex, string sIconName) => {};

    public bool bPause
    {
        get { return m_bPause;  }
        set { m_bPause = value; }
    }
    public bool IsDragging { get { return m_bDragging; } }
    public int iStopIndex { get { return m_iStopIndex; } }
    /// <summary>
    /// Converts the stop index to a station index: with 4 stations, stop 1 gives 3 and stop 0 gives
    /// 0. GotoStation applies the same formula in the other direction.
    /// </summary>
    public int iFocusIndex
    {
        get { return (Station.Length - m_iStopIndex) % Station.Length; }
    }

    void OnDestroy() 
	{
		MRelease.ClearAllObjectPoint(this);
	}

    // Use this for initialization
    void Awake()
    {
        // sort controlpoint order by name's number
        if (ControlPoints != null && ControlPoints.transform.childCount > 0)
        {
            // Children are bubble-sorted by their names read as integers, so "2" comes before
            // "10", and a name that is not a number makes Convert.ToInt32 throw. Sorting stops
            // early after a sweep with no swap.
            m_aControlPoints = new GameObject[ControlPoints.transform.childCount];
            int iChild = 0;
            foreach (Transform child in ControlPoints.transform)
            {
                m_aControlPoints[iChild++] = child.gameObject;
            }

            bool bFinish = true;
            GameObject temp = null;
            for (int i = 0; i < m_aControlPoints.Length; i++)
            {
                bFinish = true;
                for (int j = 0; j < (m_aControlPoints.Length - i - 1); j++)
                {
                    if (Convert.ToInt32(m_aControlPoints[j].name) > Convert.ToInt32(m_aControlPoints[j + 1].name))
                    {
                        temp = m_aControlPoints[j];
                        m_aControlPoints[j] = m_aControlPoints[j + 1];
                        m_aControlPoints[j + 1] = temp;
                        bFinish = false;
                    }
                }
                if (bFinish) { break; }
            }
        }
        else { return; }

        // init stop position
        m_aStopPos = new int[StationToCP.Length];
        // The loop is bounded by both arrays, so stop entries past Station.Length stay 0.
        for (int i = 0; i < StationToCP.Length &&
                        i < Station.Length; i++)
        {
            // Each stop is the sorted index of the control point named by StationToCP[i], times
            // LineVertexCount: point "3" at index 2 with 50 vertices gives 100. A name that is not
            // found maps to 0.
            m_aStopPos[i] = GetIndexOfControlPoint("" + StationToCP[i]) * LineVertexCount;

            // GameObject.Find searches the whole scene by name and moves the station onto the
            // first object with that number as its name.
            GameObject obj = GameObject.Find("" + StationToCP[i]);
            if (obj != null)
            {
                Station[i].transform.position = obj.transform.position;
            }
        }

        if (m_aStopPos.Length == 0) { return; }

        if (m_LineRender == null)
        {
            GameObject obj = new GameObject("LineRenderObj_" + Time.realtimeSinceStartup);
            m_LineRender = obj.AddComponent<LineRenderer>();
        }

        if (m_bRingMode)
        {
            _GenerateRing();
        }
        else
        {
            _GenerateCurve();
        }

        // The menu starts resting at the first stop.
        m_iNowPos = m_aStopPos[0];
        m_iStopPos = m_aStopPos[0];
    }

    int GetIndexOfControlPoint(string sObjName)
    {
        for (int i = 0; i < m_aControlPoints.Length; i++)
        {
            if (m_aControlPoints[i].name == sObjName)
            {
                return i;
            }
        }
        return 0;
    }

    void _GenerateRing()
    {
        if (LineMaterial != null)
        {
            m_LineRender.material = LineMaterial;
        }
        m_LineRender.SetWidth(LineStartWidth, LineEndWidth);		// 设置宽度
        // One run of LineVertexCount samples per control point plus a closing vertex, so 4 points
        // with 50 vertices give 201.
        m_LineRender.SetVertexCount(m_aControlPoints.Length * LineVertexCount + 1);
        LinePoints = new Vector3[m_aControlPoints.Length * LineVertexCount + 1];			// 重置点

        float t = 1.0f / LineVertexCount;	// step 的数量

        for (int cpi = 0; cpi < m_aControlPoints.Length; cpi++)
        {
            Vector3 id;
            // Segment cpi runs from point cpi to cpi+1 and uses cpi-1 and cpi+2 as neighbours, all
            // wrapping around; with 4 points, segment 3 uses points 2, 3, 0 and 1.
            if (cpi - 1 < 0) { id = m_aControlPoints[m_aControlPoints.Length - 1].transform.position; }
            else { id = m_aControlPoints[cpi - 1].transform.position; }

            Vector3 ip = m_aControlPoints[cpi].transform.position;

            Vector3 inn;
            if (cpi + 1 >= m_aControlPoints.Length)
            {
                inn = m_aControlPoints[cpi + 1 - m_aControlPoints.Length].transform.position;
            }
            else
            {
                inn = m_aControlPoints[cpi + 1].transform.position;
            }

            Vector3 inn2;
            if (cpi + 2 >= m_aControlPoints.Length)
            {
                inn2 = m_aControlPoints[cpi + 2 - m_aControlPoints.Length].transform.position;
            }
            else
            {
                inn2 = m_aControlPoints[cpi + 2].transform.position;
            }

            int currentPosition = 0;     // Catmale-Rom Spline 计算中的当前位置
            for (int lap = 0; lap != LineVertexCount; lap++)
            {
                currentPosition = cpi * LineVertexCount + lap;
                // lap*t goes from 0 up to (LineVertexCount-1)/LineVertexCount, so each segment's
                // end point is supplied by the next segment's t = 0 sample.
                LinePoints[currentPosition] = Catmull_Rom(id, ip, inn, inn2, lap * t);
                m_LineRender.SetPosition(currentPosition, LinePoints[currentPosition]);
            }
        }

        // The extra last vertex repeats the first so the drawn loop closes.
        LinePoints[LinePoints.Length - 1] = LinePoints[0];
        m_LineRender.SetPosition(LinePoints.Length - 1, LinePoints[0]);

        // Kept as the untranslated base that SetLineRenderPos offsets.
        m_orgLinePoints = (Vector3[])LinePoints.Clone();
    }

    void _GenerateCurve()
    {
        if (LineMaterial != null)    // 设置线的材质
        {
            m_LineRender.material = LineMaterial;
        }
        m_LineRender.SetWidth(LineStartWidth, LineEndWidth);		// 设置宽度
        // An open curve has n-1 segments plus one end vertex, so 4 points with 50 vertices give
        // 151.
        m_LineRender.SetVertexCount((m_aControlPoints.Length - 1) * LineVertexCount + 1);
        LinePoints = new Vector3[(m_aControlPoints.Length - 1) * LineVertexCount + 1];			// 重置点
        float t = 1.0f / LineVertexCount;	// step 的数量

        for (int cpi = 0; cpi < m_aControlPoints.Length; cpi++)
        {
            Vector3 id;
            // At the ends, a missing neighbour is replaced by the end point itself, so the curve
            // stops at the first and last points instead of wrapping.
            if (cpi - 1 < 0) { id = m_aControlPoints[0].transform.position; }
            else { id = m_aControlPoints[cpi - 1].transform.position; }

            Vector3 ip = m_aControlPoints[cpi].transform.position;

            Vector3 inn;
            if (cpi + 1 >= m_aControlPoints.Length)
            {
                inn = m_aControlPoints[m_aControlPoints.Length - 1].transform.position;
            }
            else
            {
                inn = m_aControlPoints[cpi + 1].transform.position;
            }

            Vector3 inn2;
            if (cpi + 2 >= m_aControlPoints.Length)
            {
                inn2 = m_aControlPoints[m_aControlPoints.Length - 1].transform.position;
            }
            else
            {
                inn2 = m_aControlPoints[cpi + 2].transform.position;
            }

            int currentPosition = 0;     // Catmale-Rom Spline 计算中的当前位置
            for (int lap = 0; lap != LineVertexCount; lap++)
            {
                currentPosition = cpi * LineVertexCount + lap;
                LinePoints[currentPosition] = Catmull_Rom(id, ip, inn, inn2, lap * t);
                m_LineRender.SetPosition(currentPosition, LinePoints[currentPosition]);
                // The last control point writes only its t = 0 sample, which equals that point,
                // filling index (n-1)*LineVertexCount, the final vertex.
                if (cpi == m_aControlPoints.Length - 1) { break; }
            }
        }

        m_orgLinePoints = (Vector3[])LinePoints.Clone();
    }

    public void SetLineRenderPos(Vector3 vOrigin)
    {
        // Rebuilds from m_orgLinePoints so that repeated calls place the line at vOrigin instead
        // of adding up offsets, then moves the stations to match.
        for (int i = 0; i < LinePoints.Length; i++)
        {
            LinePoints[i] = vOrigin + m_orgLinePoints[i];
            m_LineRender.SetPosition(i, LinePoints[i]);
        }
        _SetStationPos();
    }
        
    void Start()
    {
        MainCamera = GameObject.FindGameObjectWithTag("MainCamera").camera;
        if (MainCamera != null)
        {
            // The camera's starting position becomes a fixed offset that LateUpdate adds to the
            // current line point.
            m_vCameraOffset = MainCamera.transform.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // fix the particle size
        foreach (GameObject obj in Station)
        {
            // A station's emitter is resized to m_fParticleSize for both min and max, then cleared
            // and re-emitted, when its size differs.
            ParticleEmitter emitter = obj.GetComponent<ParticleEmitter>();
            if (emitter != null &&
                emitter.maxSize != m_fParticleSize)
            {
                emitter.maxSize = m_fParticleSize;
                emitter.minSize = m_fParticleSize;
                emitter.ClearParticles();
                emitter.Emit();
            }
            else { break; }
        }

        // Pause stops input and movement but not the particle sizing above.
        if (m_bPause) { return; }

        if (MGameInput.IsTouchBegan())
        {
            m_OrgTouchedPos.x = MGameInput.Position.x;
            // The y value is flipped to a top-left origin, matching m_MousePos, so IsDragged can
            // compare the two.
            m_OrgTouchedPos.y = Screen.height - MGameInput.Position.y;
        }

        // While the touch is held, each frame records the position and keeps drag mode on; the
        // release is handled once.
        if (MGameInput.IsTouch())
        {
            _MouseLeftDown();
        }
        else if (MGameInput.IsTouchEnd())
        {
            _MouseLeftUp();
        }

        // While dragging, the position follows the finger directly; otherwise it glides toward
        // m_iStopPos.
        if (m_bDrag)
        {
            if (m_bCameraMode) { _DragCamera(); }
            else { _DragStation(); }
        }
        else
        {
            if (m_bCameraMode) { _MoveCameraToCurStation(); }
            else { _MoveToCurrentStation(); }
        }
    }

    void LateUpdate()
    {
        if (m_bCameraMode && MainCamera)
        {
            // Runs after Update so the camera follows this frame's position.
            MainCamera.transform.position = LinePoints[m_iNowPos] + m_vCameraOffset;
        }
    }

    void _MouseLeftDown()
    {
        m_MousePos.x = MGameInput.Position.x;
        m_MousePos.y = Screen.height - MGameInput.Position.y;

        m_bDrag = true;
    }
	
	void _MouseLeftUp()
    {
        float x = MGameInput.DeltaPosition.x;
        float y = -MGameInput.DeltaPosition.y;

        // The direction comes from the last frame's movement along the menu's axis and is inverted
        // in camera mode, matching the subtraction in _DragCamera; zero counts as forward.
        float dist = m_bHorizontal ? x : y;
        if (m_bCameraMode) { dist = -dist; }
        int iStopIndex = 0;
        // Backward picks the last stop at or before the position, defaulting to the last stop;
        // forward picks the first stop at or after it, defaulting to stop 0. With stops 0, 50, 100
        // and 150 and position 120, forward gives 150 and backward gives 100.
        if (dist < 0)
        {
            m_bDir = false;
            iStopIndex = m_aStopPos.Length - 1;
            for (int i = m_aStopPos.Length - 1; i >= 0; i--)
            {
                if (m_aStopPos[i] <= m_iNowPos)
                {
                    iStopIndex = i;
                    break;
                }
            }
        }
        else
        {
            m_bDir = true;
            for (int i = 0; i < m_aStopPos.Length; i++)
            {
                if (m_aStopPos[i] >= m_iNowPos)
                {
                    iStopIndex = i;
                    break;
                }
            }
        }

        // A touch that leaves the position on its current stop keeps that stop and raises no
        // change.
        if (m_iNowPos != m_iStopPos)
        {
            m_iStopPos = m_aStopPos[iStopIndex];
            OnChangeIndex(iStopIndex);
        }

        // Only a touch that did not move counts as a tap on a station.
        if (!IsDragged())
        {
            _CheckTouchStation();
        }

        // 计算速度
        m_iSwitchDist = Math.Abs(m_iNowPos - m_iStopPos);
        // Glide speed in vertices per second covers the distance in m_fSwitchTime, capped by
        // m_fMaxSwitchSpeed. Going forward to a stop behind the position goes round the end:
        // position 180 to stop 0 on a 201-vertex ring is 201 - 180 = 21 vertices, which is 42 per
        // second with 0.5 s.
        if (m_bDir && m_iStopPos < m_iNowPos) { m_iSwitchDist = LinePoints.Length - m_iSwitchDist; }
        m_fSwitchSpeed = m_iSwitchDist / m_fSwitchTime;
        if (m_fSwitchSpeed > m_fMaxSwitchSpeed) { m_fSwitchSpeed = m_fMaxSwitchSpeed; }

        m_MousePos.x = MGameInput.Position.x;
        m_MousePos.y = Screen.height - MGameInput.Position.y;

        m_bDrag = false;
    }
	
	// 拖动物体
	void _DragStation()
    {
        float offset = 0;
        if (m_bHorizontal && Mathf.Abs(MGameInput.DragOffset.x) > Mathf.Abs(MGameInput.DragOffset.y))
        {
            offset = MGameInput.DragOffset.x;
        }
        else if (!m_bHorizontal && Mathf.Abs(MGameInput.DragOffset.x) < Mathf.Abs(MGameInput.DragOffset.y))
        {
            offset = MGameInput.DragOffset.y;
        }
        else
        {
            return;
        }
        m_bDragging = true;

        // Moves one vertex per 10 units of drag, truncated toward zero, so smaller per-frame drags
        // do not move at all. The result wraps once around the line: with 201 vertices, position 3
        // and offset -50 give -2, which becomes 199.
        m_iNowPos += (int)(offset / 10);

        if (m_iNowPos < 0)
        {
            m_iNowPos += LinePoints.Length;
        }
        else if (m_iNowPos >= LinePoints.Length)
        {
            m_iNowPos -= LinePoints.Length;
        }

        _SetStationPos();

        m_MousePos.x = MGameInput.Position.x;
        m_MousePos.y = Screen.height - MGameInput.Position.y;
    }

    void _MoveToCurrentStation()
    {
        if (m_iNowPos == m_iStopPos)
        {
        	m_bDragging = false;
            return;
        }

        // Sub-vertex progress accumulates until it amounts to whole vertices; at 42 vertices per
        // second and 0.016 s per frame, the position moves one vertex about every other frame.
        m_fSwitchStep += Time.deltaTime * m_fSwitchSpeed;
        int iSwitchStep = (int)m_fSwitchStep;
        if (iSwitchStep < 1) { return; }
        m_fSwitchStep -= iSwitchStep;

        if (m_bDir)
        {
            m_iNowPos += iSwitchStep;
            // A forward glide to stop 0 is not clamped here; it runs to the end of the array, and
            // the wrap below sets it to 0, which ends the glide.
            if (m_iNowPos > m_iStopPos && m_iStopPos != 0)
            {
                m_iNowPos = m_iStopPos;
            }
        }
        else
        {
            m_iNowPos -= iSwitchStep;
            if (m_iNowPos < m_iStopPos)
            {
                m_iNowPos = m_iStopPos;
            }
        }

        // Running past the end resets the position to 0 rather than taking a modulo.
        if (m_iNowPos >= LinePoints.Length)
        {
            m_iNowPos = 0;
        }
        else if (m_iNowPos < 0)
        {
            m_iNowPos += LinePoints.Length;
        }

        _SetStationPos();
    }

    // 拖动镜头
    void _DragCamera()
    {
        float offset = 0;
        if (m_bHorizontal
            && Mathf.Abs(MGameInput.DragOffset.x) > Mathf.Abs(MGameInput.DragOffset.y))
        {
            offset = MGameInput.DragOffset.x;
        }
        else if (!m_bHorizontal
            && Mathf.Abs(MGameInput.DragOffset.x) < Mathf.Abs(MGameInput.DragOffset.y))
        {
            offset = MGameInput.DragOffset.y;
        }
        else
        {
            return;
        }

        m_bDragging = true;

        // 如果不是轮盘模式，则在越过两端的停靠点时，让滑动速度降低
        float specialLength = 0.1f;     // 滑动速度系数
        // On an open curve, dragging beyond the first or last stop moves at 0.06 instead of 0.1
        // vertex per unit, so an offset of 30 moves 1 vertex instead of 3.
        if (!m_bRingMode)
        {
            if ((offset < 0 && m_iNowPos > m_aStopPos[m_aStopPos.Length - 1])
             || (offset > 0 && m_iNowPos < m_aStopPos[0]))
            {
                specialLength = 0.06f;
            }
        }

        // Subtracted, unlike _DragStation, which matches the sign flip applied in camera mode in
        // _MouseLeftUp.
        m_iNowPos -= (int)(offset * specialLength);

        // The ring wraps and the curve clamps to its ends. Stations are not moved here; LateUpdate
        // moves the camera instead.
        if (m_iNowPos < 0)
        {
            m_iNowPos = m_bRingMode ? (m_iNowPos + LinePoints.Length) : 0;
        }
        else if (m_iNowPos >= LinePoints.Length)
        {
            m_iNowPos = m_bRingMode ? 0 : (LinePoints.Length - 1);
        }

        m_MousePos.x = MGameInput.Position.x;
        m_MousePos.y = Screen.height - MGameInput.Position.y;
    }

    void _MoveCameraToCurStation()
    {
        if (m_iNowPos == m_iStopPos)
        {
            m_bDragging = false;
            return;
        }

        // Uses the same stepping as _MoveToCurrentStation, but clamps to the array ends instead of
        // wrapping.
        m_fSwitchStep += Time.deltaTime * m_fSwitchSpeed;
        int iSwitchStep = (int)m_fSwitchStep;
        if (iSwitchStep < 1) { return; }
        m_fSwitchStep -= iSwitchStep;

        if (m_bDir)
        {
            m_iNowPos += iSwitchStep;
            if (m_iNowPos > m_iStopPos)
            {
                m_iNowPos = m_iStopPos;
            }
        }
        else
        {
            m_iNowPos -= iSwitchStep;
            if (m_iNowPos < m_iStopPos)
            {
                m_iNowPos = m_iStopPos;
            }
        }

        if (m_iNowPos >= LinePoints.Length)
        {
            m_iNowPos = LinePoints.Length - 1;
        }
        else if (m_iNowPos < 0)
        {
            m_iNowPos = 0;
        }
    }

    void _SetStationPos()
    {
        for (int i = 0; i != Station.Length; i++)
        {
            // Station i sits i*LineVertexCount vertices ahead of the position, wrapping once:
            // position 160, station 1, 50 vertices and 201 in total give 210, which becomes 9.
            int currentPosition = m_iNowPos + i * LineVertexCount;
            if (currentPosition >= LinePoints.Length)
            {
                currentPosition -= LinePoints.Length;
            }
            Vector3 newPoint = LinePoints[currentPosition];
            Station[i].transform.position = newPoint;
        }
    }

    void _CheckTouchStation()
    {
        // Taps count only while the menu is resting at a stop.
        if (m_iNowPos != m_iStopPos) { return; }

        Vector3 pos = m_MousePos;
        // m_MousePos stores a flipped y, and flipping it back gives the screen coordinates
        // ScreenPointToRay expects.
        pos.y = Screen.height - pos.y;
        Ray ray = MainCamera.ScreenPointToRay(pos);
        RaycastHit hit;
        // The ray is limited to 5 units; the callback receives the index and name of the station
        // whose collider was hit.
        if (Physics.Raycast(ray, out hit, 5.0f))
        {
            int iIconIndex = 0;
            foreach (GameObject obj in Station)
            {
                if (obj.collider == hit.collider)
                {
                    m_fnOnClick(this, iIconIndex, obj.name);
                    break;
                }
                iIconIndex++;
            }
        }
    }

    public bool IsDragged()
    {
        // Uses exact comparison, so any movement between touch start and release counts as a drag.
        return (m_MousePos.x != m_OrgTouchedPos.x ||
                m_MousePos.y != m_OrgTouchedPos.y);
    }

    public void InitMenuIndex(int iIndex)
    {
        // An out-of-range index falls back to stop 0, and both positions snap to the stop with no
        // glide.
        if (iIndex < 0 || iIndex >= m_aStopPos.Length) { iIndex = 0; }

        m_iNowPos   = m_aStopPos[iIndex];
        m_iStopPos  = m_aStopPos[iIndex];

        // In camera mode, LateUpdate moves the camera instead.
        if (!m_bCameraMode) { _SetStationPos(); }

        OnChangeIndex(iIndex);
    }

    public void GotoStation(int iStationIndex)
    {
        // Converts a station index to a stop index, the inverse of iFocusIndex: with 4 stations,
        // station 1 maps to stop 3.
        int iIndex = (Station.Length - iStationIndex) % Station.Length;

        // Moves forward when the target stop index is higher, with two wrap cases. From the first
        // stop to the last, the position jumps to the last vertex and moves backward; from the
        // last stop to the first, it moves forward round the end.
        m_bDir = (iIndex > m_iStopIndex);

        if (m_iStopIndex == 0 && iIndex == m_aStopPos.Length - 1)
        {
            m_iNowPos = LinePoints.Length - 1;
            m_bDir = false;
        }
        else if (m_iStopIndex == m_aStopPos.Length - 1 && iIndex == 0)
        {
            m_bDir = true;
        }

        m_iStopPos = m_aStopPos[iIndex];
        OnChangeIndex(iIndex);

        // 计算速度
        m_iSwitchDist = Math.Abs(m_iNowPos - m_iStopPos);
        // Speed is computed the same way as in _MouseLeftUp.
        if (m_bDir && m_iStopPos < m_iNowPos) { m_iSwitchDist = LinePoints.Length - m_iSwitchDist; }
        m_fSwitchSpeed = m_iSwitchDist / m_fSwitchTime;
        if (m_fSwitchSpeed > m_fMaxSwitchSpeed) { m_fSwitchSpeed = m_fMaxSwitchSpeed; }
    }

    void OnChangeIndex(int iIndex)
    {
        m_iStopIndex = iIndex;

        // The callback is a public field and may have been set to null.
        if (m_fnOnChangeIndex != null)
        {
            m_fnOnChangeIndex(m_iStopIndex);
        }
    }

    Vector3 Catmull_Rom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)             //  根据4点取点
    {
        //  p1 & p2 是线段的两个端点，p0 & p3 分别是线段两边的相邻点
        Vector3 a;
        a = new Vector3();
        float t2 = t * t;
        float t3 = t2 * t;
        float b1 = -t3 + 2 * t2 - t;
        float b2 = 3 * t3 - 5 * t2 + 2;
        float b3 = -3 * t3 + 4 * t2 + t;
        float b4 = t3 - t2;

        // Uniform Catmull-Rom: at t = 0 the weights reduce to p1 and at t = 1 to p2, so each
        // sample run starts exactly on its control point.
        a = (b1 * p0 + b2 * p1 + b3 * p2 + b4 * p3) * 0.5f;
        return a;
    }
}
