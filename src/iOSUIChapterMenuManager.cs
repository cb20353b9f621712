/*
 * Wraps iOSUIChapterMenu for its parent iOSUILevelMenuManager. Show, Hide, Prev and Next pass
 * straight to ChapterMenu when it is assigned. Chapter clicks go on to the parent's
 * OnChapterSelected. GameLevel and ChapterID read from the parent and the menu, each returning -1
 * when that object is missing.
 */
using UnityEngine;

public class iOSUIChapterMenuManager : NGUIVisibleControlBase
{
    public bool ToNext = false;
    public bool ToPrev = false;

	public iOSUIChapterMenu	ChapterMenu;

	private iOSUILevelMenuManager m_LevelMenuManager = null;
	
	#region Start and Update
	
	protected override void OnControlStart ()
	{
		// Any parent that is not an iOSUILevelMenuManager leaves clicks unforwarded and GameLevel
		// at -1.
		m_LevelMenuManager = ParentControl as iOSUILevelMenuManager;			
	}
	
	protected override void OnControlUpdate ()
	{
		base.OnControlUpdate ();

        // These inspector-settable one-shot flags are cleared before each step.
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
	
	#endregion
	
	public override void Show ()
	{
		if(ChapterMenu != null)
			ChapterMenu.Show();
	}
	public override void Hide ()
	{
		if(ChapterMenu != null)
			ChapterMenu.Hide();
	}

    public void Prev()
    {
        if (ChapterMenu == null)
            return;
        
        ChapterMenu.Prev();
    }

    public void Next()
    {
        if (ChapterMenu == null)
            return;
        
        ChapterMenu.Next();
    }

	public void OnChapterMenuItemClick ()
	{
		if(m_LevelMenuManager)
			m_LevelMenuManager.OnChapterSelected();
	}

	public int GameLevel
	{
		get 
		{
			if(m_LevelMenuManager)
				return m_LevelMenuManager.GameLevel;
				
			return -1;
		}
	}

	public int ChapterID
	{
		get 
		{
			if(ChapterMenu)
				return ChapterMenu.ChapterID;
			
			return -1;
		}
	}
}
