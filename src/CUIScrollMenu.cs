/*
 * A Unity component that lays out a grid of equal cells inside a frame rect, draws them with
 * immediate-mode GUI, and scrolls them with touch drags, inertial slides after release, and a snap
 * back to the selected cell. Each frame, Update reads MGameInput and then does one of three
 * things: slides, drags, or repositions. _UpdateIndex turns the content offset into the selected
 * column and row, and _OnReposition moves the offset back toward that cell. OnGUI draws only the
 * cells that overlap the frame, through the m_fnOnGUI callback. Initialize, which Start calls,
 * must run before content sizes and padding are valid.
 */
using UnityEngine;
using System;

public class CUIScrollMenu : MonoBehaviour {
	public Color	m_FadeColor = new Color(1, 1, 1);
	public string	m_sName;
	public GUISkin	m_Skin;
	public int		m_iGUIDepth;
	[HideInInspector]
	public Action			m_fnOnGUIBegin;
	[HideInInspector]
	public Action			m_fnOnGUIEnd;
	[HideInInspector]
	public Action<int, int>	m_fnOnGUI;
	[HideInInspector]
	public Action<float, float>		m_fnOnMoved;

	public Rect		m_rFrameRect	= new Rect(0, 0, 320, 240);
	/// <summary>
	/// The x and y fields hold the scroll offset, which becomes more negative as later cells move
	/// into view. Width and height hold the total content size that Initialize computes.
	/// </summary>
	private Rect	m_rContentRect	= new Rect(0, 0, 0, 0);
	private Rect	m_rGridRect		= new Rect(0, 0, 0, 0);

	public int 		m_iColCount		= 1;
	public int 		m_iRowCount		= 1;
	public float 	m_fGridWidth	= 60;
	public float 	m_fGridHeight	= 30;
	public float 	m_fGridSpanX;
	public float 	m_fGridSpanY;


	public float 	m_iUserPaddingX;
	public float 	m_iUserPaddingY;
	/// <summary>
	/// Computed by Initialize. With center alignment, this is half of the frame size minus the cell
	/// size, so a snapped cell sits centered in the frame.
	/// </summary>
	private float 	m_iPaddingX;
	private float 	m_iPaddingY;
	private int 	m_iColIdx;
	private int 	m_iRowIdx;
	private bool	m_bDraggableX = true;
	private bool	m_bDraggableY = true;
	private bool	m_bAlwaysDraggableX;
	private bool	m_bAlwaysDraggableY;

	/// <summary>
	/// Slide velocity in units per second. While it is nonzero, Update runs the inertial slide
	/// instead of the drag or the reposition.
	/// </summary>
	private Vector2 	m_vSlideVelocity = Vector2.zero;
	private float 		m_fSlideDeceleration = 3000;
	private float 		m_fOutsideDeceleration = 30000;
	private float 		m_fSlideSpeedMin = 300;
	private float 		m_fSlideSpeedMax = 3000;
	private float 		m_fOrgRepositionSpeed = 800;
	private float 		m_fSwipeSpeedMin = 500;
	/// <summary>
	/// The maximum distance per second that _OnReposition may move. Touch, Goto and the end of a
	/// slide change it, and it returns to the original value once both axes reach their target.
	/// </summary>
	private float		m_fRepositionSpeed;
	/// <summary>
	/// Set by UserMoveX/UserMoveY so that the next idle frame skips _OnReposition once, instead of
	/// pulling the manual move back straight away.
	/// </summary>
	private bool		m_bUserMove;
	public  bool		bAlwaysDraggableX
	{
		set { m_bAlwaysDraggableX = value; }
	}
	public  bool		bAlwaysDraggableY
	{
		set { m_bAlwaysDraggableY = value; }
	}
	public  bool		bDraggableX
	{
		set { m_bDraggableX = value; }
	}
	public  bool		bDraggableY
	{
		set { m_bDraggableY = value; }
	}
	public  int		iColIdx
	{
		get { return m_iColIdx;	}
	}
	public  int		iRowIdx
	{
		get { return m_iRowIdx;	}
	}
	public  float		fOffsetX
	{
		get { return m_rContentRect.x;	}
		set { m_rContentRect.x = value; }
	}
	public  float		fOffsetY
	{
		get { return m_rContentRect.y;	}
		set { m_rContentRect.y = value; }
	}

