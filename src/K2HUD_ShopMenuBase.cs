/*
 * Holds the shop's row GameObjects. AddItem makes each new row draggable and points it at the menu
 * controller. The button callbacks find the clicked GameObject's index in Items and forward that
 * index to K2HUD_ShopMenu, passing this menu as the sender so the handler can reject clicks from
 * any other menu.
 */
using UnityEngine;


public class K2HUD_ShopMenuBase : NGUIDynamicMenuBase
{
	private K2HUD_ShopMenu m_ShopMenuControl;

	
	//-----------
	// EVENT
	
	private void OnDestroy()
	{
		this.MenuItemReference = null;
		MRelease.ClearAllObjectPoint(this);
	}
	
	//-------------------------
	//
	public override GameObject AddItem()
	{
		GameObject item = base.AddItem();
		if(item == null)
			return null;
			
		// added DragPanelContents	
		item.AddComponent<UIDragPanelContents>();		
		
		// 存為新的 ShowCase SHOP ITEM
		K2HUD_ShopMenuItem ItemCtrl = item.GetComponent<K2HUD_ShopMenuItem>();
		if(ItemCtrl != null)
		{
			ItemCtrl.ParentControl = this.MenuController;
		}
		
		// return
		return item;
	}
	
	public void OnButton1Click(GameObject go)
	{
		if(this.ShopMenuControl == null) return;
		
		int id = this._GetItemID(go);
		// A GameObject that is not one of this menu's items gives -1 and is ignored.
		if(id == -1) return;
		
		this.ShopMenuControl.OnMenuItemButton1Click(id, this);
	}
	
	public void OnButton2Click(GameObject go)
	{
		if(this.ShopMenuControl == null) return;
		
		int id = this._GetItemID(go);
		if(id == -1) return;
		
		this.ShopMenuControl.OnMenuItemButton2Click(id, this);
	}
	
	//--------------------------
	// GET ITEM ID
	
	private int _GetItemID(GameObject go)
	{
		if(go == null) return -1;
		if(this.Items == null) return -1;
		
		// 只有在 items 才有效
		for(int i = 0; i < this.Items.Count; i++)
		{
			if(go == (this.Items[i] as GameObject))
				return i;
		}
		
		return -1;
	}
	
	//------------------------
	// properties

	//------------------
	// get shop controll
	private K2HUD_ShopMenu ShopMenuControl
	{
		get{
			if(m_ShopMenuControl == null)
			{
				// The cast gives null when the controller is not a K2HUD_ShopMenu; in that case it
				// is tried again on each access and the clicks are dropped.
				m_ShopMenuControl = this.MenuController as K2HUD_ShopMenu;
			}
			return m_ShopMenuControl;
		}
	}

}
