/*
 * Drives the main page's play mode menu and, further down, the player stats panel.
 * iOSUIPlayModeMenu turns clicks on items 0 to 3 into opening the continue window, the level menu
 * at level 1 or 2, or the challenge screen. Each click writes the chosen mode and level through to
 * K2MainUIManager and makes the opened screen its ActiveControl. Fold and UnFold slide the items
 * out or in over m_TweenDuration, and OnControlUpdate finishes each step once that time has
 * passed; buttons stay disabled until then. iOSUIPlayerStatic copies currency, fame and level from
 * K2MainUIManager.m_PC into labels, flashes a login reward button while a reward is unclaimed, and
 * opens or closes the login reward popup.
 */
using System;
using UnityEngine;


/// <summary>
/// The mode and level are not stored in this menu: GameModeID and GameLevel forward them to
/// K2MainUIManager.
/// </summary>
public class iOSUIPlayModeMenu : NGUIMenuControl
{
    /// <summary>
    /// SubUiManagers
    /// </summary>
    public iOSUIK2MainPageUIManager K2MainUIManager;
    /// <summary>
    /// Item 1 and item 2 show this manager, and item 0 and item 3 hide it; every use is guarded, so
    /// any of the three managers may be left unassigned.
    /// </summary>
    public iOSUILevelMenuManager LevelMenuManager;
    public iOSUIChallengeModeManager ChallengeModeManager;

    /// <summary>
    /// Receives caption 20100 on localization; its BoxCollider is switched on and off together with
    /// the menu buttons during folding.
    /// </summary>
    public NGUIControlLabel TitleLabel;

    /// <summary>
    /// Hidden while the menu is unfolded, and shown again only when a fold completes in
    /// OnControlUpdate.
    /// </summary>
    public GameObject FoldHideButton;

    /// <summary>
    /// Seconds used for the panel tween in Show and Hide, for each item tween in Fold and UnFold,
    /// and for how long buttons stay disabled after those two.
    /// </summary>
    public float m_TweenDuration = 0.5f;

    /// <summary>
    /// Backing field for CachedTweenPosition; it stays null if this object has no TweenPosition,
    /// which is why every caller checks it.
    /// </summary>
    protected TweenPosition m_TweenPosition;

    /// <summary>
    /// Time.time at which the pending fold or unfold counts as finished; both flags share it, so
    /// starting one overwrites the other's deadline.
    /// </summary>
    private float mFoldingTime;

    /// <summary>
    /// Set from Fold until its deadline passes; while set, Hide does nothing, so the panel tween is
    /// not restarted in the middle of a fold.
    /// </summary>
    private bool mFolding = false;

    /// <summary>
    /// Set from UnFold until its deadline passes, at which point buttons are enabled again.
    /// </summary>
    private bool mUnFolding = false;

