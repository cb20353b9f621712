/*
 * Runs the iPad level selection flow. Showing it hides the ad banner and opens the chapter menu;
 * picking a chapter opens the map menu, and picking a map starts the game through K2MainUIManager.
 * A map menu already on screen is sent away first and reopened after a short delay, which
 * OnControlUpdate polls for, so the new map slides in fresh.
 */
using System;
using UnityEngine;

public class iPadUILevelMenuManager : iOSUILevelMenuManager
{
    /// <summary>
    /// Set by ShowMapMenu when the map has to leave before reopening.
    /// </summary>
    [NonSerialized]
    Boolean m_delayShowMap = false;
    /// <summary>
    /// Seconds between sending the map away and reopening it.
    /// </summary>
    [NonSerialized]
    Single m_delayShowMapGap = 0.8f;
    /// <summary>
    /// Time.time after which the pending reopen runs; the initial value matters only once the flag
    /// is set.
    /// </summary>
    [NonSerialized]
    Single m_delayShowMapTime = 1.0f;

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        // Example: ShowMapMenu at Time.time 20 sets the time to 20.8, and the map reopens once, on
        // the first frame after that.
        if (m_delayShowMap && m_delayShowMapTime < Time.time)
        {
            m_delayShowMap = false;
            DelayShowMapMenu();
        }
    }
    /// <summary>
    /// Always starts at the chapter menu, never at the last map.
    /// </summary>
    public override void Show()
    {
        ITapjoyAD.HideAD();

        ShowChapterMenu();

        if (LevelInfo != null) LevelInfo.Show();
    }

    /// <summary>
    /// Brings the ad back at the bottom left while the level screens are hidden.
    /// </summary>
    public override void Hide()
    {
        ITapjoyAD.DisplayAD(ITapjoyAD.EAlign.LEFT_BOTTM);
        if (ChapterMenuManager != null) ChapterMenuManager.Hide();
        if (LevelInfo != null) LevelInfo.Hide();
        if (MapMenu != null) MapMenu.Hide();
    }
    /// <summary>
    /// 显示章节选择菜单
    /// </summary>
    public override void ShowChapterMenu()
    {
        // The chapter menu is reset before it is shown, so it opens from its starting state.
        if (ChapterMenuManager != null)
        {
            if (ChapterMenuManager.ChapterMenu)
            {
                ChapterMenuManager.ChapterMenu.Reset();
            }
            ChapterMenuManager.Show();
        }

        if (MapMenu != null)
        {
            MapMenu.Hide();
        }

        // When another screen is active, the chapter menu takes over and records that screen as
        // its ParentControl.
        if (K2MainUIManager && K2MainUIManager.ActiveControl != this)
        {
            ChapterMenuManager.ParentControl = K2MainUIManager.ActiveControl;
            K2MainUIManager.ActiveControl = ChapterMenuManager;
        }
    }

    /// <summary>
    /// Shows the map menu.
    /// </summary>
    /// 
    public override void ShowMapMenu()
    {
        // Only an exact match with the hide position counts as hidden, so a map still sliding
        // takes the delayed path.
        if (MapMenu.gameObject.transform.localPosition == MapMenu.m_HidePos)
        {
            DelayShowMapMenu();
        }
        else
        {
            // The map is sent off screen first, and DelayShowMapMenu runs from OnControlUpdate
            // once the gap has passed.
            MapMenu.Hide();//先讓圖片離開畫面
            m_delayShowMapTime = Time.time + m_delayShowMapGap;
            m_delayShowMap = true;
        }
    }
    private void DelayShowMapMenu()
    {
        //证明作战名称是随地图走的
        if (LevelInfo != null)
        {
            // The level info text is cleared whenever the map changes.
            LevelInfo.MainInfo = String.Empty;
        }

        if (MapMenu != null)
        {
            // ChangeLevel runs before Show, so the map is updated before it appears.
            MapMenu.ChangeLevel();

            MapMenu.Show();
        }

        // The map becomes the active control, with the screen that was active as its parent.
        if (K2MainUIManager && K2MainUIManager.ActiveControl != MapMenu)
        {
            MapMenu.ParentControl = K2MainUIManager.ActiveControl;
            K2MainUIManager.ActiveControl = MapMenu;
        }
    }

    /// <summary>
    /// Raises the chapter selected event.
    /// <remarks>Must Implement This Method</remarks>
    /// </summary>
    public override void OnChapterSelected()
    {
        if (ChapterMenuManager == null)
        {
            return;
        }

        // The chapter id must be stored before ShowMapMenu, which may open the map right away.
        GameChapterID = ChapterMenuManager.ChapterID;

        ShowMapMenu();
    }

    /// <summary>
    /// Raises the map selected event.
    /// <remarks>Must Implement This Method</remarks>
    /// </summary>
    public override void OnMapSelected()
    {
        if (MapMenu == null)
        {
            return;
        }

        // The map id is stored before StartGame, which runs only when K2MainUIManager is set.
        GameMapID = MapMenu.MapID;

        if (K2MainUIManager)
        {
            K2MainUIManager.StartGame();
        }
    }
}
