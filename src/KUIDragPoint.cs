/*
 * Tracks a touch drag that starts inside the element's screen rect and turns it into m_DragValue,
 * the offset that ExplorUpdateUI adds to child positions. Each UIUpdate first runs drag detection
 * and then steps any recovery animation that moves m_DragValue toward a target over a set number
 * of frames. With the auto flags set, movement is clamped while dragging and snapped to a page
 * index on release. The V path works on x and the H path works on y.
 */
using UnityEngine;

public class KUIDragPoint : KUIBase {
	//****************************************************************
	//		struct
	//****************************************************************

	public struct DragInfo
	{
		public Vector2 m_TouchPos;	// 当然点击起点
		public Vector2 m_PrePos;	// 前一次点坐标
		public Vector2 m_CurPos;	// 当前点座标
		public bool	   m_IsDragEnd;	// 拖移结束
	};

	//****************************************************************
	//		Class declarations
	//****************************************************************
	
	// 拖移中回报
	public delegate void DragingEvent(KUIDragPoint ui,DragInfo info);
	
	// 拖移结束回报
	public delegate void DragEndEvent(KUIDragPoint ui,DragInfo info);


	//****************************************************************
	//		Variable declarations
	//****************************************************************

	// 事件
	public DragingEvent OnDraging;
	public DragEndEvent OnDragEnd;

	/// <summary>
	/// True from a touch that begins inside CalScreenRect until that touch ends.
	/// </summary>
	private bool m_IsDraging = false;
	/// <summary>
	/// Seconds summed with Time.deltaTime while dragging. It stays 0 on the touch-down frame, which
	/// the quick-drag checks treat as not quick.
	/// </summary>
	private float m_DragTime = 0;
	/// <summary>
	/// Positions are in GUI space: y is flipped from the input value as Screen.height minus y.
	/// </summary>
	private DragInfo m_DragInfo;	// 拖移检测资讯

	// 实质的位移赋值
	public Vector2 m_DragValue = new Vector2(0,0);		// 拖移目前位移

	//V--------------------------------
	// 恢复拖移座标(drag recover)
	private bool m_bIsDragRecover = false;	// 开关
	private Vector2 m_DragRecoverPos;			// 恢复座标
	private Vector2 m_DragRecoverVector;		// 递送向量
	private int m_DragRecoverFrameCon = 0;	// 剩馀物理帧数计数
	private int m_DragRecoverMaxFrameCon = 0;	// 最大物理止数计数	(整体向量计码时使用)


	//V---------------------------------
	// 拖移参数：
	// 快速滑动参数：
	public int				m_iQuickVDragSpeed			= 200;	// 刚体速度 距离/时间 大于此数,快速滑动败动
	public float			m_fQuickVDragScale			= 4.0f;	// 速度影响拖移长度，增加了几倍
	public int				m_iQuickVDragRecoverFrame	= 15;	// 恢复帧数
	// Vertical Drag(垂直拖移)
	public bool				m_bAutoVDragProcess			= false;// 自动拖移处理，弹性滑动
	public int				m_iDragVMaxMoveIndex		= 0;	// 使用弹性时才需要设置，最大弹动索引
	public int				m_iPreDragVPixel			= 0;	// 使用弹性时才需要设置，每一弹片索引所占的pixel
	public int			m_iFirstVPaddingPixel		= 0;	// 使用弹性时才需要设置，把第一个索引替放至基准座标,必须大于0
	private int				m_iCurMoveVIndex			= 0;	// 紀錄 當前V移動到的 index (預設為最初始的 0)

	//V---------------------------------
	// 拖移参数：
	// 快速滑动参数：
	public int				m_iQuickHDragSpeed			= 200;	// 刚体速度 距离/时间 大于此数,快速滑动败动
	public float			m_fQuickHDragScale			= 4.0f;	// 速度影响拖移长度，增加了几倍
	public int				m_iQuickHDragRecoverFrame	= 15;	// 恢复帧数
	// Horizontal Drag(水平拖移)
	public bool				m_bAutoHDragProcess			= false;// 自动拖移处理，弹性滑动
	public int				m_iDragHMaxMoveIndex		= 0;	// 使用弹性时才需要设置，最大弹动索引
	public int				m_iPreDragHPixel			= 0;	// 使用弹性时才需要设置，每一弹片索引所占的pixel
	public int				m_iFirstHPaddingPixel		= 0;	// 使用弹性时才需要设置，把第一个索引替放至基准座标
	private int				m_iCurMoveHIndex			= 0;	// 紀錄 當前H移動到的 index (預設為最初始的 0)
	