    //because position tween scripts don't reset parent function values.Need a original TweenPosition's script-parser
    protected TweenPosition CachedTweenPosition
    {
        // The lookup is lazy, so it works even before OnControlStart; while the component is
        // missing, every access retries GetComponent and returns null.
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
    /// Sets the caption colors, then moves each item's show and hide positions one slot down and
    /// destroys item 0's tween object, so the remaining items close the gap it leaves.
    /// </summary>
    protected override void OnControlStart()
    {
        base.OnControlStart();

        CachedTweenPosition = GetComponent<TweenPosition>();

        Color32 color1;
        Color32 color2;

        NGUIControlUitility.ToColor32("fdfbfb", out color1);
        NGUIControlUitility.ToColor32("fbfbfb", out color2);

        // Item 0 takes the second parsed color and items 1 to 3 take the first; the
        // MenuUICaptionColors setter gives EmptyColor to any item at index 4 or above.
        Color[] captions = new Color[]{
            color2,
            color1,
            color1,
            color1
        };

        MenuUICaptionColors = captions;

        // The array is rebuilt from Menu.Items on each read, with null entries wherever an item or
        // its NGUITweenPositionControl is missing.
        var TotalTween = MenuTweenPositionControls;
        NGUITweenPositionControl Tween;
        NGUITweenPositionControl PrevTween;

        int nLen = TotalTween.Length;


        // The loop runs from the last index down, so each item copies its predecessor's positions
        // before the predecessor is overwritten. With four items, item 3 takes item 2's positions,
        // item 2 takes item 1's, and item 1 takes item 0's. A null on either side skips that pair
        // and leaves the later item's positions unchanged.
        for (var i = nLen - 1; i > 0; --i)
        {
            Tween = TotalTween[i - 1];
            PrevTween = TotalTween[i];

            if (Tween == null || PrevTween == null)
            {
                continue;
            }

            PrevTween.HidePosition = Tween.HidePosition;
            PrevTween.ShowPosition = Tween.ShowPosition;
        }

        // Item 0's positions now belong to item 1, so its GameObject is removed; Unity defers
        // Destroy to the end of the frame, and after that the item reads as null in Menu.Items.
        Tween = TotalTween[0];

        if (Tween != null)
        {
            Destroy(Tween.gameObject);
        }
    }

    /// <summary>
    /// Plays the panel tween forward and resets the mode to undefined and the level to -1, so the
    /// next click starts with no selection: at level -1, neither item 1 nor item 2 counts as a mode
    /// change.
    /// </summary>
    public override void Show()
    {
        if (CachedTweenPosition != null)
        {
            CachedTweenPosition.duration = m_TweenDuration;
            CachedTweenPosition.Play(true);
        }

        GameModeID = iOSUIK2MainPageUIManager.EGameModeID.undefined;
        GameLevel = -1;

        if (K2MainUIManager)
        {
            K2MainUIManager.ShowPCViewer();
        }
    }

    /// <summary>
    /// Returns early while a fold is pending; the fold's completion in OnControlUpdate snaps the
    /// panel away instead.
    /// </summary>
    public override void Hide()
    {
        if (mFolding)
        {
            return;
        }

        if (CachedTweenPosition != null)
        {
            CachedTweenPosition.duration = m_TweenDuration;
            CachedTweenPosition.Play(false);
        }
    }

    /// <summary>
    /// Folds the items before handing control to the parent, then clears the mode and level; the
    /// panel itself is snapped hidden only after the fold time has passed.
    /// </summary>
    public override void ToParent()
    {
        Fold();

        base.ToParent();

        GameModeID = iOSUIK2MainPageUIManager.EGameModeID.undefined;
        GameLevel = -1;
    }

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        // The fold has finished, so the panel is snapped hidden with zero duration, the fold
        // button is shown and the buttons are enabled. Example: Fold at Time.time 10 with duration
        // 0.5 sets the deadline to 10.5, so this runs on the first frame after 10.5.
        if (mFolding && Time.time > mFoldingTime)
        {
            mFolding = false;

            if (CachedTweenPosition)
            {
                CachedTweenPosition.duration = 0.0f;
                CachedTweenPosition.Play(false);
            }

            if (FoldHideButton)
            {
                NGUITools.SetActive(FoldHideButton, true);
            }

            EnableButtons(true);
        }

        // The unfold has finished; only the buttons need enabling, because UnFold already snapped
        // the panel onto the screen when it started.
        if (mUnFolding && Time.time > mFoldingTime)
        {
            mUnFolding = false;
            EnableButtons(true);
        }
    }

    /// <summary>
    /// Sends each item to its hide position and blocks clicks until the tween time has passed; null
    /// entries, such as item 0 after OnControlStart, are skipped.
    /// </summary>
    public void Fold()
    {
        NGUITweenPositionControl[] _Tweens = MenuTweenPositionControls;
        foreach (NGUITweenPositionControl tween in _Tweens)
        {
            if (tween == null)
            {
                continue;
            }

            tween.DurationTime = m_TweenDuration;
            tween.Hide();
        }

        EnableButtons(false);
        // Completion is detected by polling in OnControlUpdate, not by a tween callback.
        mFoldingTime = Time.time + m_TweenDuration;
        mFolding = true;
    }

