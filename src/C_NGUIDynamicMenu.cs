/*
 * Turns a dynamic menu into a scrolling carousel that keeps one selected item and moves the
 * container so that item sits at its origin. Show, Prev, Next, clicks and the ScrollNow inspector
 * toggle all end in ScrollTo. ScrollTo deselects the old item, tweens the container and then
 * selects the new one. The drag-content menu base adds a drag forwarder to each item it creates,
 * so dragging an item drags the panel that holds it.
 */
using UnityEngine;

public class NGUIDScrollMenuControl : NGUIDynamicMenuControl
{
	public int SelectedID = 0;
	public bool EnableClickAndScroll = false;
	/// <summary>
	/// Hide only resets the selection when this is set; otherwise the selection survives a hide and
	/// show cycle.
	/// </summary>
	public bool ResetWhenHiden = false;

	public float ScrollTime = 0.5f;

	/// <summary>
	/// This is a one-shot inspector trigger: OnControlUpdate clears it and scrolls to SelectedID.
	/// </summary>
	public bool ScrollNow = false;

	protected TweenPosition m_TweenPosition;
	/// <summary>
	/// The getter looks up the TweenPosition lazily, so ScrollTo works even if it runs before
	/// OnControlStart.
	/// </summary>
	protected TweenPosition CachedTweenPosition
	{
		get
		{
			if(m_TweenPosition == null)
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
	
	protected override void OnControlStart()
	{
		base.OnControlStart();
		
		CachedTweenPosition = GetComponent<TweenPosition>();
	}
	
	protected override void OnControlUpdate()
	{
		base.OnControlUpdate();
		
		if(ScrollNow)
		{
			ScrollNow = false;
			ScrollTo(SelectedID);
		}
	}
	
	public override void Show()
	{
		ScrollTo(SelectedID);
	}
	
	public override void Hide()
	{
		if(ResetWhenHiden)
		{
			Reset();
		}
	}
	
	/// <summary>
	/// The hook receives the old id before SelectedID becomes -1. Because -1 fails IsValid, Show
	/// does nothing after a reset until SelectedID is set again.
	/// </summary>
	public virtual void Reset()
	{
		OnSelectMenuItem(SelectedID, false);
		SelectedID = -1;
	}
	
	/// <summary>
	/// Prev and Next rely on ScrollTo's IsValid check, so steps past either end are ignored rather
	/// than wrapped.
	/// </summary>
	public virtual void Prev()
	{
		ScrollTo(SelectedID - 1);
	}
	
	public virtual void Next()
	{
		ScrollTo(SelectedID + 1);
	}
	
	public virtual void ScrollTo(int id)
	{
		if(!IsValid(id))
		{
			return;
		}
		
		// The old id can be -1 after Reset, so overrides of OnSelectMenuItem must accept it.
		OnSelectMenuItem(SelectedID, false);
		
		SelectedID = id;
		
		if(CachedTweenPosition != null)
		{
			// Starting from the tween's current position lets an interrupted scroll continue from
			// where it stopped.
			Vector3 fromPosition = CachedTweenPosition.position;
			
			GameObject g = DynamicMenu.Items[SelectedID] as GameObject;
			Vector3 localPosition = g.transform.localPosition;
			
			CachedTweenPosition.from = fromPosition;
			// The target is the negated item offset. For example, an item at local (0,-120,0)
			// moves the container to (0,120,0), which brings that item to the origin.
			CachedTweenPosition.to = -localPosition;
			// Reset rewinds the tween so that Play runs again from the new from value.
			CachedTweenPosition.Reset();
			CachedTweenPosition.duration = ScrollTime;
			CachedTweenPosition.Play(true);
		}
		
		OnSelectMenuItem(id, true);
	}
	
	public override void OnMenuItemClick(int id)
	{
		if(!IsValid(id))
		{
			return;
		}
		
		if(EnableClickAndScroll)
		{
			ScrollTo(id);
		}
	}
	
	/// <summary>
	/// This is an empty hook for subclasses. ScrollTo calls it with false for the old item and then
	/// with true for the new one.
	/// </summary>
	public virtual void OnSelectMenuItem(int id, bool bIsSelected)
	{
	}
}

public class NGUIDragContentDMenuBase : NGUIDynamicMenuBase
{
	public override GameObject AddItem()
	{
		GameObject g = base.AddItem();
		
		if(g == null)
		{
			return null;
		}
		
		g.AddComponent<UIDragPanelContents>();
		
		return g;
	}
}
