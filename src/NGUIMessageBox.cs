/*
 * Shows one modal-style message box at a time: a title, a description and a row or grid of
 * buttons, with a callback fired when a button is clicked. A ShowMessageBox call made while
 * another box is still waiting on its handler is stored in a pending list and replayed from
 * OnControlUpdate once the handler has been cleared. A button click reaches the box through
 * NGUIMessageBoxButtons.OnMenuItemClick and then OnButtonsClick, which hides the box, fires the
 * handler once and clears it. AdjustingWindow sizes the backgrounds and places the description and
 * buttons from the measured label sizes and grid layout each time a box is shown.
 */
using UnityEngine;
using System.Collections.Generic;

/**********************************************/
// 如何扩展类型：MessageButtons.SetButtons(NGUIMessageBox.EButtonsType.OK)
// 1. 在类型定义中添加类型需求
// 2. 在消息框按钮的类中增加相应类型的初始化语句「SetButtons(EButtonsType)」
// 3. 赋予按钮名字

/**********************************************/
public class NGUIMessageBox : NGUIVisibleControlBase
{
	public UILabel						TitleLabel;
	public UILabel						DescriptionLabel;
	public NGUIMessageBoxButtons		MessageButtons;
	public UISlicedSprite				TitleBackground;
	public UISlicedSprite				BoxBackground;
	
	public Vector2						TitleBackgroundOffset;
	public Vector2						TitleBackgroundMinimum;
	public Vector2						BoxBackgroundOffset;
	public Vector2						BoxBackgroundMinimum;
	/// <summary>
	/// Added to the label's computed left-edge shift before the result is assigned as the
	/// description's local position.
	/// </summary>
	public Vector3						DescriptionDisplace;
	/// <summary>
	/// Added to the computed button grid origin, so its y also affects how tall the box must be to
	/// contain the buttons.
	/// </summary>
	public Vector3						MessageButtonsDisplace;
	
	public enum EButtonsType
	{
		OK,
		OKCancel,
		AbortRetryIgnore,
		YesNoCancel,
		YesNo,
		RetryCancel,
		Custom
	};
	
	/// <summary>
	/// ButtonID is the clicked item's id as checked by NGUIMessageBoxButtons.IsValid, and eType is
	/// the buttons type the box was shown with.
	/// </summary>
	public delegate void MessageBoxEvent(int ButtonID, EButtonsType eType);
	/// <summary>
	/// Non-null exactly while a shown box is waiting for a click; it doubles as the busy flag that
	/// sends new requests to EventList.
	/// </summary>
	public MessageBoxEvent OnMessageBoxEvent;
	
	protected string m_sTitle;
	protected string m_sDescription;
	protected EButtonsType m_eButtonsType;
	
	/// <summary>
	/// Holds one deferred ShowMessageBox request; Captions is only filled for Custom requests.
	/// </summary>
	private class MessageBoxQueneData
	{
		public string description;
		public string title;
		public NGUIMessageBox.EButtonsType eType;
		public string[] Captions;
		public MessageBoxEvent eventHandler;
	}
	
	/// <summary>
	/// Requests are appended at the end and taken from index 0, so pending boxes appear in the
	/// order they were asked for.
	/// </summary>
	private List<MessageBoxQueneData> EventList = new List<MessageBoxQueneData>();

	protected override void OnControlUpdate ()
	{
		base.OnControlUpdate ();
		
		// Pending requests are replayed only while no handler is set, and at most one per update;
		// replaying sets a handler again, which holds the rest back until that box is answered.
		if (OnMessageBoxEvent == null)
		if (EventList.Count > 0)
		{
			MessageBoxQueneData temp = EventList[0];
			EventList.RemoveAt(0);
			// Custom requests must go back through the caption overload, because the type overload
			// rejects Custom.
			if (temp.eType == EButtonsType.Custom)
				ShowMessageBox(temp.eventHandler, temp.title, temp.description, temp.Captions); 
			else
				ShowMessageBox(temp.eventHandler, temp.title, temp.description, temp.eType);
				
		}
	}

	protected override void OnControlDespose ()
	{
		base.OnControlDespose ();
		
		TitleLabel = null;
		DescriptionLabel = null;
		MessageButtons = null;
		TitleBackground = null;
		BoxBackground = null;
	}
	
	/// <summary>
	/// Intentionally empty: a box becomes visible only when ShowMessageBox moves it to the origin.
	/// </summary>
	public override void Show()
	{
	}
	