    /// <summary>
    /// Snaps the panel on screen at once, then slides the items in; the buttons stay disabled and
    /// the fold button stays hidden until m_TweenDuration has passed.
    /// </summary>
    public void UnFold()
    {
        if (CachedTweenPosition)
        {
            CachedTweenPosition.duration = 0.0f;
            CachedTweenPosition.Play(true);
        }

        NGUITweenPositionControl[] _Tweens = MenuTweenPositionControls;
        foreach (NGUITweenPositionControl tween in _Tweens)
        {
            if (tween == null)
            {
                continue;
            }

            tween.DurationTime = m_TweenDuration;
            tween.Show();
        }

        EnableButtons(false);
        mFoldingTime = Time.time + m_TweenDuration;
        mUnFolding = true;

        if (FoldHideButton)
        {
            NGUITools.SetActive(FoldHideButton, false);
        }
    }

    /// <summary>
    /// Only four flags are passed in, so the MenuClickEnables setter turns off the collider of any
    /// item at index 4 or above. The title label's collider follows the same flag.
    /// </summary>
    private void EnableButtons(bool bEnable)
    {
        MenuClickEnables = new bool[] { bEnable, bEnable, bEnable, bEnable };

        if (TitleLabel)
        {
            BoxCollider bc = TitleLabel.gameObject.GetComponent<BoxCollider>();
            if (bc)
            {
                bc.enabled = bEnable;
            }
        }
    }

