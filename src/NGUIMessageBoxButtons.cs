/*
 * Builds the buttons of a message box as items of a dynamic grid menu, either from a fixed buttons
 * type with built-in captions or from a list of caption strings, and routes item clicks to the
 * owning NGUIMessageBox. NGUIMessageBoxButton is the per-item component that exposes its label
 * text as Caption. The built-in captions can be replaced through OnLocalization, and each
 * SetButtons call clears the menu, adds the new items, activates them and refreshes the layout.
 */
using UnityEngine;

public class NGUIMessageBoxButton : NGUIControlBase 
{
	public UILabel Label;

	/// <summary>
	/// Reads as null and ignores writes when no label is assigned.
	/// </summary>
	public string Caption
	{
		get
		{
			if (Label)
			{
				return Label.text;
			}
			return null;
		}
		set
		{
			if (Label)
			{
				Label.text = value;
			}
		}
	}

	protected override void OnControlDespose ()
	{
		base.OnControlDespose ();
		
		MRelease.ClearAllObjectPoint(this);
	}

	protected override void OnControlStart ()
	{
		base.OnControlStart ();
	}
	
}

public class NGUIMessageBoxButtons : NGUIGridDMenu 
{
	/// <summary>
	/// Filled in Start from ParentControl when it was not already set; until then, clicks are
	/// dropped.
	/// </summary>
	protected NGUIMessageBox ParentedMessageBox;
	protected string mUICaptionOK = "OK";
	protected string mUICaptionCancel = "Cancel";
	protected string mUICaptionAbort = "Abort";
	protected string mUICaptionRetry = "Retry";
	protected string mUICaptionIgnore = "Ignore";
	protected string mUICaptionYes = "Yes";
	protected string mUICaptionNo = "No";
	
	private void Start()
	{
		if (ParentedMessageBox == null)
		{
			ParentedMessageBox = ParentControl as NGUIMessageBox;
		}
	}
	
	/// <summary>
	/// Forwards only valid ids, passing itself so that the box can ignore clicks from any other
	/// buttons object.
	/// </summary>
	public override void OnMenuItemClick(int id)
	{
		if (!IsValid(id))
			return ;
		
		if (ParentedMessageBox == null)
			return ;
		
		ParentedMessageBox.OnButtonsClick(id, this);
	}
	
	// 创建相应的按钮
	
	public void SetButtons( NGUIMessageBox.EButtonsType eType )
	{
		DynamicMenu.ClearItems();
		
		GameObject menuItem;
		NGUIMessageBoxButton button;
		
		if ( eType == NGUIMessageBox.EButtonsType.OK )
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			// Captions are set only when the created item carries an NGUIMessageBoxButton;
			// otherwise the item is kept without text.
			if (button)		button.Caption = mUICaptionOK;
		}
		else if (eType == NGUIMessageBox.EButtonsType.OKCancel )
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionOK;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionCancel;
		}
		else if (eType == NGUIMessageBox.EButtonsType.AbortRetryIgnore )
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionAbort;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionRetry;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionIgnore;
		}
		else if (eType == NGUIMessageBox.EButtonsType.YesNoCancel )
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionYes;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionNo;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionCancel;
		}
		else if (eType == NGUIMessageBox.EButtonsType.YesNo )
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionYes;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionNo;
		}
		else if (eType == NGUIMessageBox.EButtonsType.RetryCancel )
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionRetry;
			
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = mUICaptionCancel;
		}
		
		// Activates the new items before the grid refresh so that the layout includes them.
		EnableMenuItem();
		
		UpdateMenuItem();
		
	}
	
	public void SetButtons( string [] buttonCaptions )
	{
		// A null or empty array returns before clearing, so the buttons already shown stay as they
		// were.
		if (buttonCaptions == null || buttonCaptions.Length <= 0) return;
		
		DynamicMenu.ClearItems();
		
		GameObject menuItem;
		NGUIMessageBoxButton button;
		
		foreach (string caption in buttonCaptions)
		{
			menuItem	= DynamicMenu.AddItem();
			button 		= menuItem.GetComponent<NGUIMessageBoxButton>();
			if (button)		button.Caption = caption;  
		}
			
		EnableMenuItem();
			
		UpdateMenuItem();
	}
	
	/// <summary>
	/// Activates every current item, including any that the menu creates inactive.
	/// </summary>
	private void EnableMenuItem()
	{
		// 设置按调可视
		foreach (GameObject menuItem in DynamicMenu.Items)
		{
			NGUITools.SetActive(menuItem ,true);
		}
	}
	
	/// <summary>
	/// Runs only when the language differs from the one already applied; the new captions are used
	/// on the next SetButtons call and do not relabel buttons that already exist.
	/// </summary>
	public override void OnLocalization(NGUIControlLocalization localization)
	{
		// 使用当前控件
		if (localization.CurrentLanguage != ControlLanguage)
		{
			ControlLanguage = localization.CurrentLanguage;

			localization.TryGet(100000000, ref mUICaptionOK);
			localization.TryGet(100000001, ref mUICaptionCancel);
			localization.TryGet(100000002, ref mUICaptionAbort);
			localization.TryGet(100000003, ref mUICaptionRetry);
			localization.TryGet(100000004, ref mUICaptionIgnore);
			localization.TryGet(100000005, ref mUICaptionYes);
			localization.TryGet(100000006, ref mUICaptionNo);
		}
	}
}