	//****************************************************************
	//		Property declarations
	//****************************************************************
	
	// 当前拖移位置
	public Vector2 DragValue
	{
		set{
			m_DragValue = value;
		}
		get{
			return m_DragValue;
		}
	}

	//****************************************************************
	//		Global function defines
	//****************************************************************
	// 起始恢复拖移座和状态
	public void EnableDragRecover(Vector2 pos,int frameCon)
	{
		m_bIsDragRecover = true;
		m_DragRecoverPos = pos;

		if(frameCon != 0)
		{
			// Step per frame. For example, moving from 0 to -300 over 15 frames gives -20 per
			// frame. With frameCon 0 the old vector is kept but not used, because the next
			// UIUpdate jumps straight to pos.
			m_DragRecoverVector = (pos-m_DragValue) * (1.0f / frameCon);
		}

		m_DragRecoverFrameCon = frameCon;
		m_DragRecoverMaxFrameCon = frameCon;
	}

	//V------------------------------------
	public int CurMoveVIndex {
		get {
			return m_iCurMoveVIndex;
		}
		set {
			m_iCurMoveVIndex = value;
		}
	}

	/// <summary>
	/// Turns a drag distance into a target index. Whole pages moved is -drag/pixel, truncated
	/// toward zero, plus one more when the remainder is over half a page. That is added to the
	/// current index and clamped to 0..m_iDragVMaxMoveIndex, and index*pixel is returned. For
	/// example, with pixel 100, current index 2 and drag -260: 2 whole pages, and a remainder of 60
	/// &gt; 50 adds 1, giving target 5 (if max allows) and a return value of 500.
	/// </summary>
	public float CalDragEndVValue(float dragValue, ref int tagMoveIndex) {
		int iMoveIndex = (int) (dragValue / m_iPreDragVPixel * -1f);	// depend normal preList or in scene parent Dir
		int iFix = 0;
		if (Mathf.Abs (dragValue % m_iPreDragVPixel) > m_iPreDragVPixel / 2f) {
			if (dragValue > 0) {
				iFix--;
			} else {
				iFix++;
			}
		}

		int iTarMoveIndex = m_iCurMoveVIndex + iMoveIndex + iFix;

		if(iTarMoveIndex < 0)
		{
			iTarMoveIndex = 0;
		}
		if(iTarMoveIndex >= m_iDragVMaxMoveIndex)
			iTarMoveIndex = m_iDragVMaxMoveIndex ;

		tagMoveIndex = iTarMoveIndex;
		return iTarMoveIndex*m_iPreDragVPixel;
	}


	/// <summary>
	/// Adds this frame's x movement, then clamps x to [padding - max*pixel, padding]. For example,
	/// padding 20, max 3 and pixel 100 give -280..20.
	/// </summary>
	public void DefaultVDraging() {

		float IdelX = m_DragInfo.m_CurPos.x - m_DragInfo.m_PrePos.x;
		m_DragValue.x += IdelX;

		float fFirstX = m_iFirstVPaddingPixel;
		if (m_DragValue.x > fFirstX) {	//不可反向拖离左边
			m_DragValue.x = fFirstX;
		}

		float fMaxDragXValue = (m_iDragVMaxMoveIndex) * m_iPreDragVPixel * -1f;
		fMaxDragXValue += fFirstX;
		if (m_DragValue.x < fMaxDragXValue) {	//不可反向拖离右边
			m_DragValue.x = fMaxDragXValue;
		}
	} 

	/// <summary>
	/// A slow release snaps by the total distance since touch-down. A quick one instead jumps
	/// pixel*scale in the drag direction, using m_iQuickVDragRecoverFrame frames. Auto callers pass
	/// 0 frames, so a slow drag snaps on the next update.
	/// </summary>
	public void DefaultVDragEnd(int recoverFrame) {
		float delX = m_DragInfo.m_CurPos.x - m_DragInfo.m_TouchPos.x;	// >0	往左滑; <0往右滑

		if(IsQuickVDrag()) {
			float extenV = m_iPreDragVPixel * m_fQuickVDragScale;
			if (delX < 0) {
				extenV = extenV * -1f;			// 往右滑;
			}
			ManualVDragEnd(m_iQuickVDragRecoverFrame,extenV);
		} else {
			ManualVDragEnd(recoverFrame,delX);
		}
	}

