/*
 * A chapter selection menu that locks the chapters the player has not reached and slides in and
 * out with a TweenPosition taken from ReferenceDragPanel. Show refreshes the locks from saved
 * progress for the parent manager's game level. A click on an unlocked chapter swaps the checked
 * item and notifies iOSUIChapterMenuManager. ToPrev and ToNext are one-shot flags handled in
 * OnControlUpdate.
 */
using UnityEngine;

public class iOSUIChapterMenu : NGUIScrollMenuControl
{
	public UIDraggablePanel ReferenceDragPanel;
	public float ShowDurTime = 0.8f;
	public Vector3 m_HidePos = Vector3.zero;
	public Vector3 m_ShowPos = Vector3.zero;
	
	private iOSUIChapterMenuManager m_ChapterMenuManager = null;
	
	public bool ToNext = false;
	public bool ToPrev = false;
	
	protected override void OnControlStart ()
	{
		base.OnControlStart ();
		
		if(ReferenceDragPanel == null)
			return;
		
		m_ChapterMenuManager = ParentControl as iOSUIChapterMenuManager;
		
		// The tween on the drag panel replaces the cached tween. Both of its ends start at
		// m_HidePos, so it produces no movement until Hide sets new ends.
		CachedTweenPosition = ReferenceDragPanel.gameObject.GetComponent<TweenPosition>();

		if(CachedTweenPosition != null)
		{
			CachedTweenPosition.from = m_HidePos;
			CachedTweenPosition.to   = m_HidePos;
			
			CachedTweenPosition.Reset();
		}
	}
	
	protected override void OnControlUpdate ()
	{
		base.OnControlUpdate ();

		// Each flag is cleared before its step, so setting a flag moves the menu exactly one step.
		if (ToPrev)
		{
			ToPrev = false;
			Prev();
		}
		if (ToNext)
		{
			ToNext = false;
			Next();
		}
	}
	
	#region Show/Hide API
	public override void Show ()
	{
		RefreshChapterLocks();
		
		// With no chapter selected, the menu scrolls back to the first item instead of running the
		// base Show.
		if(SelectedID > -1)
		{
			base.Show ();
		}
		else
		{
			ScrollTo(0);
			OnSelectMenuItem(SelectedID, false);
			SelectedID = -1;
		}		
	}
	public override void Hide ()
	{
		OnSelectMenuItem(SelectedID, false);
		
		if(ResetWhenHiden)
		{
			SelectedID = -1;
		}
		
		if(CachedTweenPosition != null)
		{
			// The hide tween runs from the panel's current position to m_HidePos over ShowDurTime.
			CachedTweenPosition.from = m_TweenPosition.position;
			CachedTweenPosition.to   = m_HidePos;
			CachedTweenPosition.Reset();
			CachedTweenPosition.duration = ShowDurTime;
			CachedTweenPosition.Play(true);
		}
	}
	#endregion

	
	#region Event Handler
	public override void OnMenuItemClick (int id)
	{
		if(!IsValid(id))
			return;
		
		// Clicking the chapter that is already selected, or a locked one, changes nothing.
		if(SelectedID == id)
			return;
		
		NGUIButtonLock btButtonLock = Menu.Items[id].GetComponent<NGUIButtonLock>();
		
		if(btButtonLock.Lock)
			return;
		
		// The previous item is unchecked before the new one is checked and stored in SelectedID.
		OnSelectMenuItem(SelectedID, false);
		OnSelectMenuItem(id, true);
		
		if(m_ChapterMenuManager)
			m_ChapterMenuManager.OnChapterMenuItemClick();
	}

	public override void OnSelectMenuItem (int id, bool bIsSelected)
	{
		if (id < 0 || id >= Menu.Items.Length)
			return;

		NGUIButtonLock btButtonLock = Menu.Items[id].GetComponent<NGUIButtonLock>();
		// Locked items are neither checked nor unchecked, and SelectedID stays as it was.
		if (btButtonLock != null)
		{	
			if (btButtonLock.Lock)
				return;
		}

		UICheckbox btButtonChcek = Menu.Items[id].GetComponent<UICheckbox>();
		if (btButtonChcek != null)
		{	 
			btButtonChcek.isChecked = bIsSelected;
		}

		// Deselecting an item does not clear SelectedID.
		if(bIsSelected)
			SelectedID = id;
	}
	
	public void Lock (int id, bool bLock)
	{
		if(id >= Menu.Items.Length )
			return;
		
		NGUIButtonLock btButtonLock = Menu.Items[id].GetComponent<NGUIButtonLock>();
		if (btButtonLock != null)
		{
			btButtonLock.Lock = bLock;
		}

	}
	#endregion
	
	#region Behind API
	private void RefreshChapterLocks ()
	{
		// The saved count of unlocked chapters for this level, 1 by default. With a count of 3 and
		// 5 items, items 0 to 2 are unlocked and items 3 and 4 are locked. UnlockAll unlocks every
		// item.
		int iLevelId = m_ChapterMenuManager.GameLevel;
		string sPlayerprefsName = "Level_" + iLevelId + "_Onslaught";
		int iPlayerUnlockChapterCount = MPlayerPrefab.GetInt(sPlayerprefsName, 1);

		int iChapterItemCount = MenuItemCount;

        if (K2UIMain.UnlockAll)
            iPlayerUnlockChapterCount = iChapterItemCount;

		for(int i=0; i<iChapterItemCount; i++)
		{
			if (i <= iPlayerUnlockChapterCount - 1)
				Lock (i, false);
			else
				Lock (i, true);
		}
	}
	#endregion
	
	#region External Get/Set API
	public int ChapterID {
		get { return SelectedID;}
	}
	#endregion
}
