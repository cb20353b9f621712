/*
 * Handles chapter and map selection under the main page. It shows the chapter menu; once a chapter
 * is chosen it brings in the map menu; once a map is chosen it stores the map and calls the main
 * page manager's StartGame. No chapter, map or level values are kept here, because the Game*
 * properties forward them to K2MainUIManager. OnControlUpdate carries out the delayed steps by
 * comparing stored times with Time.time, and it also handles the ToShow flags that other code
 * sets. Show hides the Tapjoy ad and Hide displays it.
 */
using UnityEngine;

public class iOSUILevelMenuManager : NGUIVisibleControlBase
{
    public iOSUIK2MainPageUIManager K2MainUIManager;
    public iOSUIChapterMenuManager ChapterMenuManager;
    public iOSUIMapMenu MapMenu;
    public iOSUILevelInfo LevelInfo;
    /// <summary>
    /// OnControlUpdate polls and clears these flags, so setting one from elsewhere opens that menu
    /// on the next update.
    /// </summary>
    public bool ToShowChapterMenu = false;
    public bool ToShowMapMenu = false;

    protected bool mbSwapLevel;
    /// <summary>
    /// When ShowMapMenu hides a map menu that is not at its hidden position, it schedules the map
    /// menu to appear m_delayShowMapGap (0.6) seconds later. OnControlUpdate fires it once
    /// Time.time passes m_delayShowMapTime.
    /// </summary>
    [System.NonSerialized]
    private float m_delayShowMapGap = 0.6f;
    [System.NonSerialized]
    private float m_delayShowMapTime = 1f;
    [System.NonSerialized]
    private bool m_delayShowMap = false;
    /// <summary>
    /// SwapLevel hides everything, and Show runs mbSwapLevelGap seconds later. Called at time 10,
    /// Show runs on the first update after time 11.
    /// </summary>
    protected float mbSwapLevelGap = 1f;
    protected float mbSwapLevelTime = 1f; 

    protected string mLockDescription2;
    #region UIManager methods

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        if (ToShowChapterMenu)
        {
            ToShowChapterMenu = false;
            this.ShowChapterMenu();
        }

        if (ToShowMapMenu)
        {
            ToShowMapMenu = false;
            this.ShowMapMenu();
        }

        if (m_delayShowMap && m_delayShowMapTime < Time.time)
        {
            m_delayShowMap = false;
            this.DelayShowMapMenu();
        }

