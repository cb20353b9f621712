/*
 * Hosts child KUIBase elements inside a Unity GUI.Window. On each UI update, _ReflushUIWindowFun
 * walks the children with ExplorUI and ExplorAddUpdate and collects their window callbacks into
 * one multicast WindowFunction. GUI.Window is then called with that function, the window ID and
 * the caption. Start sets the window flag that ExplorAddUpdate checks before registering
 * callbacks.
 */
using UnityEngine;

public class KUIWindow : KUIBase {

    public int m_iWindowID;
    public string m_strCaption;

    GUI.WindowFunction m_WinFun;

    /// <summary>
    /// The delegate is rebuilt on every update, so children that are added, removed or hidden take
    /// effect at once. An empty function stands in when nothing registers, so GUI.Window is never
    /// given null.
    /// </summary>
    void _ReflushUIWindowFun()
    {
        m_WinFun = null;
		for (int i = 0 ; i < transform.GetChildCount() ; i++)
		{
			Transform t = transform.GetChild(i);
			if( t == null ) continue;
            ExplorUI(t, ExplorAddUpdate, this, this);
        }

        if (m_WinFun == null)
            m_WinFun = _UIWindowUpdateDoNothing;
    }

    void _UIWindowUpdateDoNothing(int windowID)
    {
        
    }

    //窗口更新的递归函数 
    public static bool ExplorAddUpdate( KUIBase currentUI, KUIBase parentUI, KUIBase startUI)
    {
        //任意对象找到parent
        if (parentUI != null)
        {
            // A hidden parent yields false and registers nothing for this element.
            if (!parentUI.m_bVisible) return false;
            Rect r = startUI.CalScreenRect();
            // Each element records the screen position of the window it starts from.
            currentUI.WindowPos = new Vector2(r.x, r.y);

            if (!parentUI.IsWindow)
            {
                Vector2 v = new Vector2(0,0);
                KUIDragPoint drag = parentUI.gameObject.GetComponent<KUIDragPoint>();
                if(drag != null){
                    v = drag.DragValue;
                }
                Rect parentRect = parentUI.CalTargetRect();
                // Under a non-window parent, the offset is the parent's rect origin plus any
                // KUIDragPoint drag. A parent at (50, 40) dragged by (10, −5) gives (60, 35).
                currentUI.ModifyPos = new Vector2(parentRect.x + v.x, parentRect.y + v.y);
            }
        }

        if (startUI != null && startUI.IsWindow)
        {
            //如果找到起始节点是个windown窗体 那么相应的函数可以在其身上找到
            KUIWindow win = startUI as KUIWindow;
            // Callbacks are added only when the walk started at a window; they then run in the
            // order the children were visited.
            win.AddWindowUpdateFun(currentUI.GetWindowUpdateFun());
        }
        return true;
    }

    protected override void UIUpdate()
    {
        if (!m_bVisible) return;

        _ReflushUIWindowFun();

        GUI.Window(m_iWindowID, CalTargetRect(), m_WinFun, m_strCaption);
    }

    public void AddWindowUpdateFun(GUI.WindowFunction fun)
    {
        if (fun == null) return;
        // += appends to the multicast delegate, so every registered element draws within the same
        // window call.
        m_WinFun += fun;
    }

	void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	// Use this for initialization
	void Start()
	{
		// The flag is set in Start, so this object counts as a window only after Start has run.
		m_bIsWindow = true;
	}

	// Update is called once per frame
	void Update()
	{
	}
}