	/// <summary>
	/// Uses _MoveX rather than _Move, so m_fnOnMoved is not called. It also locks the drag
	/// direction to horizontal.
	/// </summary>
	public void UserMoveX(float x)
	{
		m_bUserMove = true;
		m_dragDir = DragDir.horizontal;
		_MoveX(x);
		_UpdateIndex();
	}
	public void UserMoveY(float y)
	{
		m_bUserMove = true;
		m_dragDir = DragDir.vertical;
		_MoveY(y);
		_UpdateIndex();
	}

	/// <summary>
	/// _OnSlide calls this once per axis, so in one frame the callback can receive (x, 0) and then
	/// (0, y).
	/// </summary>
	private void _Move(float x, float y)
	{
		_MoveX(x);
		_MoveY(y);

		if(m_fnOnMoved != null)
			m_fnOnMoved(x, y);
	}

	private void _MoveX(float fMoveX)
	{
		m_rContentRect.x += fMoveX;		
	}

	private void _MoveY(float fMoveY)
	{
		m_rContentRect.y += fMoveY;
	}


	public Vector2 velocity { get { return m_vSlideVelocity; } }
	public float fSlideSpeedMin { get { return m_fSlideSpeedMin; } }
	public float fOrgRepositionSpeed { get { return m_fOrgRepositionSpeed; } }

	private bool m_bDragged		= false;
	/// <summary>
	/// Stays true while a drag axis lock is active, even after the touch ends, until _OnReposition
	/// clears the lock.
	/// </summary>
	public bool bDragged		{ get {	return m_bDragged || m_dragDir != DragDir.none; } }
	private bool m_bLocked		= false;
	public bool	bLocked			{ get { return m_bLocked; } set { m_bLocked = value; }  }
	/// <summary>
	/// When set, reposition does not snap to the selected cell. It only pulls the content back when
	/// it no longer covers the frame.
	/// </summary>
	private bool m_bNoPeposition		= false;
	public bool	bNoPeposition	{ get { return m_bNoPeposition; } set { m_bNoPeposition = value; }  }

	public bool		m_bSwipeMode;
	/// <summary>
	/// Axis lock chosen by the first nonzero drag component. _OnReposition clears it when that axis
	/// reaches its target.
	/// </summary>
	enum DragDir	{ none, horizontal, vertical, }
	DragDir			m_dragDir;

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	private void Awake()
	{
		// Default cell drawer, used when nothing was assigned before Awake. It prints each cell's
		// coordinates and shows the selected cell in white.
		if(m_fnOnGUI == null)
			m_fnOnGUI = delegate(int iColIdx, int iRowIdx) 
			{
				GUI.color = (iColIdx == m_iColIdx && iRowIdx == m_iRowIdx) ? Color.white : Color.gray;
				GUI.Box(new Rect(0, 0, m_fGridWidth, m_fGridHeight), "( " + iColIdx + ", " + iRowIdx + " )"); 
			};
	}


	private void Start() 
	{
		// Seeds the real-time clock so the first Update gets a small delta. Using real time keeps
		// scrolling independent of Time.timeScale.
		m_fLastRealTime = Time.realtimeSinceStartup;
		m_fRepositionSpeed = m_fOrgRepositionSpeed;
		Initialize();
	}


