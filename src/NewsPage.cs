/*
 * Builds a page with a five-day daily-reward map and a scrollable list of friend bars, driving
 * widgets found under this object and under named scene objects. Start runs in a fixed order. It
 * first finds the four connector lines, then reads completion flags from the "FakeData" object and
 * lights the lines. Next it finds the five reward slots and fills them from two misc-table
 * entries, so the flags must be set before the slots read them. It then wires the return button,
 * the drag-end handler and the player HUD draw delegate, and builds one friend bar per child of
 * the fake-data "FriendBar" object; OnGUI applies the skin and hands the subtree to KUIBase each
 * frame.
 */
using UnityEngine;

public class NewsPage : MonoBehaviour {
	public GUISkin m_Skin;
    //---Daily Reward start---
    private Transform m_transDailyReward1 = null;
    private Transform m_transDailyReward2 = null;
    private Transform m_transDailyReward3 = null;
    private Transform m_transDailyReward4 = null;
    private Transform m_transDailyReward5 = null;

    /// <summary>
    /// Four connector lines sit between the five days; they are filled by
    /// _GetDailyRewardLineTransform before the fake data lights them.
    /// </summary>
    private Transform m_transDailyLine1 = null;
    private Transform m_transDailyLine2 = null;
    private Transform m_transDailyLine3 = null;
    private Transform m_transDailyLine4 = null;

    /// <summary>
    /// Per-day completion flags are copied from the fake-data component and later read as each
    /// reward slot's symbol state; they stay false if that component is not found.
    /// </summary>
    private bool m_bIsCompleteDay1 = false;
    private bool m_bIsCompleteDay2 = false;
    private bool m_bIsCompleteDay3 = false;
    private bool m_bIsCompleteDay4 = false;
    private bool m_bIsCompleteDay5 = false;
    //---Daily Reward  end---
	
	// Use this for initialization
	void Awake () {
		// Awake does not return until CommonData reports ready, so the misc table read in Start is
		// available by then.
		while((CommonData.ReadyToUse == false))
			;
	}
	
	// Use this for initialization
	void Start () {
        // Order matters here. The line transforms must exist before the fake data lights them, and
        // _SetUpDailyLineByFakeData sets the completion flags that _SetUpRewardFromMiscTable
        // reads; swapping these calls would show every slot as not complete.
        _GetDailyRewardLineTransform();
        _SetUpDailyLineByFakeData();
        _GetDailyRewardTransform();
        _SetUpRewardFromMiscTable();

        Transform trans = null;

        // Each widget below is optional, and when its lookup comes back null only that widget's
        // wiring is skipped.
        trans = KUIBase.FindAllChilds(transform,"ReturnSceneBtn");
        if(trans != null)
        {
            KUITextureButton btnReturn = trans.GetComponent<KUITextureButton>();
            btnReturn.OnClick = OnReturnSceneBtnClick;
        }

        trans = KUIBase.FindAllChilds(transform, "FriendBarDragPoint");
        if (trans != null)
        {
            KUIDragPoint dragPoint = trans.GetComponent<KUIDragPoint>();
            if(dragPoint != null)
            {
                // Ending a drag on the friend list recomputes which scroll arrows are shown.
                dragPoint.OnDragEnd = OnFriendBarDragEnd;
            }
        }

        trans = KUIBase.FindAllChilds(transform,"PlayerHUDWrap");
        // PlayerHUD is a separate scene object; its GUIDraw is handed to the wrap so the HUD is
        // drawn inside this page's UI pass.
        GameObject playerHUDObj = GameObject.Find("PlayerHUD");
        if(trans != null && playerHUDObj != null)
        {
            MPlayerHUD playerHUD = playerHUDObj.GetComponent<MPlayerHUD>();
            KUIWrap wrapPlayerHUD = trans.gameObject.GetComponent<KUIWrap>();
            if(wrapPlayerHUD != null && playerHUD != null)
            {
                wrapPlayerHUD.m_delDraw = playerHUD.GUIDraw;
            }
        }
        
        // Friend bars are built last, after the drag point already has its end handler.
        _SetUpFriendBarByFakeData();
	}
	
	// Update is called once per frame
	void Update () {
	}	
	
	void OnGUI() {
        _ProcessGUISkin();
        // The skin is assigned before ExplorUpdateUI runs because GUI.skin only affects GUI calls
        // made after it is set.
        KUIBase.ExplorUpdateUI(transform);
	}
	