	public void ManualVDragEnd(int recoverFrame,float delX) {
		int tarMoveIndex = 0;
		float endValue = CalDragEndVValue(delX,ref tarMoveIndex);
		m_iCurMoveVIndex = tarMoveIndex;
		float fFirstX = m_iFirstVPaddingPixel;
		// Negates the offset and adds padding. For example, index 3, pixel 100 and padding 20 give
		// -280, the same as the lower clamp in DefaultVDraging.
		EnableDragRecover(new Vector2(endValue* -1f + fFirstX, 0),recoverFrame);
	}

	public bool IsQuickVDrag() {
		if (m_IsDraging == false) {
			return false;
		}
		if (m_DragTime == 0) {
			return false;
		}
		// Speed in pixels per second over the whole drag, measured from touch-down to the current
		// point.
		float mSpeed = Mathf.Abs ((this.m_DragInfo.m_TouchPos.x - this.m_DragInfo.m_CurPos.x) / m_DragTime);

		return (mSpeed > this.m_iQuickVDragSpeed);
	}

	//H------------------------------------
	public int CurMoveHIndex {
		get {
			return m_iCurMoveHIndex;
		}
		set {
			m_iCurMoveHIndex = value;
		}
	}


	/// <summary>
	/// Same rounding and clamping as CalDragEndVValue, but the return value is negative:
	/// index*pixel*-1.
	/// </summary>
	public float CalDragEndHValue(float dragValue, ref int tagMoveIndex) {
		int iMoveIndex = (int) (dragValue* -1f / m_iPreDragHPixel);	// depend normal preList or in scene parent Dir
		int iFix = 0;
		if (Mathf.Abs (dragValue % m_iPreDragHPixel) > m_iPreDragHPixel / 2f) {
			if (dragValue > 0) {
				iFix--;
			} else {
				iFix++;
			}
		}
		
		int iTarMoveIndex = m_iCurMoveHIndex + iMoveIndex + iFix;
		
		if(iTarMoveIndex < 0)
		{
			iTarMoveIndex = 0;
		}
		if(iTarMoveIndex >= m_iDragHMaxMoveIndex)
			iTarMoveIndex = m_iDragHMaxMoveIndex ;
		
		tagMoveIndex = iTarMoveIndex;
		return iTarMoveIndex*m_iPreDragHPixel*-1f;
	}
	
	/// <summary>
	/// Clamps y to [-((max+1)*pixel - padding), padding + pixel], one page past the snap targets on
	/// each side. For example, padding 20, pixel 100 and max 3 give a clamp of -380..120, while
	/// ManualHDrag targets run from 20 down to -280.
	/// </summary>
	public void DefaultHDraging() {
		
		float IdelY = m_DragInfo.m_CurPos.y - m_DragInfo.m_PrePos.y;
		m_DragValue.y += IdelY;
		
		if (m_DragValue.y > m_iFirstHPaddingPixel + m_iPreDragHPixel) {	//不可反向拖离左边
			m_DragValue.y = m_iFirstHPaddingPixel + m_iPreDragHPixel;
		}
		
		float fMaxDragYValue = (m_iDragHMaxMoveIndex+1) * m_iPreDragHPixel - m_iFirstHPaddingPixel;
		fMaxDragYValue = fMaxDragYValue * -1f;
		if (m_DragValue.y < fMaxDragYValue) {	//不可反向拖离右边
			m_DragValue.y = fMaxDragYValue;
		}
	}
	
	public void DefaultHDragEnd(int recoverFrame) {
		float delY = m_DragInfo.m_CurPos.y - m_DragInfo.m_TouchPos.y;
		
		if(IsQuickHDrag()) {
			float extenH = m_iPreDragHPixel * m_fQuickHDragScale;
			if (delY < 0) {
				extenH = extenH * -1f;			// 往上滑;
			}
			int tarMoveIndex = 0;
			CalDragEndHValue(extenH,ref tarMoveIndex);
			// A quick flick that does not change the index starts no recovery, so y stays where
			// the drag left it.
			if( tarMoveIndex != m_iCurMoveHIndex) {
				ManualHDrag(m_iQuickHDragRecoverFrame,extenH);
			}
		} else {
			ManualHDrag(recoverFrame,delY);
		}
	}

	public void ManualHDrag(int recoverFrame,float delY) {
		int tarMoveIndex = 0;
		float endValue = CalDragEndHValue(delY,ref tarMoveIndex);
		m_iCurMoveHIndex = tarMoveIndex;
		float fFirstY = m_iFirstHPaddingPixel;
		EnableDragRecover(new Vector2(0 , endValue + fFirstY),recoverFrame);
	}
	
	public bool IsQuickHDrag() {
		if (m_IsDraging == false) {
			return false;
		}
		if (m_DragTime == 0) {
			return false;
		}
		float mSpeed = Mathf.Abs ((this.m_DragInfo.m_TouchPos.y - this.m_DragInfo.m_CurPos.y) / m_DragTime);

		return (mSpeed > this.m_iQuickHDragSpeed);
	}