	public void Initialize()
	{
		m_rGridRect.width = m_fGridWidth;
		m_rGridRect.height = m_fGridHeight;

		// Example: a frame 320 wide with cells 60 wide gives a padding of 130. Five columns with a
		// span of 10 then give a width of 300 + 40 + 260 = 600.
		m_iPaddingX = (m_bAlignCenterX) ? (m_rFrameRect.width - m_fGridWidth) * 0.5f : m_iUserPaddingX;
		m_iPaddingY = (m_bAlignCenterY) ? (m_rFrameRect.height - m_fGridHeight) * 0.5f : m_iUserPaddingY;
		
		m_rContentRect.width = (m_iColCount * m_fGridWidth) + ((m_iColCount - 1) * m_fGridSpanX) + (m_iPaddingX * 2);
		m_rContentRect.height = (m_iRowCount * m_fGridHeight) + ((m_iRowCount - 1) * m_fGridSpanY) + (m_iPaddingY * 2);
		
		// This keeps the content covering the frame even at the last column's snap offset.
		// Example: frame 320, cell 60, padding 10, five columns, span 0 gives a width of 570; at
		// the offset of -240 the right edge is at 330.
		if(!m_bAlignCenterX)
		{
			float fExtra = m_rFrameRect.width - m_fGridWidth;
			if(fExtra < 0)
				fExtra = 0;

			m_rContentRect.width += fExtra - m_iPaddingX;
		}
		if(!m_bAlignCenterY)
		{
			float fExtra = m_rFrameRect.height - m_fGridHeight;
			if(fExtra < 0)
				fExtra = 0;
			
			m_rContentRect.height += fExtra - m_iPaddingY;
		}

		_UpdateIndex();
	}

	private float m_fLastRealTime = 0.0f;
	private float m_fDeltaTime = 0.0f;
	private void Update()
	{
		m_fDeltaTime = Time.realtimeSinceStartup - m_fLastRealTime;
		m_fLastRealTime = Time.realtimeSinceStartup;

		// 전처리.
		if(MGameInput.IsTouchBegan())
		{
			// A touch that starts inside the scaled frame begins tracking and stops any slide. Any
			// touch start, even one outside the frame, cancels a pending Goto.
			if(CUICommon.Scale(m_rFrameRect).Contains(MGameInput.PositionFromLeftTop))
			{
				m_bTouched = true;
				m_vSlideVelocity = Vector2.zero;
				m_fRepositionSpeed = m_fOrgRepositionSpeed;
			}
			m_bGoto = false;
		}
		else if(MGameInput.IsTouchEnd())
		{
			// A release becomes a slide only if the touch started in the frame, no Goto was
			// requested, and the menu is not locked.
			if(m_bTouched && !m_bGoto && !m_bLocked)
			{
				m_vSlideVelocity = MGameInput.vDragVelocity;

				// 영역 밖에 있으면 1/4 속도로 줄임.
				if(_IsOutside())
					m_vSlideVelocity *= (1.0f/4);

				if(m_vSlideVelocity.magnitude > m_fSlideSpeedMax)
					m_vSlideVelocity = m_fSlideSpeedMax * m_vSlideVelocity.normalized;

				// Keeps only the dominant axis. If that axis conflicts with the drag lock, the
				// velocity drops to zero. Example: (400, 100) with a vertical lock gives zero.
				if(Mathf.Abs(m_vSlideVelocity.x) > Mathf.Abs(m_vSlideVelocity.y) && m_dragDir != DragDir.vertical)
					m_vSlideVelocity.y = 0;
				else if(Mathf.Abs(m_vSlideVelocity.x) <= Mathf.Abs(m_vSlideVelocity.y) && m_dragDir != DragDir.horizontal)
					m_vSlideVelocity.x = 0;
				else
					m_vSlideVelocity = Vector2.zero;


				// In swipe mode, a release faster than m_fSwipeSpeedMin moves exactly one cell
				// against the swipe direction, and no slide follows. The threshold is checked
				// against the raw velocity, not the clamped one.
				if(m_bSwipeMode)
				{
					if(MGameInput.vDragVelocity.magnitude > m_fSwipeSpeedMin)
					{
						m_vSlideVelocity.Normalize();
						m_iColIdx -= (int)m_vSlideVelocity.x;
						m_iRowIdx -= (int)m_vSlideVelocity.y;
						_TruncateIndex();
 					}
					m_vSlideVelocity = Vector2.zero;
				}
			}
			m_bTouched = false;
		}

		// 메인 처리.
		if(m_vSlideVelocity != Vector2.zero)
		{
			_OnSlide();
			_UpdateIndex();
		}
		else if(m_bTouched && !m_bLocked)
		{
			_OnDrag();
			// In swipe mode, fast drags leave the index on the starting cell so the release can
			// step exactly one cell from it.
			if(!m_bSwipeMode || MGameInput.vDragVelocity.magnitude < m_fSwipeSpeedMin)
				_UpdateIndex();
			if(MGameInput.vDragOffset.magnitude > 0)
				m_bDragged = true;
		}
		else	// 슬라이드도 드래그도 아니므로 리포지션 할 타임.
		{
			if(m_bUserMove)	{
				m_bUserMove = false;
			} else	{
				_OnReposition();
			}
			m_bDragged = false;
		}
	}