	public override void Hide()
	{
		// 为了是关闭,所以直接移动到远处
		transform.localPosition = new Vector3(3000,3000,3000);
	}
	
	public void OnButtonsClick ( int id, NGUIMessageBoxButtons sender )
	{
		// Hiding happens before the sender and id checks, so a click that is then ignored still
		// closes the box.
		Hide();
		
		if (sender != MessageButtons)
			return;
		
		if (!MessageButtons.IsValid(id))
			return ;
		
		if (OnMessageBoxEvent == null)
			return ;
		
		// 使用完了之后不要响应一次
		OnMessageBoxEvent(id , m_eButtonsType);
		// Clearing comes after the call, so a ShowMessageBox made inside the handler still finds a
		// handler set and is queued; OnControlUpdate shows it on a later update.
		OnMessageBoxEvent = null;
	}

	/// <summary>
	/// Returns true only when the box is shown now; false means a null handler, a Custom type (use
	/// the caption overload), or that the request was queued behind the current box.
	/// </summary>
	public bool ShowMessageBox( MessageBoxEvent eventHandler, string title, string description, EButtonsType buttonsType )
	{
		if (eventHandler == null)
			return false;
		
		if (buttonsType == EButtonsType.Custom)
			return false;
			
		if (OnMessageBoxEvent != null)
		{
			MessageBoxQueneData data = new MessageBoxQueneData();
			data.eventHandler = eventHandler;
			data.title = title;
			data.description = description;
			data.eType = buttonsType;
			
			EventList.Add(data);
			return false;
		}
		
		Title				= title;
		Description			= description;
		ButtonsType			= buttonsType;
		
		// Uses Unity's implicit bool check, which also treats a destroyed component as missing.
		if (MessageButtons)
		{
			MessageButtons.SetButtons(ButtonsType);
		}
		
		OnMessageBoxEvent = eventHandler;
		
		// Runs after the title, description and buttons are set so that the measured sizes reflect
		// the new content.
		AdjustingWindow();
		
		transform.localPosition = Vector3.zero;
		
		return true;
	}
	
	/// <summary>
	/// Same flow as the type overload, but each caption becomes one button and the type is recorded
	/// as Custom; a null or empty caption array is rejected without queuing.
	/// </summary>
	public bool ShowMessageBox( MessageBoxEvent eventHandler, string title, string description , string [] buttonsCaption)
	{
		if (eventHandler == null)
			return false;
		if (buttonsCaption == null || buttonsCaption.Length <= 0)
			return false;

		if (OnMessageBoxEvent != null)
		{
			MessageBoxQueneData data = new MessageBoxQueneData();
			data.eventHandler = eventHandler;
			data.title = title;
			data.description = description;
			data.eType = EButtonsType.Custom;
			data.Captions = buttonsCaption;
			
			EventList.Add(data);
			return false;
		}

		Title				= title;
		Description			= description;
		ButtonsType			= EButtonsType.Custom;
		
		if (MessageButtons)
		{
			MessageButtons.SetButtons(buttonsCaption);
		}
		
		OnMessageBoxEvent = eventHandler;
		
		AdjustingWindow();
		
		transform.localPosition = Vector3.zero;
		
		return true;
	}

