/*
 * Builds a menu at runtime by cloning a template item as a child for each AddItem. An item's
 * position in Items is its id. Clicks come back from each item's NGUIDynamicMenuItem, are matched
 * to that position and passed to the controller's OnMenuItemClick. Clearing destroys every item
 * immediately, and destroying the menu clears it.
 */
using UnityEngine;
using System.Collections;

public class NGUIDynamicMenuBase : MonoBehaviour
{
	public NGUIDynamicMenuControl MenuController;
	
	public GameObject MenuItemReference;

	/// <summary>
	/// This list holds only GameObjects, and an item's index is the id used throughout the menu.
	/// </summary>
	public System.Collections.ArrayList Items;
	
	void Awake()
	{		
		Items = new System.Collections.ArrayList();
		
		MenuController = GetComponent<NGUIDynamicMenuControl>();
	}
	
	public void OnClick(GameObject sender)
	{
		if(sender == null)
			return;
		
		if(MenuController == null)
			return;
		
		// The scan does not stop at the first match, so an object listed twice reports each of its
		// indexes.
		for(int i = 0; i < Items.Count; ++i)
		{
			if(sender == Items[i] as GameObject)
			{
				MenuController.OnMenuItemClick(i);	//just call that.
			}
		}
	}
	
	public virtual GameObject AddItem()
	{
		if(MenuItemReference == null)
		{
			return null;
		}
		
		GameObject g = NGUITools.AddChild(gameObject, MenuItemReference);
		
		NGUIDynamicMenuItem itemClickEvent = g.AddComponent<NGUIDynamicMenuItem>();

		itemClickEvent.ParentControl = MenuController;
		// Items are named by index at creation, for example the third item is named "2".
		g.name = Items.Count.ToString();
		
		Items.Add(g);
		
		return g;
	}
	
	public virtual void ClearItems()
	{
		if(Items == null)
		{
			return;
		}
		
		foreach(GameObject g in Items)
		{
			// DestroyImmediate removes items at once, which also works when this runs in edit
			// mode.
			DestroyImmediate(g);
		}
		Items.Clear();
	}
	
	void OnDestroy()
	{
		ClearItems();
	}
}
