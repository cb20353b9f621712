/*
 * Menu whose items are laid out by a UITable; setting ToUpdateMenuItem, or calling UpdateMenuItem,
 * asks the table to reposition its children, while Show, Hide and clicks do nothing further.
 */
using UnityEngine;

[RequireComponent (typeof(UITable))]
public class NGUITableDMenu : NGUIDynamicMenuControl 
{
	public bool ToUpdateMenuItem;
	
	private UITable m_UITable;
	
	protected override void OnControlStart ()
    {
		base.OnControlStart ();
		
		m_UITable = GetComponent<UITable>();
    }
    
    protected override void OnControlUpdate ()
    {
		base.OnControlUpdate ();
		
		if (ToUpdateMenuItem)
		{
			ToUpdateMenuItem = false;
			UpdateMenuItem();
		}
    }
    
    public override void Show ()
    {
    }
    
    public override void Hide ()
    {
    }
    
    /// <summary>
    /// Does nothing if called before OnControlStart has found the table.
    /// </summary>
    public void UpdateMenuItem()
    {
		if (m_UITable != null)
		{
			m_UITable.repositionNow = true;
		}
    }
    
    public override void OnMenuItemClick(int id)
    {
		if (!IsValid(id))
			return ;
    }
}
