/*
 * Shows three map slots for the current game level and turns a click on an unlocked slot into a
 * selection reported to the parent iOSUILevelMenuManager. OnLocalization fills the localized name
 * and image-id lists, and ChangeLevel picks which three list entries the slots use. Show copies
 * those entries into the slots, locks or unlocks each slot from saved progress and slides the
 * panel from its current position to m_ShowPos. The panel starts parked at m_HidePos with the
 * blocker collider enabled; Show disables the blocker and a successful selection enables it again.
 * The lists must be filled before Show, since indexing an empty list throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class iOSUIMapMenu : NGUIMenuControl
{
	#region Menu.

    public BoxCollider m_Blocker;
    protected TweenPosition m_TweenPosition;
    /// <summary>
    /// Index of the selected slot, or -1 when none; MapID returns it.
    /// </summary>
    public int CurrentMapID = -1;//-1 unselected;
    public UILabel MainInfoLabel;
    /// <summary>
    /// Show and Hide tween between these two positions.
    /// </summary>
    public Vector3 m_HidePos = Vector3.zero;
    public Vector3 m_ShowPos = Vector3.zero;
    //level ui manager
    private iOSUILevelMenuManager m_LevelMenuManager;

    protected TweenPosition CachedTweenPosition
    {
        get
        {
            if (m_TweenPosition == null)
            {
                m_TweenPosition = GetComponent<TweenPosition>();
            }

            return m_TweenPosition;
        }

        set
        {
            m_TweenPosition = value;
        }
    }

    /// <summary>
    /// Indexes into GameMapNames and GameMapImageIDs for the three slots; all zero until
    /// ChangeLevel runs in OnControlStart.
    /// </summary>
    protected int[] CurrentGameMapIDs = new int[3];
    protected List<string> GameMapNames = new List<string>();
    protected List<string> GameMapImageIDs = new List<string>();
    protected override void OnControlStart()
    {
        base.OnControlStart();

        if (ParentControl)
        {
            // The as cast leaves the manager null for any other parent type, and ChangeLevel and
            // RefreshGameMapInfo then assume level 1.
            m_LevelMenuManager = ParentControl as iOSUILevelMenuManager;
        }

        CachedTweenPosition = GetComponent<TweenPosition>();
        if (CachedTweenPosition != null)
        {
            // With from and to both set to m_HidePos, the tween has no distance to cover, so the
            // panel starts hidden without visible motion.
            CachedTweenPosition.from = m_HidePos;
            CachedTweenPosition.to = m_HidePos;
            CachedTweenPosition.Reset();
        }
        if (m_Blocker)
        {
            m_Blocker.enabled = true;
        }
        ChangeLevel();
    }

    protected override void OnControlDespose()
    {
        base.OnControlDespose();

        // After this, MainInfoUICaption writes do nothing.
        MainInfoLabel = null;
    }

    public override void Show()
    {
        // Slot contents and lock states are rebuilt on every Show, so progress saved since the
        // last visit takes effect.
        RefreshGameMapInfo();

        //make the map menu visible and needed to be refreshed.
        NGUITools.SetActive(gameObject, true);

        if (CachedTweenPosition != null)
        {
            // Starting from the current position lets the slide begin wherever an interrupted Hide
            // left the panel.
            CachedTweenPosition.from = CachedTweenPosition.position;
            CachedTweenPosition.to = m_ShowPos;
            CachedTweenPosition.Reset();
            CachedTweenPosition.Play(true);
        }
        if (m_Blocker)
        {
            m_Blocker.enabled = false;
        }
        // Drops any earlier selection so the menu reopens with no slot checked.
        Unchecked();
    }

    public override void Hide()
    {
        if (CachedTweenPosition != null)
        {
            // Retargets the same tween toward m_HidePos and plays it forward rather than backward.
            // The game object stays active and the blocker is left as it is.
            CachedTweenPosition.from = CachedTweenPosition.position;
            CachedTweenPosition.to = m_HidePos;
            CachedTweenPosition.Reset();
            CachedTweenPosition.Play(true);
        }
    }

    private void Unchecked()
    {
        if (Menu)
        {
            // Checkboxes are cleared only when a valid slot is selected; with CurrentMapID at -1
            // this returns without touching them.
            if (CurrentMapID < 0 || CurrentMapID + 1 > Menu.Items.Length) return;

            foreach (GameObject o in Menu.Items)
            {
                UICheckbox chk = o.GetComponent<UICheckbox>();
                if (chk)
                {
                    chk.isChecked = false;                    
                }
            }

            CurrentMapID = -1;
        }
    }

    public override void OnMenuItemClick(int id)
    {
        if (!IsValid(id)) return;

        // Clicking the selected slot again deselects it and stops at the next check.
        if (CurrentMapID == id)
        {            
            CurrentMapID = -1;
        }
        else
        {
            CurrentMapID = id;            
        }
        if (CurrentMapID == -1) return;

        //make sure player selected the cheackbox, and make sure the level map is unlocked.
        NGUIButtonLock lb = Menu.Items[id].GetComponent<NGUIButtonLock>();
        // A locked slot makes the manager show its lock message, and the selection is dropped.
        if (lb.Lock)
        {
            //pop shop message to tell player that the level is locked.
            if (m_LevelMenuManager)
            {
                m_LevelMenuManager.PopLockMessage();
            }

            CurrentMapID = -1;
            return;
        }

        // Only an unlocked, newly selected slot reaches this point: the blocker is enabled again
        // and the manager is notified through OnMapSelected.
        m_Blocker.enabled = true;
        //tell manager to play game animation
        if (m_LevelMenuManager)
        {
            m_LevelMenuManager.OnMapSelected();
        }
    }

    public void Lock(int id, bool bLock)
    {
        if (Menu == null) return;
        // Out-of-range ids and items without an NGUIButtonLock are ignored.
        if (id < 0 || id >= Menu.Items.Length) return;
        NGUIButtonLock lb = Menu.Items[id].GetComponent<NGUIButtonLock>();
        if (lb != null)
        {
            lb.Lock = bLock;
        }
    }

    public void ChangeLevel()
    {
        //normal = 1, nightmare = 2
        int level = 1;

        if (m_LevelMenuManager)
        {
            level = m_LevelMenuManager.GameLevel;
        }

        // Level 1 uses list entries 0 to 2. Any other level, for example 2, uses entries 3 to 5,
        // so entry 6 is never shown in a slot.
        if (level == 1)
        {
            CurrentGameMapIDs = new int[] { 0, 1, 2 };
        }
        else
        {
            CurrentGameMapIDs = new int[] { 3, 4, 5 };
        }
    }

    public int MapID
    {
        get
        {
            return CurrentMapID;
        }
    }

    /// <summary>
    /// The getter returns null with no items and an empty string for slots without K2UIMapInfo. The
    /// setter blanks slots past the end of a short or null array.
    /// </summary>
    public string[] MapNames
    {
        get
        {
            if (MenuItemCount <= 0) return null;
            string[] ss = new string[MenuItemCount];
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                K2UIMapInfo lb = item.GetComponent<K2UIMapInfo>();
                if (lb)
                {
                    ss[i] = lb.MapName;
                } 
                else 
                {
                    ss[i] = string.Empty;;
                }
            }
            return ss;
        }
        set
        {
            if (MenuItemCount <= 0) return;
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                K2UIMapInfo lb = item.GetComponent<K2UIMapInfo>();
                if (lb)
                {
                    if (value == null || value.Length <= i)
                        lb.MapName = string.Empty;
                    else
                        lb.MapName = value[i];
                }
            }
        }
    }

    /// <summary>
    /// Same rules as MapNames, but for the string MapID of K2UIMapInfo, which is separate from the
    /// integer CurrentMapID.
    /// </summary>
    public string[] MapImageIDs
    {
        get
        {
            if (MenuItemCount <= 0) return null;
            string[] ss = new string[MenuItemCount];
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                K2UIMapInfo lb = item.GetComponent<K2UIMapInfo>();
                if (lb)
                {
                    ss[i] = lb.MapID;
                }
                else
                {
                    ss[i] = string.Empty; ;
                }
            }
            return ss;
        }
        set
        {
            if (MenuItemCount <= 0) return;
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                K2UIMapInfo lb = item.GetComponent<K2UIMapInfo>();
                if (lb)
                {
                    if (value == null || value.Length <= i)
                        lb.MapID = string.Empty;
                    else
                        lb.MapID = value[i];
                }
            }
        }
    }

    /// <summary>
    /// Per-slot label colours, using EmptyColor where an item or label is missing or the input
    /// array is too short.
    /// </summary>
    protected Color[] MenuUICaptionColors
    {
        get
        {
            if (MenuItemCount <= 0) return null;
            Color[] cls = new Color[MenuItemCount];
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) cls[i] = NGUIControlUitility.EmptyColor;
                else
                {
                    NGUIControlLabel lb = item.GetComponent<NGUIControlLabel>();
                    if (lb)
                    {
                        cls[i] = lb.color;
                    }
                    else
                    {
                        cls[i] = NGUIControlUitility.EmptyColor;
                    }
                }

            }
            return cls;
        }
        set
        {
            if (MenuItemCount <= 0) return;
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                NGUIControlLabel lb = item.GetComponent<NGUIControlLabel>();
                if (lb)
                {
                    if (value == null || value.Length <= i)
                        lb.color = NGUIControlUitility.EmptyColor;
                    else
                        lb.color = value[i];
                }
            }
        }
    }

    private void RefreshGameMapInfo()
    {
        // Only three values are given, so with more than three items the setter blanks the extra
        // slots.
        MapNames = new string[] 
        {
            GameMapNames[CurrentGameMapIDs[0]],
            GameMapNames[CurrentGameMapIDs[1]],
            GameMapNames[CurrentGameMapIDs[2]]
        };

        MapImageIDs = new string[]
        {
            GameMapImageIDs[CurrentGameMapIDs[0]],
            GameMapImageIDs[CurrentGameMapIDs[1]],
            GameMapImageIDs[CurrentGameMapIDs[2]]
        };

        //get entire count of maps in this level, and get unlock range.
        int level = 1;
        if (m_LevelMenuManager)
        {
            level = m_LevelMenuManager.GameLevel;
        }

        //get level progress from player prefs
        string strOnslaught = "Level_" + level + "_Onslaught";
        string strWave = "Level_" + level + "_Wave";

        // Saved progress is kept per game level under keys such as Level_1_Onslaught and
        // Level_1_Wave.
        int nLevelProgress = MPlayerPrefab.GetInt(strOnslaught, 1);//default 1 is complete level 1
        // Turns the saved wave into a count of open slots: wave/10 rounded half up, plus one. Wave
        // 1 gives (1+5)/10+1 = 1, wave 5 gives 2 and wave 15 gives 3.
        int nWaveProgress = (MPlayerPrefab.GetInt(strWave, 1) + 5) / 10 + 1;
        int nMaxNumMaps = MenuItemCount;

        // A chapter below the onslaught progress minus one counts as passed and opens three slots;
        // with the default progress of 1 this needs a chapter id below 0.
        if (m_LevelMenuManager && m_LevelMenuManager.GameChapterID < nLevelProgress - 1)
        {
            nWaveProgress = 3; //this chapter is passed. so unlock all chapters(3 max)
        }

        // The global UnlockAll switch opens every slot regardless of progress.
        if (K2UIMain.UnlockAll)
        {
            nWaveProgress = nMaxNumMaps;
        }

        //unlock according to level progress.
        for (int i = 0; i < nMaxNumMaps; i++)
        {
            // Slots 0 to nWaveProgress-1 are unlocked: a value of 2 unlocks slots 0 and 1 and
            // locks the rest. Values above the item count unlock everything.
            if (i <= nWaveProgress - 1)
            {
                Lock(i, false);//unlock
            }
            else
            {
                Lock(i, true);//lock
            }
        }
    }

    #endregion Menu.

    #region UIControl.
    public override void OnLocalization(NGUIControlLocalization localization)
    {
        // ControlLanguage changes before the cast, so a non-K2 localization counts as handled and
        // leaves the lists as they were.
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;

            K2UIControlLocalization l = localization as K2UIControlLocalization;

            if (l == null) return;

            //if taiwan version, change the scale of text of the MainInfo
            if (MainInfoLabel)
            {
                // The TW language gets a larger main info label scale, 36 instead of 30.
                if (localization.CurrentLanguage == "TW")
                {
                    MainInfoLabel.cachedTransform.localScale = new Vector2(36, 36);
                }
                else
                {
                    MainInfoLabel.cachedTransform.localScale = new Vector2(30, 30);
                }
            }

            MainInfoUICaption = l.GetUICaption(20202);

            //clear first
            GameMapNames.Clear();
            GameMapImageIDs.Clear();

            // Clearing first keeps both lists at seven entries across repeated language changes.
            // Captions 1000201 to 1000207 are names and 1000208 to 1000214 the matching image ids
            // in the same order, so one index from ChangeLevel selects both.
            GameMapNames.Add(l.GetUICaption(1000201));
            GameMapNames.Add(l.GetUICaption(1000202));
            GameMapNames.Add(l.GetUICaption(1000203));
            GameMapNames.Add(l.GetUICaption(1000204));
            GameMapNames.Add(l.GetUICaption(1000205));
            GameMapNames.Add(l.GetUICaption(1000206));
            GameMapNames.Add(l.GetUICaption(1000207));

            GameMapImageIDs.Add(l.GetUICaption(1000208));
            GameMapImageIDs.Add(l.GetUICaption(1000209));
            GameMapImageIDs.Add(l.GetUICaption(1000210));
            GameMapImageIDs.Add(l.GetUICaption(1000211));
            GameMapImageIDs.Add(l.GetUICaption(1000212));
            GameMapImageIDs.Add(l.GetUICaption(1000213));
            GameMapImageIDs.Add(l.GetUICaption(1000214));
        }
    }

    /// <summary>
    /// Write-only, and does nothing while MainInfoLabel is null or unassigned.
    /// </summary>
    protected string MainInfoUICaption
    {
        set
        {
            if (MainInfoLabel)
            {
                MainInfoLabel.text = value;
            }
        }
    }
    #endregion UIControl.
}