	/// <summary>
	/// Moves on each allowed axis by velocity times delta. It decelerates at 3000 per second, or
	/// 30000 when the content no longer covers the frame.
	/// </summary>
	private void _OnSlide()
	{
		if(m_bDraggableX)
		{
			if(m_iColCount > 1 || m_bAlwaysDraggableX)
			{
				_Move(m_vSlideVelocity.x * m_fDeltaTime, 0);
			}
		}
		if(m_bDraggableY)
		{
			if(m_iRowCount > 1 || m_bAlwaysDraggableY)
			{
				_Move(0, m_vSlideVelocity.y * m_fDeltaTime);
			}
		}

		// At 300 or less the slide stops. The reposition speed becomes 300 to continue smoothly,
		// or the original speed if the content is outside the frame.
		if(m_vSlideVelocity.magnitude <= m_fSlideSpeedMin)
		{
			m_vSlideVelocity = Vector2.zero;
			m_fRepositionSpeed = _IsOutside() ? m_fOrgRepositionSpeed : m_fSlideSpeedMin;
		}
		else
		{
			Vector2 vUnit = m_vSlideVelocity.normalized;
			float fDeceleration = _IsOutside() ? m_fOutsideDeceleration : m_fSlideDeceleration;
			m_vSlideVelocity -= fDeceleration * vUnit * m_fDeltaTime;
			// If the deceleration step reverses the direction, the slide stops instead of moving
			// backward.
			if(vUnit != m_vSlideVelocity.normalized)
				m_vSlideVelocity = Vector2.zero;
		}
	}

	private void _OnDrag()
	{
		// The drag is quartered while the content is outside the frame, which gives a rubber-band
		// resistance.
		Vector2 vDragOffset = (!_IsOutside()) ? MGameInput.DragOffset : 0.25f * MGameInput.DragOffset;
		// An axis is zeroed if it has a single cell and is not always draggable, if it is not
		// dominant, if it is locked out, or if it is disabled. A tie goes to x.
		if(((m_iColCount <= 1 && !m_bAlwaysDraggableX) ||
			Mathf.Abs(MGameInput.DragOffset.x) < Mathf.Abs(MGameInput.DragOffset.y) ||
			m_dragDir == DragDir.vertical ||
			!m_bDraggableX)
			)
		{
			vDragOffset.x = 0;
		}
		if(((m_iRowCount <= 1 && !m_bAlwaysDraggableY) ||
			Mathf.Abs(MGameInput.DragOffset.x) >= Mathf.Abs(MGameInput.DragOffset.y) ||
			m_dragDir == DragDir.horizontal ||
			!m_bDraggableY)
			)
		{
			vDragOffset.y = 0;
		}

		if(vDragOffset.x != 0 && m_dragDir != DragDir.vertical)
			m_dragDir = DragDir.horizontal;
		else if(vDragOffset.y != 0 && m_dragDir != DragDir.horizontal)
			m_dragDir = DragDir.vertical;
		_Move(vDragOffset.x, vDragOffset.y);
	}

