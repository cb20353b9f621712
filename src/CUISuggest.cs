/*
 * Shows a pre-battle screen that advertises one shop item, compares its stats with the item the
 * player has equipped, and lets the player continue to the battle, go to the shop, or buy the item
 * there. All state is static and reached through the lazily created Instance, which also loads a
 * temporary CMainPlayer. PopUp stores the item and the scene and enters Delay. Update then steps
 * through Delay, FadeIn (which loads skins and textures through Initalize), Display and FadeOut on
 * real time, while OnGUI draws only outside Hide and Delay. Purchases spend in-game currency
 * directly, or offer an in-app purchase when the balance is short and credit it later through
 * BuyMoneyItemSuccess.
 */
using System;
using UnityEngine;

//此腳本專門提供UI前後, 需要播放地圖, 故作為播放前UI場所而開啟
public class CUISuggest : MonoBehaviour
{
    private enum State
    {
        Hide,           //隱藏
        Delay,          //延遲出現
        FadeIn,         //畫面漸變出現
        Display,        //顯示畫面
        FadeOut,        //出現隱藏
    }
    
    #region STATICMENBER
    static CUISuggest m_Instance;
    /// <summary>
    /// Creates the "SuggestObj" GameObject and this component on first access. Every access, not
    /// just the first, also makes sure the temporary player is loaded and reparents its object
    /// under SuggestObj, so m_PC is set before Start or any drawing code uses it.
    /// </summary>
    public static CUISuggest Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("SuggestObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUISuggest>();
            }
            _LoadPC();
            m_PC.transform.parent = m_ObjAttached.transform;
            return m_Instance;
        }
    }
    #endregion
    
    #region STATICDATA
    //靜態類型資料
    static GameObject m_ObjAttached;
    /// <summary>
    /// Drives both Update and OnGUI: Hide and Delay draw nothing, FadeIn and FadeOut change the
    /// alpha, and Display holds it at full.
    /// </summary>
    static State m_State = State.Hide;
    static GUISkin m_Skin = null;
    static GUISkin m_ShopSkin = null;
    /// <summary>
    /// A GUI.depth this close to int.MinValue puts this screen in front of almost every other OnGUI
    /// script, because lower depth draws on top.
    /// </summary>
    static int m_iGUIDepth = -2147483647 + 9;

    //等待獲得商品購買結果是否成功的回傳值所需旗標與計時器
    static bool m_bWaitIAPResponce = false;
    static string m_sIAPItemName = string.Empty;
    /// <summary>
    /// Counts scaled Time.deltaTime while an in-app purchase is pending, so the 3-second timeout in
    /// Update stops counting while the game is paused.
    /// </summary>
    static float m_fWaitIAPTime = 0.0f;

    //保存PlayerPrefab資料
    static GameObject playerRecordObj = null;
    static MPlayerRecord pPlayerRecord = null;

    //遊戲自身角色資料座標GAMEOBJECT
    static GameObject m_PCObj = null;
    //遊戲自身角色資料類別
    static CMainPlayer m_PC = null;

    //商品ID
    static int m_iItemID = 0;
    //下一張戰鬥場景
    static string m_sFightingScene = string.Empty;

    //標題字型
    static GUIStyle m_pTitleStyle = new GUIStyle();
    static GUIStyle m_pContentStyle = new GUIStyle();
    static GUIStyle m_pButtonStyle = new GUIStyle();
    
    //延遲時間
    static float m_fDefaultDelayTerm = 0.0f;        //一般延遲
    /// <summary>
    /// Static initializers run in textual order, so this copies the already initialized default of
    /// 0 and the screen appears on the first Update after PopUp.
    /// </summary>
    static float m_fDelayTerm = m_fDefaultDelayTerm;//延遲時間
    static float m_fActiveTime = 0.0f;              //活動時間
    //靜止時間
    static float m_fExpiredActiveTerm = 2.0f;       //靜止時間
    static float m_fExpiredActiveTime = 0.0f;       //失效時間
    //顯示時間
    static float m_fFadeTerm = 1.0f;                //漸變時間
    /// <summary>
    /// Starts equal to m_fFadeTerm, so Update does not advance the fade until a state change resets
    /// it to 0.
    /// </summary>
    static float m_fFadeTimer = m_fFadeTerm;        //漸變計時器
    /// <summary>
    /// Holds the realtimeSinceStartup value from the previous frame; Update adds the difference to
    /// the fade timer, so fades run even when timeScale is 0.
    /// </summary>
    static float m_fLastRealTime = 0.0f;            //漸變最後時間
    //使用漸變顏色
    static Color m_FadeColor = new Color(1f, 1f, 1f, 1f);

    //顯示內容
    static Rect m_rMaskRect = new Rect(0, 0, 1024, 768);

    //目前內容
    static Rect m_vBackgroundPos = new Rect(0, 0, 1024, 768);
    static Texture m_tBackground = null;
    
    //繼續玩
    static Rect m_rContinue = new Rect(252, 460, 165, 37);
    //到商城
    static Rect m_rShop = new Rect(252, 530, 165, 37);
    
    //商品豎牌位置
    static Rect m_rShowcasePos = new Rect(518, 168, 310, 410);
    
    //物品圖示
    static Texture m_ItemIcon = null;
    //商品豎牌塊
    static Texture m_ShowcaseBoard = null;
    //商品水平線
    static Texture m_ShowcaseLine = null;
    //商品圖示遮蓋
    static Texture m_ShowcaseIconCover = null;
    //價錢背景
    static Texture m_CostBackGround = null;
    //標題
    static Rect m_rTitleRect = new Rect(20, 166, 1024, 28);
    //提示
    static Rect m_rTipRect = new Rect(200, 190, 300, 280);
    #endregion STATICDATA
    
    #region PRIVATEMETHOD
    /// <summary>
    /// Creates the "TempSuggestMainPlayer" object and loads its saved data only when m_PC is null,
    /// for example on first use or after OnDestroy has cleared it; later calls return the cached
    /// player.
    /// </summary>
    static CMainPlayer _LoadPC()
    {
        if (m_PC == null)
        {
            if (m_PCObj == null)
            {
                m_PCObj = new GameObject("TempSuggestMainPlayer");
            }
            m_PC = m_PCObj.AddComponent<CMainPlayer>();
            if (m_PC)
            {
                m_PC.LoadData();
            }
        }
        return m_PC;
    }
    void Awake()
    {
        // OnDestroy sets the static styles to null, so a later instance has to recreate them
        // before styling them here.
        if (m_pTitleStyle == null)
        {
            m_pTitleStyle = new GUIStyle();
        }
        m_pTitleStyle.alignment = TextAnchor.UpperCenter;
        m_pTitleStyle.normal.textColor = new Color(255.0f / 255.0f, 205.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f);
        m_pTitleStyle.stretchWidth = false;
        m_pTitleStyle.stretchHeight = true;

        if (m_pContentStyle == null)
        {
            m_pContentStyle = new GUIStyle();
        }
        m_pContentStyle.alignment = TextAnchor.UpperLeft;
        m_pContentStyle.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        m_pContentStyle.wordWrap = true;
        m_pContentStyle.stretchWidth = false;
        m_pContentStyle.stretchHeight = true;
    }

    void Start()
    {
        // Reuses an existing "PlayerRecord" object and restarts it, or creates a new one. In both
        // cases the player's bag is logged from m_PC, which the Instance getter has already
        // loaded.
        playerRecordObj = GameObject.Find("PlayerRecord");
        if (!playerRecordObj)
        {
            playerRecordObj = new GameObject("PlayerRecord");
            pPlayerRecord = playerRecordObj.AddComponent<MPlayerRecord>();
            pPlayerRecord.ExpendLogAddBag(m_PC);
        }
        else
        {
            pPlayerRecord = playerRecordObj.GetComponent<MPlayerRecord>();
            pPlayerRecord.Restart();
            pPlayerRecord.ExpendLogAddBag(m_PC);
        }
        // Keeps the record object alive across the scene loads that the buttons start.
        DontDestroyOnLoad(playerRecordObj);

        if (m_pContentStyle != null)
        {
            m_pContentStyle.font = CUICommon.GetFont("0_TW");
            // Sets a base font first, then lets the language-specific replacement swap it for the
            // current language.
            CUICommon.ReplaceGUIStyleFont(ref m_pContentStyle, MutiLanguage.GetCurLanguage());
        }
        if (m_pTitleStyle != null)
        {
            m_pTitleStyle.font = CUICommon.GetFont("1_TW_1");
            CUICommon.ReplaceGUIStyleFont(ref m_pTitleStyle, MutiLanguage.GetCurLanguage());
        }

        // Resets the reference time so the first fade step doesn't include the time elapsed since
        // startup.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    void OnDestroy()
    {
        m_Skin = null;
        m_ShopSkin = null;
        m_pTitleStyle = null;
        m_pContentStyle = null;
        m_pButtonStyle = null;
        m_tBackground = null;
        m_PC = null;
        // The temporary player object is destroyed with this component, and the next Instance
        // access reloads it through _LoadPC.
        Destroy(m_PCObj);
        m_ItemIcon = null;
        m_ShowcaseBoard = null;
        m_ShowcaseLine = null;
        m_ShowcaseIconCover = null;
        m_CostBackGround = null;

        MRelease.ClearAllObjectPoint(this);
    }
    #region ABOUTMASK
    void Initalize()
    {
        // Runs when Delay ends. It loads the dialog skin, whose "CommonBtn" style the two
        // navigation buttons use, and the shop skin for the showcase. Both get language-specific
        // fonts and textures.
        m_Skin = (GUISkin)Resources.Load("Common/DialogSkin", typeof(GUISkin));
        CUICommon.ReplaceGUISkinFonts(ref m_Skin, MutiLanguage.GetCurLanguage());
        CUICommon.ReplaceGUISkinTextures(ref m_Skin, MutiLanguage.GetCurLanguage(), "TW");
        m_pButtonStyle = m_Skin.GetStyle("CommonBtn");

        m_ShopSkin = (GUISkin)Resources.Load("ScenePageData/ShopPage/StorePageSkin", typeof(GUISkin));
        CUICommon.ReplaceGUISkinFonts(ref m_ShopSkin, MutiLanguage.GetCurLanguage());
        CUICommon.ReplaceGUISkinTextures(ref m_ShopSkin, MutiLanguage.GetCurLanguage(), "TW");

        m_tBackground = (Texture)Resources.Load("Common/K2_14_01_p1", typeof(Texture));
        if (m_tBackground != null)
        {
            // Centres the background in the 1024x768 layout; for an 800x600 texture, x =
            // (1024-800)*0.5 = 112 and y = (768-600)*0.5 = 84.
            m_vBackgroundPos.x = (1024 - m_tBackground.width) * 0.5f;
            m_vBackgroundPos.y = (768 - m_tBackground.height) * 0.5f;
            m_vBackgroundPos.width = m_tBackground.width;
            m_vBackgroundPos.height = m_tBackground.height;
        }

        // The title spans the background's width, or the default 1024 if the background failed to
        // load.
        m_rTitleRect.width = m_vBackgroundPos.width;

        // The showcase textures are loaded only while null, so they stay cached in the static
        // fields across popups until OnDestroy clears them.
        if (m_ShowcaseBoard == null)
        {
            m_ShowcaseBoard = (Texture)Resources.Load("ScenePageData/ShopPage/k2_05_p34_2", typeof(Texture));
        }

        if (m_ShowcaseLine == null)
        {
            m_ShowcaseLine = (Texture)Resources.Load("ScenePageData/ShopPage/k2_05_p36", typeof(Texture));
        }

        if (m_ShowcaseIconCover == null)
        {
            m_ShowcaseIconCover = (Texture)Resources.Load("ScenePageData/ShopPage/k2_05_p37", typeof(Texture));
        }

        if (m_CostBackGround == null)
        {
            m_CostBackGround = (Texture)Resources.Load("ScenePageData/ShopPage/k2_05_p26", typeof(Texture));
        }
        // Resource loading happens inside Update before the fade step, so resetting the reference
        // time here keeps the load duration out of the first fade increment.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    void Uninitalize()
    {
        // Runs once the fade-out ends and asks Unity to release assets that are no longer
        // referenced.
        Resources.UnloadUnusedAssets();
    }
    #endregion
    
    void Update()
    {
        //等待IAP回傳結果
        if(m_bWaitIAPResponce == true)
        {
            // The pending flag is cleared only by this timeout, after just over 3 seconds of
            // scaled time, which re-enables _BuyNotEnoughMoney.
            m_fWaitIAPTime += Time.deltaTime;
            if (m_fWaitIAPTime > 3.0f)
            {
                m_bWaitIAPResponce = false;
            }
        }

        switch (m_State)
        {
            case State.Hide:
                break;
            case State.Delay:
                // With the default zero delay, m_fActiveTime equals the PopUp time, so this
                // switches on the next frame. Resetting the timer to 0 starts the fade-in.
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_State = State.FadeIn;
                    m_fFadeTimer = 0;

                    Initalize();
                }
                break;
            case State.FadeIn:
                // State changes run before the timer advances, so Display begins on the frame
                // after the timer reaches m_fFadeTerm.
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_State = State.Display;
                }
                break;
            case State.Display:
                break;
            case State.FadeOut:
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_State = State.Hide;

                    // Reached only after _Close has reset the timer and a full fade term has
                    // passed.
                    Uninitalize();
                }
                break;
        }

        // Advances by real elapsed time and clamps at the term. With a term of 1.0, after 0.25 s
        // the alpha is 0.25 during FadeIn and 0.75 during FadeOut, and it ends exactly at 1 or 0.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }
            m_FadeColor.a = _FadeFactor();
        }
        m_fLastRealTime = Time.realtimeSinceStartup;
    }


    //顯示漸變係數
    float _FadeFactor()
    {
        // && binds tighter than ||, so this returns 1 both when no fade is running and when the
        // term is 0, which also avoids dividing by zero.
        if (m_State != State.FadeIn && m_State != State.FadeOut || m_fFadeTerm == 0)
        {
            return 1.0f;
        }
        float factor = m_fFadeTimer / m_fFadeTerm;
        return m_State == State.FadeIn ? factor : 1.0f - factor;
    }

    //UI是否尚在啟動運作
    bool _IsActive()
    {
        return m_State == State.Display;
    }

    void OnGUI()
    {
        // Nothing is drawn until Delay has passed and Initalize has loaded the skin and textures.
        if(m_State == State.Hide || m_State == State.Delay)
        {
            return;
        }

        //設定使用的 GUISkin
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
        GUI.matrix = CUICommon.GUIMatrix;
        GUI.color = m_FadeColor;
        // The fade colour applies to everything drawn after it, including the showcase, so the
        // whole screen fades together.
        GUI.depth = m_iGUIDepth;
        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);
        CUICommon.DrawLabel(m_rTipRect, CommonData.UIContent(210001), m_pContentStyle);
        
        if (GUI.Button(m_rContinue, CommonData.UIContent(210002), m_pButtonStyle))
        {
            // The fighting scene is handed to the loading scene through the "NextLoadingPage" key
            // instead of being loaded directly. The shop button below uses the same route.
            MPlayerPrefab.SetString("NextLoadingPage", m_sFightingScene);
            CommonData.LoadScene("LoadingPage");
        }

        if (GUI.Button(m_rShop, CommonData.UIContent(210003), m_pButtonStyle))
        {
            MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
            CommonData.LoadScene("LoadingPage");
        }
        DrawSuggestItem();
        // An unstyled button over the whole 1024x768 layout is drawn last, so clicks that miss the
        // controls above are absorbed here rather than reaching GUI drawn behind this screen.
        GUI.Button(m_rMaskRect, string.Empty, GUIStyle.none);
    }

    #region SUGGESTITEM
    void _DrawItemParam(ItemTableEntry item, ItemTableEntry equip)
    {
        // Rows are 25 units apart and the y position moves only when a row was drawn, so skipped
        // stats leave no gaps.
        Rect param_r = new Rect(17, 150, 250, 30);
        float y_interval = 25f;

        if (_DrawParam(1121, item.m_iMaxHP, equip.m_iMaxHP, param_r))
            param_r.y += y_interval;

        if (_DrawParam(1122, item.m_iAtk, equip.m_iAtk, param_r))
            param_r.y += y_interval;


        // These stats are stored in hundredths, so a stored 250 is shown as 2.5.
        if (_DrawParam(1123, item.m_iDef / 100f, equip.m_iDef / 100f, param_r))
            param_r.y += y_interval;

        if (_DrawParam(1127, item.m_iSkillCharge / 100f, equip.m_iSkillCharge / 100f, param_r))
            param_r.y += y_interval;

        if (_DrawParam(1128, item.m_iChangeCharge / 100f, equip.m_iChangeCharge / 100f, param_r))
            param_r.y += y_interval;


        if (_DrawParam(1129, item.m_iAtkSpeed / 100f, equip.m_iAtkSpeed / 100f, param_r))
            param_r.y += y_interval;

        if (_DrawParam(1126, item.m_iMoveSpeed / 100f, equip.m_iMoveSpeed / 100f, param_r))
            param_r.y += y_interval;
        if (_DrawParam(1130, item.m_iMaxHPPercent / 100f, equip.m_iMaxHPPercent / 100f, param_r))
            param_r.y += y_interval;
    }

    bool _DrawParam(int ui_id, int item_param, int equip_param, Rect r)
    {
        return _DrawParam(ui_id, (float)item_param, (float)equip_param, r);
    }

    bool _DrawParam(int ui_id, float item_param, float equip_param, Rect r)
    {
        string attr = string.Empty;
        // A zero item value leaves attr empty. Positive values read "Name + 5" and negative ones
        // "Name - 3", using the absolute value so the sign isn't doubled.
        if (item_param > 0)
        {

            attr = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text + " + " + item_param;

        }
        else if (item_param < 0)
        {
            attr = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text + " - " + Mathf.Abs(item_param);
        }

        string changes = string.Empty;
        // The difference from the equipped item is written with an explicit plus sign when
        // positive; a negative float already prints its own minus. For example, item Atk 12
        // against equipped 10 gives " (+2)".
        if (item_param - equip_param > 0)
        {
            changes = " (+" + (item_param - equip_param).ToString() + ")";
        }
        else if (item_param - equip_param < 0)
        {
            changes = " (" + (item_param - equip_param).ToString() + ")";
        }
        if (attr.Length > 0 || changes.Length > 0)
        {
            // A stat that is 0 on this item but differs from the equipped one still gets a row,
            // showing only its name followed by the change.
            if (attr == string.Empty)
            {
                attr = CommonData.m_pUIContentTable.m_mapEntry[ui_id].m_Text;
            }
            
            CUICommon.DrawFlexibleLabel(ref r, attr, "ShowcaseAttr");

            Rect changes_r = r;
            // The change label starts at the right edge of the attribute label's rect, as
            // DrawFlexibleLabel leaves it through the ref parameter. It is styled Up for a gain
            // and Down otherwise.
            changes_r.x = r.xMax;
            changes_r.y = r.y;
            if (item_param - equip_param > 0)
            {
                CUICommon.DrawFlexibleLabel(ref changes_r, changes, "ShowcaseAttrUp");
            }
            else
            {
                CUICommon.DrawFlexibleLabel(ref changes_r, changes, "ShowcaseAttrDown");
            }

            return true;
        }

        return false;
    }

    void DrawSuggestItem()
    {
        // If the item, its name entry or its store entry is missing, the showcase is skipped,
        // while the background and navigation buttons still draw.
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iItemID))
        {
            return;
        }

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[m_iItemID];

        if (!CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(item.m_iNameID))
        {
            return;
        }

        ItemNameTableEntry item_name = CommonData.m_pItemNameTable.m_mapEntry[item.m_iNameID];
        StoreTableEntry store_item = CommonData.m_pStoreTable.GetStoreTableEntry(item.m_iID);

        if (store_item == null)
        {
            return;
        }
        if (m_ShopSkin)
        {
            GUI.skin = m_ShopSkin;
        }
        GUI.matrix = CUICommon.GUIMatrix;  //UI使用製作比例為寬1024 高768, 因此依比例設置最佳顯示方式
        //商品展示背景
        GUI.BeginGroup(m_rShowcasePos);
        // Coordinates inside the group are relative to m_rShowcasePos, so moving that rect moves
        // the whole showcase.
        GUI.DrawTexture(new Rect(4, 21, 307, 389), m_ShowcaseBoard);

        //顯示水平分割線
        GUI.DrawTexture(new Rect(36, 146, m_ShowcaseLine.width, m_ShowcaseLine.height), m_ShowcaseLine);
        GUI.DrawTexture(new Rect(36, 281, m_ShowcaseLine.width, m_ShowcaseLine.height), m_ShowcaseLine);
        //顯示物品名字
        Rect name_r = new Rect(15, 32, 370, 40);
        CUICommon.DrawFlexibleLabel(ref name_r, item_name.m_sName, "ShowcaseName");

        //等級限制
        CUICommon.DrawLabel(new Rect(276, 86, 0, 0), CommonData.m_pUIContentTable.m_mapEntry[1103].m_Text + " " + store_item.m_iLvLimit.ToString(), "ShowcaseLvLimit");

        //顯示物品圖檔
        Rect icon_r = new Rect(19, 67, 70, 70);

        // The icon is loaded on the first draw and then reused from the static field until
        // OnDestroy clears it.
        if (m_ItemIcon == null)
        {
            m_ItemIcon = (Texture)Resources.Load(item.m_sIcon, typeof(Texture));
        }

        //顯示商品圖示
        GUI.DrawTexture(new Rect(18, 68, 75, 70), m_ShowcaseIconCover);

        //角色顯示用的圖片為橫式, 因此需順90度才能顯示, 其他還是顯示原本物品類型
        if (item.m_iType == (int)ItemType.eHumanEquip || item.m_iType == (int)ItemType.eRobotEquip)
        {
            CUICommon.DrawIcon(icon_r, m_ItemIcon);
        }
        else
        {
            GUI.DrawTexture(icon_r, m_ItemIcon);
        }

        // A money type of 0 hides the price tag and cost.
        if(store_item.m_iMoneyType != 0)
        {
            //商品標籤
            GUI.DrawTexture(new Rect(169, 114, 110, 24), m_CostBackGround);
            //價錢
            CUICommon.DrawMoneyIcon(new Rect(170, 110, 30, 30), store_item.m_iMoneyType);
            CUICommon.DrawLabel(new Rect(203, 112, 30, 30), store_item.m_fCost.ToString(), "SmallcaseCost");
        }

        //參數調整
        ItemTableEntry equip = null;
        // The comparison item is whatever the player currently has in the same slot: the current
        // human or robot weapon, or the armour for the item's part ID.
        if (item.m_iType == (int)ItemType.eHumanWeapon)
        {

            equip = CommonData.m_pItemTable.m_mapEntry[m_PC.m_iCurrentHumanWeapon];
        }
        else if (item.m_iType == (int)ItemType.eHumanEquip)
        {
            equip = CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipArmor(item.m_iPartID)];
        }
        else if (item.m_iType == (int)ItemType.eRobotWeapon)
        {
            equip = CommonData.m_pItemTable.m_mapEntry[m_PC.m_iCurrentRobotWeapon];
        }
        else if (item.m_iType == (int)ItemType.eRobotEquip)
        {
            equip = CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipArmor(item.m_iPartID)];
        }

        // Item types other than the four equipment types leave equip null, so no stat rows are
        // drawn.
        if (equip != null)
        {
            _DrawItemParam(item, equip);
        }

        //商品說明
        CUICommon.DrawLabel(new Rect(17, 285, 260, 60), item_name.m_sTip, "ShowcaseTip");

        //按鈕
        if (!m_PC.HaveItem(m_iItemID) && GUI.Button(new Rect(58, 362, 180, 40), CommonData.UIContent(1101), "NormalBtn"))
        {
            // Only reachable when the player doesn't own the item; HaveItem is evaluated first, so
            // the buy button isn't even drawn for owned items.
            _BuyItem(true);
        }
        GUI.EndGroup();
    }
    #endregion
    
    #region BUY
    //購買道具
    void _BuyItem(bool bResult)
    {
        // The parameter is a confirmation result; false does nothing. The showcase button always
        // passes true.
        if (bResult)
        {
            if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iItemID))
            {
                return;
            }
            ItemTableEntry pMenuItem = CommonData.m_pItemTable.m_mapEntry[m_iItemID];

            StoreTableEntry store_item = CommonData.m_pStoreTable.GetStoreTableEntry(pMenuItem.m_iID);

            if (store_item == null)
            {
                return;
            }

            // The level requirement is checked before any currency, so an under-levelled player is
            // never charged.
            if (m_PC.LV < store_item.m_iLvLimit)
            {
                //很抱歉, 您的等級不足!
                CUISystemMsg.Popup(100002);
                return;
            }

            bool bBuyItem = false;
            //銀幣 
            if (store_item.m_iMoneyType == (int)MoneyType.eSilver)
            {
                // Each currency branch either spends the cost or passes the shortfall to
                // _BuyNotEnoughMoney. For example, a cost of 500 with 320 silver asks for a pack
                // of at least 180 silver.
                if (m_PC.Silver >= store_item.m_fCost)
                {
                    m_PC.ExpendSilver((int)store_item.m_fCost);
                    bBuyItem = true;
                }
                else//改呼叫真錢購買
                {
                    _BuyNotEnoughMoney(store_item.m_fCost - m_PC.Silver, store_item.m_iMoneyType);
                }
            }
            //金幣
            else if (store_item.m_iMoneyType == (int)MoneyType.eGold)
            {
                if (m_PC.Gold >= store_item.m_fCost)
                {
                    m_PC.ExpendGold((int)store_item.m_fCost);
                    bBuyItem = true;
                }
                else//改呼叫真錢購買
                {
                    _BuyNotEnoughMoney(store_item.m_fCost - m_PC.Gold, store_item.m_iMoneyType);
                }
            }
            //口袋幣
            else if (store_item.m_iMoneyType == (int)MoneyType.eDiamond)
            {
                if (m_PC.Money >= store_item.m_fCost)
                {
                    m_PC.ExpendMoney((int)store_item.m_fCost);
                    bBuyItem = true;
                }
                else
                {
                    _BuyNotEnoughMoney(store_item.m_fCost - m_PC.Money, store_item.m_iMoneyType);
                }
            }//友情點數
            else if (store_item.m_iMoneyType == (int)MoneyType.eRewardPoint)
            {
                if (m_PC.FriendPoint >= store_item.m_fCost)
                {
                    m_PC.ExpendFrinedPoint((int)store_item.m_fCost);
                    bBuyItem = true;
                }
                else
                {
                    _BuyNotEnoughMoney(store_item.m_fCost - m_PC.FriendPoint, store_item.m_iMoneyType);
                }
            }
            else if (store_item.m_iMoneyType == (int)MoneyType.eDollar)
            {
                //購買成功後將通過pc.BuyMoneyAndCheckAchievement()增加所購買的道具
                ServerInterface.PurchaseItem(store_item.m_iID.ToString());
            }

            // Only a direct in-game-currency purchase reaches this path. The item is granted,
            // equipped, saved and recorded, then the player is sent on to the fighting scene the
            // same way the continue button does.
            if (bBuyItem)
            {
                //如果購買的是money   那么一定在真錢購買里，將不會走到這里
                if (pMenuItem.m_iType == (int)ItemType.eBank)
                {
                    m_PC.BuyMoneyAndCheckAchievement(pMenuItem.m_iID, store_item.m_iNums);
                }
                else
                {
                    m_PC.AddItemAndCheckAchievement(pMenuItem.m_iID, store_item.m_iNums);
                }
                
                // The bought item is equipped at once, so the battle starts with it.
                m_PC.EquipItem(pMenuItem, false);

                //存檔
                m_PC.SaveData();
                _ExpendRecord(store_item);
                _CheckNewCompletedAchievement();
                //上傳資料
                CWebAPI.IsPlayerDataDirty = true;
                //聲音
                PlaySound.PlayGlobalSound("ui_shop_buy");
                // The preference is saved explicitly before the scene change, so the loading scene
                // can read the target.
                MPlayerPrefab.SetString("NextLoadingPage", m_sFightingScene);
                MPlayerPrefab.Save();
                CommonData.LoadScene("LoadingPage");
            }
            else
            {
                // Played for any purchase that didn't complete immediately, including a shortfall
                // that leads to the in-app purchase dialog.
                PlaySound.PlayGlobalSound("ui_shop_fail");
            }
        }
    }

    //餘額不足
    void _BuyNotEnoughMoney(float need_money, int money_type)
    {
        //等待購買回傳結果中...延遲購買動作
        if (m_bWaitIAPResponce == true)
        {
            // While an earlier in-app purchase is pending, shortfalls are ignored until Update's
            // timeout clears the flag.
            return;
        }

        //符合條件第一個IAP扣點
        StoreTableEntry pStoreItem = null;
        // Looks through the bank entries for a real-money pack whose item part ID equals the
        // missing currency type and whose amount covers the shortfall.
        foreach (StoreTableEntry item in CommonData.m_pStoreTable.m_vBank)
        {
            //非IAP支付--略過
            if (item.m_iMoneyType != (int)MoneyType.eDollar)
            {
                continue;
            }

            if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item.m_iItemID))
            {
                continue;
            }

            ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[item.m_iItemID];

            //第一個符合需求扣點--並且購買次數大於所需的次數
            if (entry.m_iPartID == money_type && item.m_iNums >= need_money)
            {
                // pStoreItem is still null at the first match and the loop breaks there, so the
                // first qualifying pack in m_vBank order is used.
                if (pStoreItem == null || item.m_iNums < pStoreItem.m_iNums)
                {
                    pStoreItem = item;
                    break;
                }
            }
        }

        if (pStoreItem != null)
        {
            m_sIAPItemName = pStoreItem.m_iID.ToString();
            // The chosen store ID is kept in m_sIAPItemName, because the dialog callback receives
            // only the yes or no result.
            CUICheckDialog.Popup(String.Empty, CommonData.UIContent(100200), TextAnchor.UpperCenter, CommonData.UIContent(4101), CommonData.UIContent(4102), _CheckUseInGamePurchase);
        }
        else
        {
            // No pack can cover the shortfall, so only an insufficient-balance message is shown.
            CUISystemMsg.Popup(CommonData.UIContent(100001));
        }
    }

    //使用IAP支付
    void _CheckUseInGamePurchase(bool bResult)
    {
        if (bResult)
        {
            // The flag is set before the purchase request, so repeated presses during the wait are
            // ignored by _BuyNotEnoughMoney.
            m_bWaitIAPResponce = true;
            m_fWaitIAPTime = 0.0f;
            //購買成功後將通過pc.BuyMoneyAndCheckAchievement()增加所購買的道具
            ServerInterface.PurchaseItem(m_sIAPItemName);
        }
    }

    //店內金錢類型商品購買成功時呼叫
    public void BuyMoneyItemSuccess(string productID)
    {
        int iRealID = 0;
        // Keeps only the text after the first occurrence of CommonData.GameCenterTitle. If the ID
        // is that title followed by "12", store ID 12 is parsed. Anything that doesn't parse as an
        // integer is ignored.
        productID = productID.Substring(productID.IndexOf(CommonData.GameCenterTitle) + CommonData.GameCenterTitle.Length);
        if (!int.TryParse(productID, out iRealID))
        {
            return;
        }

        if(!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(iRealID))
        {
            return;
        }
        StoreTableEntry store_item = CommonData.m_pStoreTable.m_mapEntry[iRealID];

        // The currency is credited and saved before the item-table check, so a missing item entry
        // only skips the prompt.
        m_PC.BuyMoneyAndCheckAchievement(store_item.m_iItemID, store_item.m_iNums);
        m_PC.SaveData();

        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(store_item.m_iItemID))
        {
            return;
        }

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[store_item.m_iItemID];
        if (item.m_iType == (int)ItemType.eBank)
        {
            // A silver pack uses prompt 5002 with its %SILVER placeholder; any other part ID uses
            // 5001 with %DIAMOND. The placeholder is replaced by the purchased amount.
            int uiType = item.m_iPartID == (int)MoneyType.eSilver ? 5002 : 5001;
            //获得%DIAMOND
            //获得%SILVER
            string replaceName = item.m_iPartID == (int)MoneyType.eSilver ? "%SILVER" : "%DIAMOND";
            //提示
            string html = CUIPrompt.GetHTML(uiType).Replace(replaceName, store_item.m_iNums.ToString());
            CUIPrompt.Popup(html);
        }
    }
    //金額支付項目購買成功--紀錄
    void _ExpendRecord(StoreTableEntry pStoreItem)
    {
        // Only store types from eBank upward are logged. If no PlayerRecord object exists, the
        // count goes into a preference instead.
        if (pStoreItem.m_iType >= (int)ItemType.eBank)
        {
            if (playerRecordObj)
            {
                pPlayerRecord.ExpendLog(pStoreItem);
            }
            else
            {
                string expendName = "Expend_" + pStoreItem.m_iID;
                // For example, store ID 37 increments "Expend_37", which counts from 0 when the
                // key is absent.
                MPlayerPrefab.SetInt(expendName, MPlayerPrefab.GetInt(expendName, 0) + 1);
            }
        }
    }
    //是否有新取得成就
    void _CheckNewCompletedAchievement()
    {
        for (int i = 0; i != m_PC.m_AchievementCheck.m_NewCompletedAchieventment.Count; ++i)
        {
            int id = m_PC.m_AchievementCheck.m_NewCompletedAchieventment[i].m_iKey;
            AchievementTableEntry pAchievemt = CommonData.m_pAchievementTable.m_mapEntry[id];
        }

        // The new-achievement list is emptied after each purchase, so the next check starts from
        // an empty list.
        m_PC.m_AchievementCheck.m_NewCompletedAchieventment.Clear();
    }
    #endregion
    
    void _Close()
    {
        // Starts the fade-out. Update then switches to Hide and unloads assets once the timer
        // reaches m_fFadeTerm.
        m_State = State.FadeOut;
        m_fFadeTimer = 0;
    }
    //UIMgr啟動UI呼叫的靜態函示
    #region  PUBLICINTERFACE
    bool _PopUp(int iItemID, string sFightingScene)
    {
        // Calling this again overwrites the item and scene and restarts the sequence from Delay.
        m_iItemID = iItemID;
        m_sFightingScene = sFightingScene;
        // The activation time is measured in real time, matching the fade timing in Update.
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_State = State.Delay;
        return true;
    }
    public static bool PopUp(int iItemID, string sFightingScene)
    {
        // Goes through Instance, so the first call creates the host object, the component and the
        // temporary player.
        return Instance._PopUp(iItemID, sFightingScene);
    }
    #endregion PUBLICINTERFACE
    #endregion PRIVATEMETHOD
}
