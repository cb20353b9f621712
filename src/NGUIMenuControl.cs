/*
 * Controls a fixed menu, validating item ids against the menu's item array. Show, Hide and
 * OnMenuItemClick are empty here for subclasses to extend. MenuItemCount returns -1 when the menu
 * or its array is missing.
 */
using UnityEngine;

[RequireComponent(typeof(NGUIMenuBase))]
public class NGUIMenuControl : NGUIVisibleControlBase
{
	public NGUIMenuBase Menu;

	protected override void OnControlStart()
	{
		Menu = GetComponent<NGUIMenuBase>();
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
            if (Menu == null || Menu.Items == null)
            {
                return -1;
            }
            return Menu.Items.Length;
        }
    }
	
    public bool IsValid(int id)
    {
		if(Menu == null)
		{
			return false;
		}
		// Valid ids run from 0 to Items.Length - 1; for example, with 4 items the ids 0 to 3 pass.
		if(id < 0 || id >= Menu.Items.Length)
        {
            return false;
        }
        return true;
    }
}