	//V+H------------------------------------
	// 只偵測拖移檢測
	private void _DetecteDrag(){
		// 拖移检测练
		if(MGameInput.IsTouch() && m_IsDraging == false){
			// A touch starting while idle sets TouchPos, PrePos and CurPos to the same point, so
			// the first auto-drag step adds no movement.
			m_DragInfo.m_CurPos.x = MGameInput.Position.x;
			m_DragInfo.m_CurPos.y = Screen.height - MGameInput.Position.y;
			m_DragInfo.m_TouchPos = m_DragInfo.m_CurPos;
			m_DragInfo.m_PrePos = m_DragInfo.m_CurPos;
			
			
			Rect rect = CalScreenRect();
			// 座标在 Target Range 里面
			if(rect.Contains(m_DragInfo.m_CurPos)){
				m_DragInfo.m_IsDragEnd = false;
				m_IsDraging = true;
				m_DragTime = 0;
				
				// Call Dragging Event
				if(OnDraging != null){
					OnDraging(this,m_DragInfo);
				}

				// 自动拖移处理
				if(m_bAutoVDragProcess){
					DefaultVDraging();
				}

				// 自动拖移处理
				if(m_bAutoHDragProcess){
					DefaultHDraging();
				}
			}
		}
		else if(m_IsDraging){
			// The position is read even on the release frame, so the final move counts toward delX
			// or delY and toward the speed.
			m_DragInfo.m_PrePos = m_DragInfo.m_CurPos;
			
			m_DragInfo.m_CurPos.x = MGameInput.Position.x;
			m_DragInfo.m_CurPos.y = Screen.height - MGameInput.Position.y;
			m_DragInfo.m_IsDragEnd = false;
			m_DragTime += Time.deltaTime;
			
			// The auto snap runs before OnDragEnd, so the handler sees the new index. m_IsDraging
			// is cleared only after both, because the quick-drag checks return false when it is
			// false.
			if(MGameInput.IsTouchEnd()){
				m_DragInfo.m_IsDragEnd = true;

				// 自动拖移处理
				if(m_bAutoVDragProcess){
					DefaultVDragEnd(0);
				}

				// 自动拖移处理
				if(m_bAutoHDragProcess){
					DefaultHDragEnd(0);
				}

				// Call EndDrag Event
				if(OnDragEnd != null){
					OnDragEnd(this,m_DragInfo);
				}
				m_IsDraging = false;
			}
			else{

				
				// Call Dragging Event
				if(OnDraging != null){
					OnDraging(this,m_DragInfo);
				}

				// 自动拖移处理
				if(m_bAutoVDragProcess){
					DefaultVDraging();
				}

				// 自动拖移处理
				if(m_bAutoHDragProcess){
					DefaultHDraging();
				}
			}
		}
		else if(m_DragInfo.m_IsDragEnd){
			// Reached on a later frame with no active drag while the end flag from a release is
			// still set; it clears the flag and resets the timer.
			m_DragInfo.m_IsDragEnd = false;
			m_IsDraging = false;
			m_DragTime = 0;
		}
	}

	protected override void UIUpdate(){

		// 拖移检测练
		_DetecteDrag();

		
		// 拖移恢复
		if(m_bIsDragRecover){
			// After N steps of m_DragRecoverVector, the next update sets the value exactly to the
			// target, which removes accumulated float drift.
			if(m_DragRecoverFrameCon <= 0){
				m_DragValue = m_DragRecoverPos;
				m_bIsDragRecover = false;
				m_DragRecoverFrameCon = 0;
			}
			else{
				--m_DragRecoverFrameCon;
				m_DragValue += m_DragRecoverVector;
			}
		}
	}

	public override GUI.WindowFunction GetWindowUpdateFun(){
		return new GUI.WindowFunction(UIWindowUpdate);
	}

	void OnDestroy(){
		// 清理分配的 内存资源
		MRelease.ClearAllObjectPoint(this);
	}
	// Use this for initialization
	void Start () {
		// 自动拖移处理
		if(m_bAutoVDragProcess && !m_bAutoHDragProcess){
			// When only one axis is automatic, this snaps once to the current index with 0 frames,
			// so the offset sits at its page position from the first update. With both flags set,
			// neither call runs.
			DefaultVDragEnd(0);
		}
		
		// 自动拖移处理
		if(m_bAutoHDragProcess && !m_bAutoVDragProcess){
			DefaultHDragEnd(0);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
