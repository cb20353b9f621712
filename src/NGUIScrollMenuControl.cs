/*
 * Scrolls a menu so that a chosen item lands at the container's origin, tweening the container's
 * position to the negative of that item's local position. SelectedID holds the current item;
 * ScrollTo, Prev, Next, clicks (when enabled) and the ScrollNow inspector flag all move it, and
 * OnSelectMenuItem is an overridable hook that is told which item lost and which gained selection.
 */
using UnityEngine;

public class NGUIScrollMenuControl : NGUIMenuControl
{
	public int SelectedID;
	public float ScrollTime = 0.5f;
	
	public bool EnableClickAndScroll;
	public bool ResetWhenHiden;
	
	/// <summary>
	/// One-shot request: the next update clears it and scrolls to SelectedID.
	/// </summary>
	public bool ScrollNow;
	protected TweenPosition m_TweenPosition;
	
	protected TweenPosition CachedTweenPosition
	{
		get
		{
			if (m_TweenPosition == null)
			{
				m_TweenPosition = GetComponent<TweenPosition>();
			}
			return m_TweenPosition;
		}
		set
		{
			m_TweenPosition = value;
		}
	}
    
    protected override void OnControlStart ()
	{
		CachedTweenPosition = GetComponent<TweenPosition>();
	}
    
    
    
    protected override void OnControlUpdate ()
    {
		base.OnControlUpdate ();
		
		if (ScrollNow)
		{
			ScrollNow = false;
			ScrollTo(SelectedID);
		}
    }
    
    public override void Show ()
    {
		ScrollTo(SelectedID);
    }
    
    public override void Hide ()
    {
		// when this window was hided
		if (ResetWhenHiden) 
			Reset();
    }
    
    /// <summary>
    /// Deselects the current item and sets SelectedID to -1.
    /// </summary>
    public virtual void Reset()
    {
		// 重新设置选择的ID
		OnSelectMenuItem(SelectedID , false);
		SelectedID = -1;
    }
    
    public virtual void Prev()
    {
		ScrollTo(SelectedID-1);
    }
    
    public virtual void Next()
    {
		ScrollTo(SelectedID + 1);
    }
    
    /// <summary>
    /// Invalid ids, such as stepping past either end with Prev or Next, leave the selection
    /// unchanged; the old item is deselected before SelectedID changes so that the hook sees both
    /// ids.
    /// </summary>
    public virtual void ScrollTo(int id)
    {
		if (!IsValid(id))
			return ;
		
		OnSelectMenuItem(SelectedID , false);
		SelectedID = id;
		
		if (CachedTweenPosition != null)
		{
			Vector3 position = CachedTweenPosition.position;
			Vector3 mpos = Menu.Items[SelectedID].transform.localPosition;
				
			CachedTweenPosition.from = position;
			// Negating the item's position moves the container so that the item sits at its
			// parent's origin; an item at (300,0,0) puts the container at (-300,0,0).
			CachedTweenPosition.to = -mpos;
				
			CachedTweenPosition.Reset();
			CachedTweenPosition.duration = ScrollTime;
			CachedTweenPosition.Play(true);
		}

		
		OnSelectMenuItem(id , true);
    }
    
    public override void OnMenuItemClick(int id)
    {
		if (!IsValid(id))
			return ;
		
		if (EnableClickAndScroll)
			ScrollTo(id);
    }
    
    public virtual void OnSelectMenuItem(int id , bool bIsSelected)
    {
		
    }
}