	/// <summary>
	/// Sizes and places the parts from measured sizes: title and description sizes are label
	/// relativeSize times localScale, the buttons sit below the description and widen or deepen the
	/// box when needed, offsets and minimums are then applied, and both backgrounds end up with the
	/// same width.
	/// </summary>
	private void AdjustingWindow()
	{
		//如果有Label的话，计算Label大小
		Vector2 TitleSize = Vector2.zero;
		Vector2 BoxSize = Vector2.zero;
		
		
		if (TitleLabel)
		{
			TitleSize = TitleLabel.relativeSize;
			TitleSize.x *= TitleLabel.transform.localScale.x;
			TitleSize.y *= TitleLabel.transform.localScale.y;
		}
		
		// 计算Box的大小
		if (DescriptionLabel)
		{
			BoxSize = DescriptionLabel.relativeSize;
			BoxSize.x *= DescriptionLabel.transform.localScale.x;
			BoxSize.y *= DescriptionLabel.transform.localScale.y;
			
			Vector3 sd = DescriptionDisplace;
			Vector2 po = DescriptionLabel.pivotOffset;
			// Shifts the label by its own width according to its pivot; with a pivot offset x of 0
			// the shift is half the width, so a 200-wide label moves 100 to the left of
			// DescriptionDisplace.x.
			sd.x -= BoxSize.x * (0.5f + po.x);
			DescriptionLabel.transform.localPosition  = sd;
		}
		
		if (MessageButtons && MessageButtons.MenuItemCount > 0)
		{
			float gw = MessageButtons.GridCellWidth;
			float gh = MessageButtons.GridCellHeight;
			
			int gLine	= MessageButtons.GridMaxPerLine;
			int gRow    = 0;
			int gcolumn = 0;
			
			// Here gRow counts buttons across (it multiplies the cell width) and gcolumn counts
			// them down (it multiplies the cell height); a gLine of 0 puts everything across for
			// Horizontal and down for Vertical.
			if (MessageButtons.GridArrangement == UIGrid.Arrangement.Horizontal)
			{
				if (gLine == 0) 
				{
					gcolumn = 1;
					gRow	= MessageButtons.MenuItemCount;
				}
				else if (gLine == 1)
				{
					gRow	= 1;
					gcolumn = MessageButtons.MenuItemCount;
				}
				else
				{
					// Ceiling division: with 5 buttons and 3 per line this gives 2 lines, and
					// since that is more than one, the across count is the full 3.
					gcolumn = (MessageButtons.MenuItemCount + gLine - 1) / gLine ;
					gRow    = Mathf.Min(MessageButtons.MenuItemCount, gLine);
					
					if (gcolumn > 1) 
						gRow = gLine;
				}
				
			}
			else if (MessageButtons.GridArrangement == UIGrid.Arrangement.Vertical)
			{
				if (gLine == 0) 
				{
					gRow 	= 1;
					gcolumn	= MessageButtons.MenuItemCount;
				}
				else if (gLine == 1)
				{
					gcolumn 	= 1;
					gRow		= MessageButtons.MenuItemCount;
				}
				else
				{
					gRow 	= (MessageButtons.MenuItemCount + gLine - 1) / gLine;
					gcolumn = Mathf.Min(MessageButtons.MenuItemCount, gLine);
					
					if (gRow > 1) 
						gcolumn = gLine;
				}
			}
			
			// Centres the grid horizontally on its first cell and starts it at the bottom of the
			// description; with 3 across and a 100-wide cell, x is -100.
			Vector3 ld = new Vector3(gw * (gRow-1) / -2 , -BoxSize.y , 0);
			ld += MessageButtonsDisplace;
			gw *= gRow ;
			gh *= gcolumn;
			
			if (BoxSize.x < gw) BoxSize.x = gw;
			// Makes the box tall enough to reach the bottom of the last button row, measured as
			// the cell height times the row count below the grid origin.
			if (BoxSize.y < -(ld.y - gh)) BoxSize.y = -(ld.y - gh);
			
			MessageButtons.transform.localPosition = ld;
		}
		
		TitleSize += this.TitleBackgroundOffset;
		BoxSize   += this.BoxBackgroundOffset;
		
		if (TitleSize.x < TitleBackgroundMinimum.x) TitleSize.x = TitleBackgroundMinimum.x;
		if (TitleSize.y < TitleBackgroundMinimum.y) TitleSize.y = TitleBackgroundMinimum.y;
		
		if (BoxSize.x < BoxBackgroundMinimum.x ) BoxSize.x = BoxBackgroundMinimum.x;
		if (BoxSize.y < BoxBackgroundMinimum.y ) BoxSize.y = BoxBackgroundMinimum.y;
		
		// Whichever of the title and box widths is larger is copied to the other, so both
		// backgrounds line up.
		if (TitleSize.x < BoxSize.x) TitleSize.x = BoxSize.x;
		else BoxSize.x = TitleSize.x;
		
		// The sliced sprites are sized through localScale, so the sizes computed above are used
		// directly as scales.
		if (TitleBackground) TitleBackground.transform.localScale = TitleSize;
		if (BoxBackground)   BoxBackground.transform.localScale = BoxSize; 
	}
	
	//--------------------------------------
	public string Title
	{
		get
		{
			return m_sTitle;
		}
		set
		{
			m_sTitle = value;
			if (TitleLabel )
				TitleLabel.text = m_sTitle;
		}
	}
	
	public string Description
	{
		get
		{
			return m_sDescription;
		}
		set
		{
			m_sDescription = value;
			if (DescriptionLabel)
				DescriptionLabel.text = m_sDescription;
		}
	}
	
	public EButtonsType ButtonsType
	{
		get
		{
			return m_eButtonsType;
		}
		set
		{
			m_eButtonsType = value;
		}
	}
}
