/*
 * Drives a UIScrollBar by pages and keeps a separate thumb sprite in step with it. ScrollUp and
 * ScrollDown move the scroll value by one item's worth, derived from the bar size and ItemPerPage;
 * ScrollToHead and ScrollToTail jump to 0 and 1. OnScrollBarChange, subscribed in Start,
 * repositions Thumb along the bar background whenever the value changes.
 */
using UnityEngine;

[RequireComponent (typeof(UIScrollBar))]
public class NGUIScrollerControl : NGUIControlBase
{
	public UISprite Thumb;
	
	/// <summary>
	/// Inspector one-shot flags, cleared and acted on in the next update.
	/// </summary>
	public bool ToScrollUp;
	public bool ToScrollDown;
	
	private UIScrollBar m_ScrollBar;
	public int ItemPerPage = 1;
	
	void Start ()
	{
		m_ScrollBar = GetComponent<UIScrollBar>();
		m_ScrollBar.onChange += new UIScrollBar.OnScrollBarChange(OnScrollBarChange);
	}
	
	void OnDestroy ()
	{
		Thumb = null;
	}
	
	protected override void OnControlUpdate ()
	{
		base.OnControlUpdate ();
		
		if (ToScrollUp)
		{
			ToScrollUp = false;
			ScrollUp();
		}
		
		if (ToScrollDown)
		{
			ToScrollDown = false;
			ScrollDown();
		}
	}
	
    // other function
	public void ScrollUp()
	{
		if (m_ScrollBar == null)
			return ;
		
		// A fully transparent bar is skipped.
		if (m_ScrollBar.alpha == 0.0f)
			return ;
		
		float size = m_ScrollBar.barSize;
		// A bar size of 1 or more means that everything fits, and also keeps the divisor below
		// above zero.
		if (size >= 1.0f)
			return ;
		
		// let's figure out how big our page is
		if (ItemPerPage <=1) ItemPerPage = 1;
		// Content hidden is 1 - size of the whole, so one visible page is size/(1 - size) in
		// scroll units, split by ItemPerPage; a size of 0.25 with 1 item gives 0.333, and with 2
		// items it gives 0.167.
		float offset = size / (ItemPerPage - ItemPerPage*size) ;
		
		m_ScrollBar.scrollValue -= offset;
		
	}

	public void ScrollDown()
	{
		if (m_ScrollBar == null)
			return ;
		
		if (m_ScrollBar.alpha == 0.0f)
			return ;
		
		float size = m_ScrollBar.barSize;
		if (size >= 1.0f)
			return ;
		
		// let's figure out how big our page is
		if (ItemPerPage <=1) ItemPerPage = 1;
		float offset = size / (ItemPerPage - ItemPerPage*size) ;
		
		m_ScrollBar.scrollValue += offset;
	}
	
	public void ScrollToHead()
	{
		if (m_ScrollBar == null)
			return ;
		
		if (m_ScrollBar.alpha == 0.0f)
			return ;
		
		m_ScrollBar.scrollValue = 0;
	}
	
	public void ScrollToTail()
	{
		if (m_ScrollBar == null)
			return ;
		
		if (m_ScrollBar.alpha == 0.0f)
			return ;
		
		m_ScrollBar.scrollValue = 1.0f;
	}

	// 用来响应Scroller发生的变化
	public void OnScrollBarChange(UIScrollBar scrollBar)
	{
		if (Thumb && scrollBar  && scrollBar.background) 
		{
			Vector3 localPosition = scrollBar.background.gameObject.transform.localPosition;
			float sv = scrollBar.scrollValue;
			
			if (scrollBar.direction == UIScrollBar.Direction.Horizontal)
			{
				float width = scrollBar.background.gameObject.transform.localScale.x;
				if (scrollBar.inverted) width *= -1;
				
				localPosition.x += width * sv;
				
			}
			else if (scrollBar.direction == UIScrollBar.Direction.Vertical)
			{
				float height = scrollBar.background.gameObject.transform.localScale.y;
				if (scrollBar.inverted) height *= -1;
				
				localPosition.y -= height * sv;
			}
			
			Thumb.gameObject.transform.localPosition = localPosition;
		}
	}
}