	private void _OnReposition()
	{
		// The snap offset for the selected cell. Example: column 2 with cell width 60 and span 10
		// gives -140.
		float fTargetX = -m_iColIdx * (m_fGridWidth + m_fGridSpanX);
		float fTargetY = -m_iRowIdx * (m_fGridHeight + m_fGridSpanY);

		// 어차피 _IsOutside() 사용중이니까 그냥 이 안에서 처리.
		if(m_bNoPeposition)
		{
			if(!_IsOutside())
			{
				m_dragDir = DragDir.none;
				return;
			}
			if(m_rContentRect.xMin > 0)
				fTargetX = 0;
			else if(m_rContentRect.xMax < m_rFrameRect.width)
				fTargetX = m_rFrameRect.width;

			if(m_rContentRect.yMin > 0)
				fTargetY = 0;
			else if(m_rContentRect.yMax < m_rFrameRect.height)
				fTargetY = m_rFrameRect.height;
		}




		// Moves at most delta times speed per frame. The last step uses the exact remaining
		// difference, so the exact equality is reached. Example: 800 × 0.016 gives 12.8 per frame.
		if(fOffsetX != fTargetX)
		{
			float fOffset = fTargetX - fOffsetX;
			float fMoveX = m_fDeltaTime * m_fRepositionSpeed;

			if(fOffset > fMoveX)
				fOffset = fMoveX;
			else if(fOffset < -fMoveX)
				fOffset = -fMoveX;

			_MoveX(fOffset);
		}
		else if(m_dragDir == DragDir.horizontal)
			m_dragDir = DragDir.none;

		if(fOffsetY != fTargetY)
		{
			float fOffset = fTargetY - fOffsetY;
			float fMoveY = m_fDeltaTime * m_fRepositionSpeed;			
			
			if(fOffset > fMoveY)
				fOffset = fMoveY;
			else if(fOffset < -fMoveY)
				fOffset = -fMoveY;
			
			_MoveY(fOffset);
		}
		else if(m_dragDir == DragDir.vertical)
			m_dragDir = DragDir.none;

		if(fOffsetX == fTargetX && fOffsetY == fTargetY)
			m_fRepositionSpeed = m_fOrgRepositionSpeed;
	}

	private void _UpdateIndex()
	{
		// The offset is biased by half a cell so that truncation picks the nearest cell. Example:
		// width 60, span 10 and offset -110 give 140/70 = 2; an offset of -100 gives 130/70, which
		// truncates to 1.
		m_iColIdx = (int)(((0.5f * m_fGridWidth) - fOffsetX) / (m_fGridWidth + m_fGridSpanX));
		m_iRowIdx = (int)(((0.5f * m_fGridHeight) - fOffsetY) / (m_fGridHeight + m_fGridSpanY));
		_TruncateIndex();
	}
	private void _TruncateIndex()
	{
		if(m_iColIdx < 0)
			m_iColIdx = 0;
		else if(m_iColIdx >= m_iColCount)
			m_iColIdx = m_iColCount - 1;

		if(m_iRowIdx < 0)
			m_iRowIdx = 0;
		else if(m_iRowIdx >= m_iRowCount)
			m_iRowIdx = m_iRowCount - 1;
	}
	/// <summary>
	/// True when the content fails to cover the frame on any side.
	/// </summary>
	bool _IsOutside()
	{
		return(m_rContentRect.xMin > 0 || m_rContentRect.xMax < m_rFrameRect.width || m_rContentRect.yMin > 0 || m_rContentRect.yMax < m_rFrameRect.height);
	}