    /// <summary>
    /// Id 0 opens the continue window, ids 1 and 2 open the level menu at level 1 or 2, and id 3
    /// opens the challenge screen. Ids rejected by IsValid do nothing, and so do ids above 3,
    /// because the switch has no default.
    /// </summary>
    public override void OnMenuItemClick(Int32 id)
    {
        if (!IsValid(id))
        {
            return;
        }

        Boolean bModeChanged = false;

        switch (id)
        {
            case 0:
                {
                    // If the manager or its continue window is missing, the click is ignored and
                    // the mode and level are left as they were.
                    if (K2MainUIManager && K2MainUIManager.ContinueGameWindow)
                    {
                        K2MainUIManager.ContinueGameWindow.ParentControl = this;

                        if (LevelMenuManager != null)
                        {
                            LevelMenuManager.Hide();
                        }

                        if (ChallengeModeManager != null)
                        {
                            ChallengeModeManager.Hide();
                        }

                        Hide();

                        K2MainUIManager.ContinueGameWindow.Show();

                        // Clearing the level to -1 means the next item 1 or item 2 click calls
                        // Show rather than SwapLevel.
                        GameModeID = iOSUIK2MainPageUIManager.EGameModeID.undefined;
                        GameLevel = -1;

                        K2MainUIManager.ActiveControl = K2MainUIManager.ContinueGameWindow;
                    }
                }
                break;
            case 1:
                {
                    bModeChanged = false;

                    // GameLevel must be read before it is overwritten below. Example: a level of 2
                    // followed by a click on item 1 sets bModeChanged, so the open level menu is
                    // swapped; a level of -1 or 1 leads to Show instead.
                    if (GameLevel == 2)
                    {
                        bModeChanged = true;
                    }

                    // Items 1 and 2 both use NormalMode; only GameLevel 1 or 2 tells them apart.
                    GameModeID = iOSUIK2MainPageUIManager.EGameModeID.NormalMode;
                    GameLevel = 1;

                    if (ChallengeModeManager != null)
                    {
                        ChallengeModeManager.Hide();
                    }

                    Debug.Log("Normal Mode");

                    // Without LevelMenuManager, the mode and level are still written, but this
                    // menu stays visible and ActiveControl does not change.
                    if (LevelMenuManager != null)
                    {
                        LevelMenuManager.ParentControl = this;

                        if (bModeChanged)
                        {
                            LevelMenuManager.SwapLevel();
                        }
                        else
                        {
                            LevelMenuManager.Show();
                        }

                        // Has no effect while a fold is still pending.
                        Hide();

                        if (K2MainUIManager)
                        {
                            K2MainUIManager.ActiveControl = LevelMenuManager;
                        }
                    }
                }
                break;
            case 2:
                {
                    bModeChanged = false;

                    // Mirror of item 1: coming from level 1 counts as a change, so the open level
                    // menu is swapped to level 2.
                    if (GameLevel == 1)
                    {
                        bModeChanged = true;
                    }

                    GameModeID = iOSUIK2MainPageUIManager.EGameModeID.NormalMode;
                    GameLevel = 2;

                    Debug.Log("Hero Mode");

                    if (ChallengeModeManager != null)
                    {
                        ChallengeModeManager.Hide();
                    }

                    if (LevelMenuManager != null)
                    {
                        LevelMenuManager.ParentControl = this;

                        if (bModeChanged)
                        {
                            LevelMenuManager.SwapLevel();
                        }
                        else
                        {
                            LevelMenuManager.Show();
                        }

                        Hide();

                        if (K2MainUIManager)
                        {
                            K2MainUIManager.ActiveControl = LevelMenuManager;
                        }
                    }
                }
                break;
            case 3:
                {
                    // The mode becomes ChallengeMode only if ChallengeModeManager exists;
                    // otherwise only the level menu is hidden and the mode stays as it was.
                    Debug.Log("Challenge mode");

                    if (LevelMenuManager != null)
                    {
                        LevelMenuManager.Hide();
                    }

                    if (ChallengeModeManager != null)
                    {
                        ChallengeModeManager.ParentControl = this;
                        ChallengeModeManager.Show();

                        Hide();

                        GameModeID = iOSUIK2MainPageUIManager.EGameModeID.ChallengeMode;
                        GameLevel = -1;

                        if (K2MainUIManager)
                        {
                            K2MainUIManager.ActiveControl = ChallengeModeManager;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Without K2MainUIManager, the getter reports undefined and the setter drops the value.
    /// </summary>
    public iOSUIK2MainPageUIManager.EGameModeID GameModeID
    {
        get
        {
            if (K2MainUIManager)
            {
                return K2MainUIManager.GameModeID;
            }

            return iOSUIK2MainPageUIManager.EGameModeID.undefined;
        }
        set
        {
            if (K2MainUIManager)
            {
                K2MainUIManager.GameModeID = value;
            }
        }
    }

    /// <summary>
    /// -1 means no level is chosen, and items 1 and 2 set 1 and 2. Without K2MainUIManager, reads
    /// return -1 and writes are lost.
    /// </summary>
    public Int32 GameLevel
    {
        get
        {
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

    /// <summary>
    /// Indexes Menu.Items up to MenuItemCount, so Menu.Items must hold at least that many entries;
    /// returns null when the count is zero or less.
    /// </summary>
    public NGUITweenPositionControl[] MenuTweenPositionControls
    {
        get
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return null;
            }

            NGUITweenPositionControl[] TweenControls = new NGUITweenPositionControl[nLen];

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    TweenControls[i] = null;
                }
                else
                {

                    var Temp = ObjTemp.GetComponent<NGUITweenPositionControl>();

                    if (Temp)
                    {
                        TweenControls[i] = Temp;
                    }
                    else
                    {
                        TweenControls[i] = null;
                    }
                }
            }

            return TweenControls;
        }
    }

    /// <summary>
    /// Reads give null for a missing item and an empty string for an item without a label, so the
    /// two cases can be told apart.
    /// </summary>
    public String[] MenuUICaptions
    {
        get
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return null;
            }

            String[] Captions = new String[nLen];

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    Captions[i] = null;
                }
                else
                {
                    var LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();

                    if (LabelTemp)
                    {
                        Captions[i] = LabelTemp.text;
                    }
                    else
                    {
                        Captions[i] = String.Empty;
                    }
                }
            }

            return Captions;
        }
        // Labels beyond the end of value, or all labels when value is null, get empty text;
        // missing items are skipped.
        set
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return;
            }

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    continue;
                }

                var LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();

                if (LabelTemp)
                {
                    if (value == null || value.Length <= i)
                    {
                        LabelTemp.text = String.Empty;
                    }
                    else
                    {
                        LabelTemp.text = value[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads return EmptyColor both for missing items and for items without a label, so these two
    /// cases cannot be told apart.
    /// </summary>
    protected Color[] MenuUICaptionColors
    {
        get
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return null;
            }

            Color[] Colors = new Color[nLen];

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    Colors[i] = NGUIControlUitility.EmptyColor;
                }
                else
                {
                    var LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();

                    if (LabelTemp)
                    {
                        Colors[i] = LabelTemp.color;
                    }
                    else
                    {
                        Colors[i] = NGUIControlUitility.EmptyColor;
                    }
                }
            }

            return Colors;
        }
        // Labels beyond the end of value, or all labels when value is null, get EmptyColor.
        set
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return;
            }

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    continue;
                }

                var LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();
                if (LabelTemp)
                {
                    if (value == null || value.Length <= i)
                    {
                        LabelTemp.color = NGUIControlUitility.EmptyColor;
                    }
                    else
                    {
                        LabelTemp.color = value[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clickability is read from each item's BoxCollider; a missing item or a missing collider
    /// reads as false.
    /// </summary>
    protected Boolean[] MenuClickEnables
    {
        get
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return null;
            }

            Boolean[] Enables = new Boolean[nLen];

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    Enables[i] = false;
                }
                else
                {
                    var LabelTemp = ObjTemp.GetComponent<BoxCollider>();

                    if (LabelTemp)
                    {
                        Enables[i] = LabelTemp.enabled;
                    }
                    else
                    {
                        Enables[i] = false;
                    }
                }
            }

            return Enables;
        }
        // A null or short array disables the remaining colliders instead of leaving them as they
        // were.
        set
        {
            Int32 nLen = MenuItemCount;

            if (nLen <= 0)
            {
                return;
            }

            for (Int32 i = 0; i < nLen; ++i)
            {
                GameObject ObjTemp = Menu.Items[i];

                if (ObjTemp == null)
                {
                    continue;
                }

                var LabelTemp = ObjTemp.GetComponent<BoxCollider>();

                if (LabelTemp)
                {
                    if (value == null || value.Length <= i)
                    {
                        LabelTemp.enabled = false;
                    }
                    else
                    {
                        LabelTemp.enabled = value[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skips all work when the language is unchanged. ControlLanguage is recorded before the cast,
    /// so a localization that is not K2UIControlLocalization still marks the language as handled,
    /// without changing any text.
    /// </summary>
    public override void OnLocalization(NGUIControlLocalization localization)
    {
        if (localization.CurrentLanguage == ControlLanguage)
        {
            return;
        }

        ControlLanguage = localization.CurrentLanguage;

        K2UIControlLocalization LocalizationNow = localization as K2UIControlLocalization;

        if (LocalizationNow == null)
        {
            return;
        }


        // Captions follow the item ids, so index 2 (item 2) gets 20104 and index 3 (challenge)
        // gets 20103; any fifth item gets empty text from the setter.
        String[] Captions = new String[4]
        {
            LocalizationNow.GetUICaption(20101),
            LocalizationNow.GetUICaption(20102),
            LocalizationNow.GetUICaption(20104),
            LocalizationNow.GetUICaption(20103),
        };

        if (TitleLabel)
        {
            TitleLabel.text = LocalizationNow.GetUICaption(20100);
        }

        MenuUICaptions = Captions;
    }
}

//主選單的遊戲資訊
public class iOSUIPlayerStatic : NGUIVisibleControlBase
{
    #region Fields

    //---------------------
    //玩家$金钱
    public UILabel CoinLabel;

    //---------------------
    //玩家$幣
    public UILabel DiamondLabel;

    //---------------------
    // 关卡标签
    public UILabel LevelLabel;

    //---------------------
    //玩家$名聲
    public UILabel FameLabel;

    //---------------------
    //登入奖励
    public UISprite LoginRewardButton;
    /// <summary>
    /// Decided once in OnControlStart and set nowhere else in this class; while it is false,
    /// OnControlUpdate keeps flashing LoginRewardButton.
    /// </summary>
    private Boolean m_bLoginRewardReceived;
    /// <summary>
    /// Seconds since the flash cycle last restarted; it advances only while the button is flashing.
    /// </summary>
    private float fLoginRewardTimer = 0;
    /// <summary>
    /// Half of the flash cycle, in seconds.
    /// </summary>
    public float fLoginRewardTime = 0.25f;


    protected TweenPosition m_TweenPosition;

    /// <summary>
    /// Assigned only from ParentControl in OnControlStart. It stays null if the parent is not an
    /// iOSUIK2MainPageUIManager; Refresh then leaves the labels untouched and the back button does
    /// nothing.
    /// </summary>
    private iOSUIK2MainPageUIManager K2MainUIManager;

    #endregion

    #region Properties

    //because position tween scripts don't reset parent function values.Need a original TweenPosition's script-parser
    protected TweenPosition CachedTweenPosition
    {
        // The lookup is lazy and retried while the component is missing, so Show and Hide simply
        // skip tweening on an object without a TweenPosition.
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

    #endregion

    #region Methods
    /// <summary>
    /// The manager is resolved first because Refresh, called at the end, reads the player from it.
    /// </summary>
    protected override void OnControlStart()
    {
        if (ParentControl)
        {


            K2MainUIManager = ParentControl as iOSUIK2MainPageUIManager;
        }

        CachedTweenPosition = GetComponent<TweenPosition>();



        // The panel flashes only if some reward was unclaimed at start; this value holds for the
        // panel's whole life.
        m_bLoginRewardReceived = !(CommonData.m_pLoginRewardTable.IsAnyLoginRewardNotReceived());

        // The Vector2 becomes a Vector3 with z set to 0; all three currency labels get the same 18
        // by 18 scale and white text.
        if (CoinLabel)
        {
            CoinLabel.cachedTransform.localScale = new Vector2(18, 18);

            //设定文字颜色 041101
            CoinLabel.color = Color.white;


        }

        if (FameLabel)
        {
            FameLabel.cachedTransform.localScale = new Vector2(18, 18);
            //设定文字颜色 041101
            FameLabel.color = Color.white;
        }

        if (DiamondLabel)
        {
            DiamondLabel.cachedTransform.localScale = new Vector2(18, 18);
            //设定文字颜色 041101
            DiamondLabel.color = Color.white;
        }

        Refresh();
    }

    /// <summary>
    /// Drops the label references after base cleanup; later Refresh calls then skip them through
    /// the null checks in the setters.
    /// </summary>
    protected override void OnControlDespose()
    {
        base.OnControlDespose();

        CoinLabel = null;
        FameLabel = null;
        DiamondLabel = null;
        LevelLabel = null;
    }

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        // Nothing animates once the reward is received, or when no button is assigned.
        if (!m_bLoginRewardReceived)
        {
            if (LoginRewardButton != null)
            {
                fLoginRewardTimer += Time.deltaTime;
                // With fLoginRewardTime 0.25, the timer passing 0.25 switches to the second
                // sprite, and passing 0.5 switches back to the first and restarts; each sprite
                // stays for about a quarter second.
                if (fLoginRewardTimer > fLoginRewardTime * 2)
                {
                    // MakePixelPerfect is called after each sprite change so the sprite takes on
                    // the new image's size.
                    LoginRewardButton.spriteName = "k2_03_0219_p1";
                    LoginRewardButton.MakePixelPerfect();
                    fLoginRewardTimer = 0;
                }
                else if (fLoginRewardTimer > fLoginRewardTime)
                {
                    LoginRewardButton.spriteName = "k2_03_0219_p2";
                    LoginRewardButton.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Values are refreshed before the panel slides in, so it never appears with stale numbers.
    /// </summary>
    public override void Show()
    {
        Refresh();

        if (CachedTweenPosition)
        {
            CachedTweenPosition.Play(true);
        }
    }

    /// <summary>
    /// Unlike the play mode menu, this panel does not set a duration here; the tween keeps whatever
    /// duration it has.
    /// </summary>
    public override void Hide()
    {
        if (CachedTweenPosition)
        {
            CachedTweenPosition.Play(false);
        }
    }

    /// <summary>
    /// First returns the current screen to its parent; then, if the login reward popup is open,
    /// closes it and clears LoginRewardMode.
    /// </summary>
    public void OnBackButtonClick()
    {
        if (K2MainUIManager)
        {
            K2MainUIManager.CurrentToParent();
        }
        if (K2MainUIManager && K2MainUIManager.LoginRewardMode == true)
        {
            CUILoginReward.Close();
            _CloseLoginReward();
        }
    }

    /// <summary>
    /// Uses K2MainUIManager without a null check, so it needs the manager to be set. Opens the
    /// popup only when not already open; if the play mode menu is active, it is folded back to its
    /// parent first.
    /// </summary>
    public void OpenLoginReward()
    {
        if (K2MainUIManager.LoginRewardMode == false)
        {
            if (K2MainUIManager.ActiveControl == K2MainUIManager.PlayModeMenu)
            {
                K2MainUIManager.PlayModeMenu.ToParent();
            }

            K2MainUIManager.LoginRewardMode = true;
            // _CloseLoginReward is passed as the popup's callback so that LoginRewardMode is
            // cleared when the popup closes.
            CUILoginReward.PopUp(K2MainUIManager.m_PC, _CloseLoginReward, false);
        }
    }
    /// <summary>
    /// Passed to the popup as its callback and also called from OnBackButtonClick; it too needs
    /// K2MainUIManager to be set.
    /// </summary>
    void _CloseLoginReward()
    {
        if (K2MainUIManager.LoginRewardMode == true)
        {
            K2MainUIManager.LoginRewardMode = false;
        }
    }
    /// <summary>
    /// Calls MPlayerPrefab.CheckInit before reading the player. Coin shows Silver, Fame shows
    /// FriendPoint and Diamond shows Money, so the property names do not match the player fields.
    /// </summary>
    public void Refresh()
    {
        MPlayerPrefab.CheckInit();

        if (K2MainUIManager)
        {
            var PC = K2MainUIManager.m_PC;

            if (PC)
            {
                Coin = PC.Silver;
                Fame = PC.FriendPoint;
                Diamond = PC.Money;

                Level = PC.LV;
            }
        }
    }

    /// <summary>
    /// Only records the new language; this panel sets no localized text.
    /// </summary>
    public override void OnLocalization(NGUIControlLocalization localization)
    {
        if (localization.CurrentLanguage == ControlLanguage)
        {
            return;
        }

        ControlLanguage = localization.CurrentLanguage;

        K2UIControlLocalization LocalizationNow = localization as K2UIControlLocalization;

        if (LocalizationNow == null)
        {
            return;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Write-only; the value is printed into CoinLabel, and nothing happens if the label is
    /// missing.
    /// </summary>
    protected Int32 Coin
    {
        set
        {
            //金钱标签
            if (CoinLabel)
            {
                CoinLabel.text = value.ToString();
            }
        }
    }

    /// <summary>
    /// Write-only like Coin, and the same holds for Diamond and Level below.
    /// </summary>
    protected Int32 Fame
    {
        set
        {
            //名声标签
            if (FameLabel)
            {
                FameLabel.text = value.ToString();
            }
        }
    }

    protected Int32 Diamond
    {
        set
        {
            //钻石标签
            if (DiamondLabel)
            {
                DiamondLabel.text = value.ToString();
            }
        }
    }

    protected Int32 Level
    {
        set
        {
            //关卡标签
            if (LevelLabel)
            {
                LevelLabel.text = value.ToString();
            }
        }
    }
    #endregion
}