        if (mbSwapLevel && mbSwapLevelTime < Time.time)
        {
            mbSwapLevel = false;
            this.Show();
        }
    }

    public override void Show()
    {
        ITapjoyAD.HideAD();
        
        this.ShowChapterMenu();

        if (LevelInfo != null)
        {
            LevelInfo.Show();
        }
    }

    public void SwapLevel()
    {
        mbSwapLevel = true;
        mbSwapLevelTime = Time.time + mbSwapLevelGap;
        Hide();
    }

    public override void Hide()
    {
        ITapjoyAD.DisplayAD( ITapjoyAD.EAlign.LEFT_BOTTM );

        if (ChapterMenuManager != null)
        {
            ChapterMenuManager.Hide();
        }

        if (LevelInfo != null)
        {
            LevelInfo.Hide();
        }        

        if (MapMenu != null)
        {
            MapMenu.Hide();
        }
    }

    /// <summary>
    /// The map menu is hidden in every case. If the map menu is the active control, the chapter
    /// list is only reset rather than shown again. The chapter manager becomes the active control,
    /// with the previous active control as its parent, unless this manager is the active control
    /// itself.
    /// </summary>
    public virtual void ShowChapterMenu()
    {
        if (ChapterMenuManager != null)
        {
            // 如果目前是MapMenu, 則需將ChapterMenu瑶軸移到第一個
            if (K2MainUIManager)
            {
                if (K2MainUIManager.ActiveControl == MapMenu)
                {
                    if (ChapterMenuManager.ChapterMenu)
                    {
                        ChapterMenuManager.ChapterMenu.Reset();
                    }
                }
                else
                {
                    ChapterMenuManager.Show();
                }
            }
            else
            {
                ChapterMenuManager.Show();
            }
        }

        if (MapMenu != null)
        {
            MapMenu.Hide();
        }

        if (K2MainUIManager && K2MainUIManager.ActiveControl != this)
        {
            ChapterMenuManager.ParentControl = K2MainUIManager.ActiveControl;
            K2MainUIManager.ActiveControl = ChapterMenuManager;
        }
    }

    public virtual void ShowMapMenu()
    {
        // A map menu sitting exactly at its hidden position is shown at once. Otherwise it is
        // hidden first and shown after the delay, so the map menu always passes through the hidden
        // state.
        if (this.MapMenu.gameObject.transform.localPosition == MapMenu.m_HidePos)
        {
            DelayShowMapMenu();

            if (ChapterMenuManager != null)
            {
                ChapterMenuManager.Show();
            }
            
        }
        else
        {
            if (MapMenu != null)
            {
                MapMenu.Hide();
            }

            if (ChapterMenuManager != null)
            {
                ChapterMenuManager.Show();
            }

            m_delayShowMapTime = Time.time + m_delayShowMapGap;
            m_delayShowMap = true;
        }
    }

    /// <summary>
    /// Clears the level info text, calls ChangeLevel on the map menu before showing it, and makes
    /// the map menu the active control with the previous one as its parent.
    /// </summary>
    private void DelayShowMapMenu()
    {
        if (LevelInfo != null)
        {
            LevelInfo.MainInfo = string.Empty;
        }

        if (MapMenu != null)
        {
            MapMenu.ChangeLevel();
            MapMenu.Show();
        }

        if (K2MainUIManager && K2MainUIManager.ActiveControl != MapMenu)
        {
            MapMenu.ParentControl = K2MainUIManager.ActiveControl;
            K2MainUIManager.ActiveControl = MapMenu;
        }
    }

    public virtual void OnChapterSelected()
    {
        if (ChapterMenuManager == null)
            return;

        // The chosen chapter is stored on the main page manager before the map menu is shown.
        this.GameChapterID = ChapterMenuManager.ChapterID;
        this.ShowMapMenu();
    }

    public virtual void OnMapSelected()
    {
        if (MapMenu == null)
        {
            return;
        }

        // StartGame reads this map id together with the chapter and level that were stored
        // earlier.
        this.GameMapID = MapMenu.MapID;

        if(K2MainUIManager)
        {
            K2MainUIManager.StartGame();
        }        
    }

    public virtual void PopLockMessage()
    {
        if (ChapterMenuManager == null)
            return;
        if (MapMenu == null)
            return;
        if (K2MainUIManager == null || K2MainUIManager.SystemUI == null)
            return;

        // Only level 2 has a lock message, and it appears only when the player is below level 30.
        // Level 1 and every other level show nothing.
        if (GameLevel == 1)
        {
            // Do Nothing
        }
        else if (GameLevel == 2)
        {
            if (K2MainUIManager.m_PC != null && K2MainUIManager.m_PC.LV < 30)
            {
                K2MainUIManager.SystemUI.ShowMessageBox(this.mLockDescription2, string.Empty);
            }
        }
    }

    #endregion

    #region iOSK2 Send/receive some important data

    // to decide to which scene to load when user chooses to "start game"
    public int GameLevel
    {
        get
        {
            // Without a main page manager, reads return -1 (the same unset value the manager uses)
            // and writes are dropped.
            if (K2MainUIManager)
            {
                return K2MainUIManager.GameLevel;
            }
            return -1;
        }
        set
        {
            if (K2MainUIManager)
            {
                K2MainUIManager.GameLevel = value;
            }
        }
    }

    // to decide to which scene to load when user chooses to "start game"
    public int GameChapterID
    {
        get
        {
            if (K2MainUIManager)
            {
                return K2MainUIManager.GameChapterID;
            }
            return -1;
        }
        set
        {
            if (K2MainUIManager)
            {
                K2MainUIManager.GameChapterID = value;
            }
        }
    }

    // to decide to which scene to load when user chooses to "start game"
    public int GameMapID
    {
        get
        {
            if (K2MainUIManager)
            {
                return K2MainUIManager.GameMapID;
            }
            return -1;
        }
        set
        {
            if (K2MainUIManager)
            {
                K2MainUIManager.GameMapID = value;
            }
        }
    }

    #endregion

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        if (localization.CurrentLanguage != ControlLanguage)
        {
            // The lock message text is cached only for K2 localizations and only when the language
            // changes.
            ControlLanguage = localization.CurrentLanguage;
            K2UIControlLocalization K2localization = localization as K2UIControlLocalization;
            if (K2localization == null) // This controls needs to support multiple languages
                return;
            this.mLockDescription2 = K2localization.GetUICaption(1000300);
        }
    }
}
