/*
 * Drives an achievement test screen. On start it creates and loads a main player, gives it to the
 * push-toast script, wires the clear and test buttons, and fills two drag lists from stored
 * achievements: one with the player's achievements and one with uncompleted ones. Both lists are
 * rebuilt the same way: the drag point's children are cleared except the AFirstDraw holder,
 * TemplateAchievementBar is cloned once per entry, the clones are stacked by row height, and the
 * horizontal drag range is set. The static button handlers reach this instance by finding the
 * object named AchievementTester, so that name and a finished Start are needed before any click.
 * OnGUI applies the optional skin and then runs the KUI update for this object's hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AchievementTester : MonoBehaviour
{    
    //UI部分
    public GUISkin m_Skin = null;

    /// <summary>
    /// Set only in Start, so PC and both button handlers see null until Start has run.
    /// </summary>
    private CMainPlayer m_PC = null;
    public CMainPlayer PC
    {
        get{
            return m_PC;
        }
    }

    static private void OnClearAllAchievementBtnClick(KUIBase ui)
    {
        // Static so it can be stored as a button callback; it finds the tester through the object
        // named AchievementTester and does nothing if that object or its component is absent.
        GameObject TesterGO = GameObject.Find("AchievementTester");
        if (TesterGO == null)
            return;
        AchievementTester Tester = TesterGO.GetComponent<AchievementTester>();
        if (Tester == null)
            return;
        //先清空
        Tester.PC.ClearAllAchievement();
        //然后再刷新成就列表
        Tester.ReflushPlayerAchievement();
        Tester.ReflushRemainingAchievement();

    }
    static private void OnTestToastBtnClick(KUITextureButton ui)
    {
        // Looked up the same way as the clear handler; on success it appends the m_mapEntry
        // element at 3 to the player's NewAchievementList.
        GameObject TesterGO = GameObject.Find("AchievementTester");
        if (TesterGO == null)
            return;
        AchievementTester Tester = TesterGO.GetComponent<AchievementTester>();
        if (Tester == null)
            return;
        //测试，发送通告弹出框
        Tester.PC.NewAchievementList.Add(CommonData.m_pAchievementTable.m_mapEntry[3]);
    }

    /// <summary>
    /// Empties the player achievement drag list but keeps its AFirstDraw child, whose own children
    /// are destroyed instead.
    /// </summary>
    private void _ClearPlayerAchievementList()
    {
        GameObject PlayerAchievementList = GameObject.Find("PlayerAchievementDragPoint");
        if (PlayerAchievementList == null)
            return;
        for (int i=0; i<PlayerAchievementList.transform.childCount; i++)
        {
            Transform child = PlayerAchievementList.transform.GetChild(i);
            if (child == null)
                continue;
            if (child.gameObject.name != "AFirstDraw")
            {
                // Detaching removes the child from the parent's list at once and shifts later
                // children down one index, so i-- makes the loop revisit the same index. For
                // example, with children A, AFirstDraw, B: A goes, AFirstDraw then sits at 0 and
                // is kept, and B is removed at index 1.
                child.parent = null;
                GameObject.DestroyObject(child.gameObject);
                i--;
            }
            else
            {
                // Always takes child 0, because each detach shrinks childCount until the holder is
                // empty.
                while (child.childCount != 0)
                {
                    Transform childChild = child.GetChild(0);
                    childChild.parent = null;
                    GameObject.DestroyObject(childChild.gameObject);                    
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the player achievement list from scratch; after clearing, it stops early if the
    /// template, the drag point object or its KUIDragPoint is missing.
    /// </summary>
    public void ReflushPlayerAchievement()
    {
        //1.清空当前的玩家成就列表,保留第一拖拽渲染组件
        _ClearPlayerAchievementList();

        //2.得到所有玩家当前成就并渲染
        GameObject AchievementBar = GameObject.Find("TemplateAchievementBar");
        if (AchievementBar == null)
            return;
        GameObject PlayerAchievementList = GameObject.Find("PlayerAchievementDragPoint");
        if (PlayerAchievementList == null)
            return;
        KUIDragPoint DragPoint = PlayerAchievementList.GetComponent<KUIDragPoint>();
        if (DragPoint == null)
            return;

        List<AchievementTableEntry> Achievements = new List<AchievementTableEntry>();
        AchievementCheck.LoadAchievementFromPlayerPrefs(Achievements, null);
        for (int i = 0; i < Achievements.Count; i++)
        {
            // Clones the template bar; a clone without KUIBase is not parented or positioned.
            Transform NewAchievementBarTransform = (Transform)(GameObject.Instantiate(AchievementBar.transform));
            NewAchievementBarTransform.gameObject.name = "AchievementBar" + i;
            KUIBase NewAchievementBarKUIBase = NewAchievementBarTransform.gameObject.GetComponent<KUIBase>();
            if (NewAchievementBarKUIBase != null)
            {
                NewAchievementBarTransform.parent = DragPoint.gameObject.transform;
                NewAchievementBarKUIBase.m_Rect.x = 0;
                // Rows stack by the bar's own height: with a height of 40, entry 2 sits at y 80.
                NewAchievementBarKUIBase.m_Rect.y = NewAchievementBarKUIBase.m_Rect.height * i;

                //设置成就图片
                KUITexture IconTexture = KUIBase.FindUITextureInAllChilds(NewAchievementBarKUIBase.transform, "Icon");
                if (IconTexture != null)
                {
                    // Loads the icon from Resources/AchievementIcon by the entry's icon name;
                    // Resources.Load gives null when no asset matches.
                    IconTexture.m_Texture = (Texture2D)Resources.Load("AchievementIcon/" + Achievements[i].m_strIconName);
                }

                //设置成就名称
                KUILabel NameLabel = KUIBase.FindUILabelInAllChilds(NewAchievementBarKUIBase.transform, "NameLabel");
                if (NameLabel != null)
                {
                    NameLabel.m_strCaption = Achievements[i].m_strAchievementName;
                }
            }
        }
        //确定拖拽点横坐标拖拽范围
        if (Achievements.Count < 3)
            DragPoint.m_bAutoHDragProcess = false;
        else
        {
            // From three entries on, horizontal auto-drag is on and its index runs from 0 to Count
            // - 3, so 5 entries give a maximum of 2; the current index resets to 0 on each
            // rebuild.
            DragPoint.m_bAutoHDragProcess = true;
            DragPoint.m_iDragHMaxMoveIndex = Achievements.Count - 3;
            DragPoint.CurMoveHIndex = 0;
        }
    }

    /// <summary>
    /// Same clearing pass as _ClearPlayerAchievementList, applied to RemainingAchievementDragPoint.
    /// </summary>
    private void _ClearRemainingAchievementList()
    {
        GameObject PlayerAchievementList = GameObject.Find("RemainingAchievementDragPoint");
        if (PlayerAchievementList == null)
            return;
        for (int i = 0; i < PlayerAchievementList.transform.childCount; i++)
        {
            Transform child = PlayerAchievementList.transform.GetChild(i);
            if (child == null)
                continue;
            if (child.gameObject.name != "AFirstDraw")
            {
                child.parent = null;
                GameObject.DestroyObject(child.gameObject);
                i--;
            }
            else
            {
                while (child.childCount != 0)
                {
                    Transform childChild = child.GetChild(0);
                    childChild.parent = null;
                    GameObject.DestroyObject(childChild.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors ReflushPlayerAchievement for the remaining list; it differs only in the drag point
    /// it fills and in loading uncompleted entries.
    /// </summary>
    public void ReflushRemainingAchievement()
    {
        //1.清空当前的玩家剩余成就列表,保留第一拖拽渲染组件
        _ClearRemainingAchievementList();

        //2.得到所有玩家当前成就并渲染
        GameObject AchievementBar = GameObject.Find("TemplateAchievementBar");
        if (AchievementBar == null)
            return;
        GameObject RemainingAchievementList = GameObject.Find("RemainingAchievementDragPoint");
        if (RemainingAchievementList == null)
            return;
        KUIDragPoint DragPoint = RemainingAchievementList.GetComponent<KUIDragPoint>();
        if (DragPoint == null)
            return;

        List<AchievementTableEntry> Achievements = new List<AchievementTableEntry>();
        AchievementCheck.LoadUncompletedAchievementFromPlayerPrefs(Achievements);
        for (int i = 0; i < Achievements.Count; i++)
        {
            Transform NewAchievementBarTransform = (Transform)(GameObject.Instantiate(AchievementBar.transform));
            NewAchievementBarTransform.gameObject.name = "AchievementBar" + i;
            KUIBase NewAchievementBarKUIBase = NewAchievementBarTransform.gameObject.GetComponent<KUIBase>();
            if (NewAchievementBarKUIBase != null)
            {
                NewAchievementBarTransform.parent = DragPoint.gameObject.transform;
                NewAchievementBarKUIBase.m_Rect.x = 0;
                NewAchievementBarKUIBase.m_Rect.y = NewAchievementBarKUIBase.m_Rect.height * i;

                //设置成就图片
                KUITexture IconTexture = KUIBase.FindUITextureInAllChilds(NewAchievementBarKUIBase.transform, "Icon");
                if (IconTexture != null)
                {
                    IconTexture.m_Texture = (Texture2D)Resources.Load("AchievementIcon/" + Achievements[i].m_strIconName);
                }

                //设置成就名称
                KUILabel NameLabel = KUIBase.FindUILabelInAllChilds(NewAchievementBarKUIBase.transform, "NameLabel");
                if (NameLabel != null)
                {
                    NameLabel.m_strCaption = Achievements[i].m_strAchievementName;
                }
            }
        }
        //确定拖拽点横坐标拖拽范围
        if (Achievements.Count < 3)
            DragPoint.m_bAutoHDragProcess = false;
        else
        {
            DragPoint.m_bAutoHDragProcess = true;
            DragPoint.m_iDragHMaxMoveIndex = Achievements.Count - 3;
            DragPoint.CurMoveHIndex = 0;
        }
    }

    /// <summary>
    /// Spins in place until CommonData.ReadyToUse is true, so the table read by the toast test
    /// button is in place before Start runs.
    /// </summary>
    void Awake()
    {
        //等待读表完成
        while (CommonData.ReadyToUse == false) ;
    }

	// Use this for initialization
	void Start () 
	{                
        //初始化角色信息类
        GameObject MainPlayerGO = new GameObject("MainPlayer");
        // The player lives on its own new GameObject, and LoadData runs before the player is
        // shared with the toast script and the buttons.
        m_PC = MainPlayerGO.AddComponent<CMainPlayer>();
        m_PC.LoadData();
        //设置玩家页面
        GameObject AchievementPushToastGO = GameObject.Find("AchievementPushToast");
        if(AchievementPushToastGO != null)
        {
            AchievementPushToast AchievementPushToastScript = AchievementPushToastGO.GetComponent<AchievementPushToast>();
            if(AchievementPushToastScript != null)
            {
                AchievementPushToastScript.SetPlayer(m_PC);
            }
        }

        //设置界面现实
        Transform uiTransform = null;
        //按钮
        uiTransform = KUIBase.FindAllChilds(transform, "ClearAllAchievementBtn");
        if (uiTransform != null)
        {
            KUITextureButton Btn = uiTransform.gameObject.GetComponent<KUITextureButton>();
            if (Btn != null)
            {
                // The handlers are static and find this component again by name, so they hold no
                // reference to this instance.
                Btn.OnClick = OnClearAllAchievementBtnClick;
            }
        }
        uiTransform = KUIBase.FindAllChilds(transform, "TestTostBtn");
        if (uiTransform != null)
        {
            KUITextureButton Btn = uiTransform.gameObject.GetComponent<KUITextureButton>();
            if (Btn != null)
            {
                Btn.OnClick = OnTestToastBtnClick;
            }
        }
        //wrap
        uiTransform = KUIBase.FindAllChilds(transform, "ToastWrap");
        if (uiTransform != null)
        {
            // Points the wrap's draw callback at the toast's GUIDraw; nothing is wired if the
            // toast object, its script or the KUIWrap is missing.
            AchievementPushToastGO = GameObject.Find("AchievementPushToast");
            KUIWrap wrap = uiTransform.gameObject.GetComponent<KUIWrap>();
            if (AchievementPushToastGO != null && wrap != null)
            {
                AchievementPushToast toast = AchievementPushToastGO.GetComponent<AchievementPushToast>();
                if (toast != null)
                {
                    wrap.m_delDraw = toast.GUIDraw;
                }
            }
        }

        //加载眼下玩家的当前成就
        ReflushPlayerAchievement();
        //加载玩家剩余成就
        ReflushRemainingAchievement();
    }
	
	// Update is called once per frame
	void Update () 
	{
	}
    void OnGUI()
    {
        // The skin is set first so the KUI drawing in the same OnGUI call uses it; a null skin
        // leaves GUI.skin as it was.
        _ProcessGUISkin();
        KUIBase.ExplorUpdateUI(transform);
    }
    void _ProcessGUISkin()
    {
        if (m_Skin)
            GUI.skin = m_Skin;
    }
}
