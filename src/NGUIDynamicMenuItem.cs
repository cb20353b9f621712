/*
 * Relays a click on a dynamic menu item to its menu: ParentControl is cast to
 * NGUIDynamicMenuControl and cached, and its DynamicMenu turns this object into an index for
 * OnMenuItemClick.
 */
using UnityEngine;

public class NGUIDynamicMenuItem : NGUIControlBase
{
	NGUIDynamicMenuControl m_ParentMenuControl;
	
	public void OnClick()
	{
		OnItemClick();
	}
	
	public virtual void OnItemClick()
	{
		if(ParentControl == null)
		{
			return;
		}
		
		if(m_ParentMenuControl == null)
		{
			m_ParentMenuControl = ParentControl as NGUIDynamicMenuControl;
		}
		
		if(m_ParentMenuControl && m_ParentMenuControl.DynamicMenu)
		{
			m_ParentMenuControl.DynamicMenu.OnClick(gameObject);
		}
	}
}