    /// <summary>
    /// Static so it can be assigned as a click delegate; it ignores the button argument and always
    /// loads "MainPage".
    /// </summary>
    static void OnReturnSceneBtnClick(KUITextureButton ui)
    {
        CommonData.LoadScene("MainPage");
    }

    void _ProcessGUISkin(){
        if(m_Skin){    
            GUI.skin = m_Skin;
        }
    }

    /// <summary>
    /// Being static, it reaches the page instance through the "TheMain" object instead of this. The
    /// drag value passed on is current y minus touch y, so touching at 300 and releasing at 180
    /// gives -120.
    /// </summary>
    static void OnFriendBarDragEnd(KUIDragPoint ui,KUIDragPoint.DragInfo dragInfo)
    {
        GameObject newsObj = GameObject.Find("TheMain");
        if (newsObj == null)
            return;
        NewsPage newsPage = newsObj.GetComponent<NewsPage>();
        if (newsPage == null)
            return;
        newsPage.ReflushFriendBarAlert(dragInfo.m_CurPos.y - dragInfo.m_TouchPos.y);     
    }

    void _ClearFriendBarList()
    {
        // Removes all instantiated friend bars. Children other than "AFirstDraw" are detached and
        // destroyed, while "AFirstDraw" itself is kept but emptied of its chain pieces.
        GameObject friendBarObj = GameObject.Find("FriendBarDragPoint");
        if (friendBarObj == null)
            return;
        for (int i = 0; i < friendBarObj.transform.childCount; i++)
        {
            Transform transChild = friendBarObj.transform.GetChild(i);
            if (transChild == null)
                continue;
            if (transChild.gameObject.name != "AFirstDraw")
            {
                // Detaching drops the child from childCount at once, so the i-- keeps the loop on
                // the sibling that shifted into slot i.
                transChild.parent = null;
                GameObject.DestroyObject(transChild.gameObject);
                i--;
            }
            else
            {
                // Each grandchild is detached before being destroyed, so GetChild(0) moves to the
                // next one and the loop ends once none remain.
                while (transChild.childCount != 0)
                {
                    Transform gchild = transChild.GetChild(0);
                    gchild.parent = null;
                    GameObject.DestroyObject(gchild.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the list with the given number of bars. Old bars are cleared, then each bar is
    /// cloned from "TemplateFriendBar" under the drag point and each chain piece from
    /// "TemplateFriendBarChain" under "AFirstDraw", stacked at height times index. For example,
    /// with height 80, bar 2 sits at y 160.
    /// </summary>
    void _ReflushFriendBarList(int amount)
    {
        _ClearFriendBarList();

        GameObject friendBarObj = GameObject.Find("FriendBarDragPoint");
        if (friendBarObj == null)
            return;
        KUIDragPoint dragPoint = friendBarObj.GetComponent<KUIDragPoint>();
        if (dragPoint == null)
            return;
        KUIBase base1 = KUIBase.FindUIBaseInAllChilds(dragPoint.transform, "AFirstDraw");
        if (base1 == null)
            return;

        GameObject templateByFakeDataObj = GameObject.Find("TemplateFriendBar");
        GameObject templateChainByFakeDataObj = GameObject.Find("TemplateFriendBarChain");
        if (templateByFakeDataObj != null && templateChainByFakeDataObj != null)
        {
            for (int i = 0; i < amount; i++)
            {
                Transform transNewsReward = Instantiate(templateByFakeDataObj.transform) as Transform;
                // The "FriendBar"+i name is what _SetUpFriendBar searches for, so both must use
                // the same pattern.
                transNewsReward.gameObject.name = "FriendBar"+i;
                KUIBase base2 = transNewsReward.gameObject.GetComponent<KUIBase>();
                if (base2 != null)
                {
                    transNewsReward.parent = dragPoint.gameObject.transform;
                    base2.m_Rect.x = 0;
                    base2.m_Rect.y = base2.m_Rect.height * i;
                }

                Transform transNewsRewardChain = Instantiate(templateChainByFakeDataObj.transform) as Transform;
                transNewsRewardChain.gameObject.name = "FriendBarChain"+i;
                KUIBase base3 = transNewsRewardChain.gameObject.GetComponent<KUIBase>();
                if (base3 != null)
                {
                    transNewsRewardChain.parent = base1.gameObject.transform;
                    // The chain piece takes the y of the bar with the same index, using that bar's
                    // height.
                    base3.m_Rect.y = base2.m_Rect.height * i;
                }
            }
            // Up to four bars are shown without scrolling. Beyond that the maximum scroll index is
            // amount minus 4, so six bars allow indices 0 to 2, and the list starts at index 0.
            if (amount < 4)
            {
                dragPoint.m_bAutoHDragProcess = false;
            }
            else
            {
                dragPoint.m_bAutoHDragProcess = true;
                dragPoint.m_iDragHMaxMoveIndex = amount - 4;
                dragPoint.CurMoveHIndex = 0;
            }
        }
            
    }

    /// <summary>
    /// Shows symbol2 for a completed day and symbol1 otherwise; if either widget is not found,
    /// neither changes.
    /// </summary>
    void _InitDailyRewardSymbol(Transform rewardTrans,bool isSymbolOn)
    {
        KUIBase base1 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "symbol1");
        if (base1 == null)
            return;
        KUIBase base2 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "symbol2");
        if (base2 == null)
            return;


        if (isSymbolOn)
        {
            base2.m_bVisible = true;
            base1.m_bVisible = false;
        }
        else
        {
            base2.m_bVisible = false;
            base1.m_bVisible = true;
        }
    }

    /// <summary>
    /// moneyType is a zero-based index where values 0 to 6 show Money1 to Money7. All seven widgets
    /// must be found or nothing changes.
    /// </summary>
    void _InitDailyRewardMoney(Transform rewardTrans, int moneyType)
    {
        if (moneyType < 0 || moneyType > 7)
            return;

        KUIBase base1 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money1");
        if (base1 == null)
            return;
        KUIBase base2 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money2");
        if (base2 == null)
            return;
        KUIBase base3 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money3");
        if (base3 == null)
            return;
        KUIBase base4 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money4");
        if (base4 == null)
            return;
        KUIBase base5 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money5");
        if (base5 == null)
            return;
        KUIBase base6 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money6");
        if (base6 == null)
            return;
        KUIBase base7 = KUIBase.FindUIBaseInAllChilds(rewardTrans, "Money7");
        if (base7 == null)
            return;

        // Every icon is hidden first so that only the one picked by the switch stays visible.
        base1.m_bVisible = false;
        base2.m_bVisible = false;
        base3.m_bVisible = false;
        base4.m_bVisible = false;
        base5.m_bVisible = false;
        base6.m_bVisible = false;
        base7.m_bVisible = false;

        switch (moneyType)
        { 
            case 0:
                base1.m_bVisible = true;
                break;
            case 1:
                base2.m_bVisible = true;
                break;
            case 2:
                base3.m_bVisible = true;
                break;
            case 3:
                base4.m_bVisible = true;
                break;
            case 4:
                base5.m_bVisible = true;
                break;
            case 5:
                base6.m_bVisible = true;
                break;
            case 6:
                base7.m_bVisible = true;
                break;
        }
    }

    void _InitDailyRewardLabel(Transform rewardTrans, string strReward)
    { 
        KUILabel label = KUIBase.FindUILabelInAllChilds(rewardTrans,"RewardLabel");
        if (label == null)
            return;
        label.m_strCaption = strReward;
    }

    /// <summary>
    /// A null slot is skipped entirely. The three init calls are independent, so a widget missing
    /// in one does not stop the others.
    /// </summary>
    void _SetUpDailyReward(Transform rewardTrans, bool isSymbolOn, int moneyType, string strReward)
    {
        if (rewardTrans == null)
            return;
        _InitDailyRewardSymbol(rewardTrans,isSymbolOn);
        _InitDailyRewardMoney(rewardTrans,moneyType);
        _InitDailyRewardLabel(rewardTrans,strReward);
    }

    void _GetDailyRewardTransform()
    { 
        // Each getter looks up "DailyRewardMap" on its own; if it is absent the fields stay null
        // and the later setup calls do nothing.
        GameObject g1 = GameObject.Find("DailyRewardMap");
        if (g1 == null)
            return;
        m_transDailyReward1 = KUIBase.FindAllChilds(g1.transform, "DailyReward1");
        m_transDailyReward2 = KUIBase.FindAllChilds(g1.transform, "DailyReward2");
        m_transDailyReward3 = KUIBase.FindAllChilds(g1.transform, "DailyReward3");
        m_transDailyReward4 = KUIBase.FindAllChilds(g1.transform, "DailyReward4");
        m_transDailyReward5 = KUIBase.FindAllChilds(g1.transform, "DailyReward5");
    }

    /// <summary>
    /// Uses the same on/off pattern as the symbols: LineLight for a completed day, LineDark
    /// otherwise, and no change unless both are found.
    /// </summary>
    void _SetUpDailyLine(Transform lineTrans, bool isLightOn)
    {
        if (lineTrans == null)
            return;
        KUIBase base1 = KUIBase.FindUIBaseInAllChilds(lineTrans, "LineDark");
        if (base1 == null)
            return;
        KUIBase base2 = KUIBase.FindUIBaseInAllChilds(lineTrans, "LineLight");
        if (base2 == null)
            return;

        if (isLightOn)
        {
            base2.m_bVisible = true;
            base1.m_bVisible = false;
        }
        else
        {
            base2.m_bVisible = false;
            base1.m_bVisible = true;
        }
    }

    void _GetDailyRewardLineTransform()
    {
        GameObject g1 = GameObject.Find("DailyRewardMap");
        if (g1 == null)
            return;
        m_transDailyLine1 = KUIBase.FindAllChilds(g1.transform, "DailyLine1");
        m_transDailyLine2 = KUIBase.FindAllChilds(g1.transform, "DailyLine2");
        m_transDailyLine3 = KUIBase.FindAllChilds(g1.transform, "DailyLine3");
        m_transDailyLine4 = KUIBase.FindAllChilds(g1.transform, "DailyLine4");
    }

    /// <summary>
    /// Both arrows are hidden when the list is hidden or cannot scroll (maximum index below 1, i.e.
    /// four bars or fewer).
    /// </summary>
    public void ReflushFriendBarAlert(float dragValue)
    { 
        Transform transAlert = KUIBase.FindAllChilds(transform,"FriendBarAlert");
        if (transAlert == null)
            return;
        Transform transUpIcon = KUIBase.FindAllChilds(transAlert,"AlertIconUp");
        if (transUpIcon == null)
            return;
        KUIBase upIconBase = transUpIcon.gameObject.GetComponent<KUIBase>();
        if (upIconBase == null)
            return;
        Transform transDownIcon = KUIBase.FindAllChilds(transAlert, "AlertIconDown");
        if (transDownIcon == null)
            return;
        KUIBase downIconBase = transDownIcon.gameObject.GetComponent<KUIBase>();
        if (downIconBase == null)
            return;

        Transform transDragPoint = KUIBase.FindAllChilds(transform, "FriendBarDragPoint");
        if (transDragPoint == null)
            return;
        KUIDragPoint dragPoint = transDragPoint.gameObject.GetComponent<KUIDragPoint>();
        if (dragPoint == null)
            return;

        if (dragPoint.m_bVisible == false || dragPoint.m_iDragHMaxMoveIndex < 1)
        {
            upIconBase.m_bVisible = false;
            downIconBase.m_bVisible = false;
            return;
        }
        else
        {
            // CalDragEndHValue reports the index the drag will settle on. The up arrow hides at 0
            // and the down arrow hides at the last index, so with a maximum of 2 and a target of
            // 2, only up is shown.
            int targetIndex = 0;
            dragPoint.CalDragEndHValue(dragValue, ref targetIndex);
            if (targetIndex == 0)
            {
                upIconBase.m_bVisible = false;
            }
            else
                upIconBase.m_bVisible = true;

            if (targetIndex == dragPoint.m_iDragHMaxMoveIndex)
            {
                downIconBase.m_bVisible = false;
            }
            else
                downIconBase.m_bVisible = true;

        }
    }

    /// <summary>
    /// Fills the four labels of the bar named "FriendBar" plus the index; all four must exist or
    /// none are set.
    /// </summary>
    void _SetUpFriendBar(int friendBarIndex,string strName,int expValue,int friendshipValue,int levelValue)
    {
        GameObject friendBarObj = GameObject.Find("FriendBarDragPoint");
        if (friendBarObj == null)
            return;

        Transform transFriendBar = KUIBase.FindAllChilds(friendBarObj.transform,"FriendBar"+friendBarIndex);
        if (transFriendBar == null)
            return;

        KUILabel labelUserName = KUIBase.FindUILabelInAllChilds(transFriendBar,"UserNameLabel");
        if (labelUserName == null)
            return;

        KUILabel labelExp = KUIBase.FindUILabelInAllChilds(transFriendBar, "ExpLabel");
        if (labelExp == null)
            return;

        KUILabel labelFriendship = KUIBase.FindUILabelInAllChilds(transFriendBar, "FriendshipLabel");
        if (labelFriendship == null)
            return;

        KUILabel labelLevel = KUIBase.FindUILabelInAllChilds(transFriendBar, "LevelLabel");
        if (labelLevel == null)
            return;

        labelUserName.m_strCaption = strName;
        labelExp.m_strCaption = expValue.ToString();
        labelFriendship.m_strCaption = friendshipValue.ToString();
        // A level of 12 displays as "LV.12".
        labelLevel.m_strCaption = "LV." + levelValue.ToString();
    }
    //--------------function self---------------------
    void _SetUpRewardFromMiscTable()
    {
        // Entries 10011 and 10012 carry per-day values at params 1 through 5. The first holds a
        // one-based money type, reduced by 1 for _InitDailyRewardMoney, and the second holds the
        // amount shown after "X". For example, params 3 and 50 show Money3 with "X50".
        CMiscEntry miscNewsDaysReward = CommonData.m_pMiscTable.m_mapEntry[10011];
        CMiscEntry miscdailyRewardAmount = CommonData.m_pMiscTable.m_mapEntry[10012];
        if (miscNewsDaysReward == null || miscdailyRewardAmount == null)
            return;

        _SetUpDailyReward(m_transDailyReward1, m_bIsCompleteDay1, miscNewsDaysReward.m_Params[1] - 1, "X" + miscdailyRewardAmount.m_Params[1]);
        _SetUpDailyReward(m_transDailyReward2, m_bIsCompleteDay2 , miscNewsDaysReward.m_Params[2] - 1, "X" + miscdailyRewardAmount.m_Params[2]);
        _SetUpDailyReward(m_transDailyReward3, m_bIsCompleteDay3, miscNewsDaysReward.m_Params[3] - 1, "X" + miscdailyRewardAmount.m_Params[3]);
        _SetUpDailyReward(m_transDailyReward4, m_bIsCompleteDay4, miscNewsDaysReward.m_Params[4] - 1, "X" + miscdailyRewardAmount.m_Params[4]);
        _SetUpDailyReward(m_transDailyReward5, m_bIsCompleteDay5, miscNewsDaysReward.m_Params[5] - 1, "X" + miscdailyRewardAmount.m_Params[5]);
    }

    void _SetUpFriendBarByFakeData()
    {
        GameObject fakeDataObj = GameObject.Find("FakeData");
        if (fakeDataObj == null)
            return;
        Transform transFriendBarFake = KUIBase.FindAllChilds(fakeDataObj.transform, "FriendBar");
        if (transFriendBarFake == null)
            return;

        // The bar count equals the number of fake FriendBar children. The arrows are refreshed
        // with a zero drag so they match the starting position.
        _ReflushFriendBarList(transFriendBarFake.childCount);
        ReflushFriendBarAlert(0f);
        for (int i = 0; i < transFriendBarFake.childCount; i++)
        {
            // Fake child i fills the clone named "FriendBar"+i; children without the component
            // leave their bar's labels unset.
            FakeDataFriendBar friendBarScript = transFriendBarFake.GetChild(i).gameObject.GetComponent<FakeDataFriendBar>();
            if (friendBarScript == null)
                continue;
            _SetUpFriendBar(i,friendBarScript.m_strName,friendBarScript.m_ExpValue,friendBarScript.m_FriendshipValue,friendBarScript.m_LevelValue);
        }
    }

    void _SetUpDailyLineByFakeData()
    {
        GameObject fakeObj = GameObject.Find("FakeData");
        if (fakeObj == null)
            return;

        Transform transDailyLineFake = KUIBase.FindAllChilds(fakeObj.transform,"DailyLine");
        if (transDailyLineFake == null)
            return;

        FakeDataDailyLine dailyLineFakeScript = transDailyLineFake.gameObject.GetComponent<FakeDataDailyLine>();
        if (dailyLineFakeScript == null)
            return;

        // All five flags are kept for the reward slots, but only the first four drive lines, since
        // four lines join five days.
        m_bIsCompleteDay1 = dailyLineFakeScript.m_bIsCompleteDay1;
        m_bIsCompleteDay2 = dailyLineFakeScript.m_bIsCompleteDay2;
        m_bIsCompleteDay3 = dailyLineFakeScript.m_bIsCompleteDay3;
        m_bIsCompleteDay4 = dailyLineFakeScript.m_bIsCompleteDay4;
        m_bIsCompleteDay5 = dailyLineFakeScript.m_bIsCompleteDay5;

        _SetUpDailyLine(m_transDailyLine1,dailyLineFakeScript.m_bIsCompleteDay1);
        _SetUpDailyLine(m_transDailyLine2, dailyLineFakeScript.m_bIsCompleteDay2);
        _SetUpDailyLine(m_transDailyLine3, dailyLineFakeScript.m_bIsCompleteDay3);
        _SetUpDailyLine(m_transDailyLine4, dailyLineFakeScript.m_bIsCompleteDay4);
    }
}
