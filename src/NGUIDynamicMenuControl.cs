/*
 * Controls a dynamic menu, validating item ids and offering inspector toggles that add an item or
 * clear all items. ExecuteInEditMode lets those toggles build or clear items in the editor. Show,
 * Hide and OnMenuItemClick are empty here for subclasses to extend.
 */
using UnityEngine;

[RequireComponent(typeof(NGUIDynamicMenuBase))]
[ExecuteInEditMode]
public class NGUIDynamicMenuControl : NGUIVisibleControlBase
{
	public NGUIDynamicMenuBase DynamicMenu;

	/// <summary>
	/// ToAdd and ToClear are one-shot inspector triggers handled in OnControlUpdate; each resets
	/// itself after one run.
	/// </summary>
	public bool ToAdd;
	public bool ToClear;

	protected override void OnControlStart()
	{
		DynamicMenu = GetComponent<NGUIDynamicMenuBase>();
	}

	protected override void OnControlUpdate()
	{
		base.OnControlUpdate();

		if(ToAdd)
		{
			ToAdd = false;

			if(DynamicMenu)
			{
				DynamicMenu.AddItem();
			}
		}

		if(ToClear)
		{
			ToClear = false;

			if(DynamicMenu)
			{
				DynamicMenu.ClearItems();
			}
		}
	}
	
	public override void Show()
	{
	}
	
	public override void Hide()
	{
	}
	
	public virtual void OnMenuItemClick(int id)
	{
		if(!IsValid(id))
		{
			return;
		}
	}
	
	public int MenuItemCount
    {
        get
        {
			if(DynamicMenu)
			{
				return DynamicMenu.Items.Count;
			}
			// A count of -1 means no menu component was found, which is different from an empty
			// menu.
			return -1;
        }
    }
	
	public virtual bool IsValid(int id)
    {
		if(DynamicMenu == null)
		{
			return false;
		}
		// Valid ids run from 0 to Count - 1; for example, with 3 items only 0, 1 and 2 pass.
		if(id < 0 || id >= DynamicMenu.Items.Count)
        {
            return false;
        }
        return true;
    }
}