	private void OnGUI()
	{
		if(m_Skin)
			GUI.skin = m_Skin;

		GUI.depth = m_iGUIDepth;
		GUI.color = m_FadeColor;

		GUI.matrix = CUICommon.GUIMatrix;

		// The visible window in content coordinates, used to cull cells.
		Rect rCurrContent = m_rFrameRect;
		rCurrContent.x = -1 * m_rContentRect.x;
		rCurrContent.y = -1 * m_rContentRect.y;

		GUI.BeginGroup(m_rFrameRect);
		{
			if(m_bTest)
				GUI.Box(m_rContentRect, string.Empty, "box");

			GUI.BeginGroup(m_rContentRect);
			{
				if(m_fnOnGUIBegin != null)
				{
					m_fnOnGUIBegin();
				}

				for(int i = 0; i < m_iColCount; ++i)
				{
					m_rGridRect.x = m_iPaddingX + (i * (m_fGridWidth + m_fGridSpanX));
					// A cell is drawn if it starts inside the window, ends inside it, or spans the
					// left edge. Rows are only tested for columns that pass.
					if((m_rGridRect.xMin >= rCurrContent.xMin && m_rGridRect.xMin < rCurrContent.xMax) ||
					   (m_rGridRect.xMax > rCurrContent.xMin && m_rGridRect.xMax <= rCurrContent.xMax) ||
					   (m_rGridRect.xMin <= rCurrContent.xMin && m_rGridRect.xMax > rCurrContent.xMin))
					{
						for(int j = 0; j < m_iRowCount; ++j)
						{
							m_rGridRect.y = m_iPaddingY + (j * (m_fGridHeight + m_fGridSpanY));
							if((m_rGridRect.yMin >= rCurrContent.yMin && m_rGridRect.yMin < rCurrContent.yMax) ||
							   (m_rGridRect.yMax > rCurrContent.yMin && m_rGridRect.yMax <= rCurrContent.yMax) ||
							   (m_rGridRect.yMin <= rCurrContent.yMin && m_rGridRect.yMax > rCurrContent.yMin))
							{
								// Each cell gets its own group, so the callback draws at local (0,
								// 0) within a cell-sized area.
								GUI.BeginGroup(m_rGridRect);
								{
									if(m_fnOnGUI != null)
									{
										m_fnOnGUI(i, j);
									}
								}
								GUI.EndGroup();
							}
						}
					}
				}

				if(m_fnOnGUIEnd != null)
				{
					m_fnOnGUIEnd();
				}
			}
			GUI.EndGroup();
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Only sets the clamped index. The movement happens in Update's reposition branch, which waits
	/// until nothing is sliding or touched. The speed is raised to at least m_fSlideSpeedMin, and
	/// m_bGoto stops the next release from starting a slide.
	/// </summary>
	public void GotoCol(int iIndex, float fRepositionSpeed)
	{
		m_iColIdx = iIndex;
		_TruncateIndex();
		m_bGoto = true;
		m_fRepositionSpeed = (fRepositionSpeed < m_fSlideSpeedMin) ? m_fSlideSpeedMin : fRepositionSpeed;
	}
	public void GotoCol(int iIndex)
	{
		GotoCol(iIndex, m_fOrgRepositionSpeed);
	}
	public void GotoRow(int iIndex, float fRepositionSpeed)
	{
		m_iRowIdx = iIndex;
		_TruncateIndex();
		m_bGoto = true;
		m_fRepositionSpeed = (fRepositionSpeed < m_fSlideSpeedMin) ? m_fSlideSpeedMin : fRepositionSpeed;
	}
	public void GotoRow(int iIndex)
	{
		GotoRow(iIndex, m_fOrgRepositionSpeed);
	}

	public int GetCol()
	{
		return m_iColIdx;
	}

	public bool		m_bAlignCenterX = true;
	public bool		m_bAlignCenterY = true;
	private bool	m_bGoto;
	private bool 	m_bTouched = false;
	private bool	m_bTest;

	/// <summary>
	/// Repeats Initialize's size computation but does not update the index. Unity's editor also
	/// calls a MonoBehaviour method named Reset when the component is added or reset.
	/// </summary>
	public void Reset()
	{
		m_rGridRect.width = m_fGridWidth;
		m_rGridRect.height = m_fGridHeight;
		
		m_iPaddingX = (m_bAlignCenterX) ? (m_rFrameRect.width - m_fGridWidth) * 0.5f : m_iUserPaddingX;
		m_iPaddingY = (m_bAlignCenterY) ? (m_rFrameRect.height - m_fGridHeight) * 0.5f : m_iUserPaddingY;
		
		m_rContentRect.width = (m_iColCount * m_fGridWidth) + ((m_iColCount - 1) * m_fGridSpanX) + (m_iPaddingX * 2);
		m_rContentRect.height = (m_iRowCount * m_fGridHeight) + ((m_iRowCount - 1) * m_fGridSpanY) + (m_iPaddingY * 2);
		
		if(!m_bAlignCenterX)
		{
			float fExtra = m_rFrameRect.width - m_fGridWidth;
			if(fExtra < 0)
				fExtra = 0;
			
			m_rContentRect.width += fExtra - m_iPaddingX;
		}
		if(!m_bAlignCenterY)
		{
			float fExtra = m_rFrameRect.height - m_fGridHeight;
			if(fExtra < 0)
				fExtra = 0;
			
			m_rContentRect.height += fExtra - m_iPaddingY;
		}
	}
}
