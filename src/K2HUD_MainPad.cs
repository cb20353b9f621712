/*
 * Connects the orange, dodge and blue pad buttons and three item side buttons to
 * K2HUD_Main.MainPlayer and MainControl. On each control update, gauges and cooldowns are read
 * from the player, turned into 0–1 energies and passed through clamping setters to the buttons.
 * When the player's mode changes, every pad button's icon set switches between human and robot. A
 * click runs its action only when the energy is exactly full; otherwise orange and blue slide out
 * an item button, and using an item with a count of zero opens the shop. Init has to run first so
 * item and icon IDs are loaded before the stats sync applies icons.
 */
using UnityEngine;

/// <summary>
/// 主畫面的操作按鍵面板。
/// </summary>
public class K2HUD_MainPad : NGUIControlBase
{
    // 需指定
    public K2HUD_MainPadButton OrangePadButton;
    /// <summary>
    /// While true, OnBLUEClick ignores the click before any cooldown check; the robot flag below
    /// does the same for OnORANGEClick.
    /// </summary>
    private bool m_bSkillBtnPromptMode;
    public K2HUD_MainPadButton DodgePadButton;
    public K2HUD_MainPadButton BluePadButton;
    private bool m_bRobotBtnPromptMode;
    public K2HUD_MainPadExtendButton OrangePadExtButton;
    public K2HUD_MainPadExtendButton BluePadExtButton;
    public K2HUD_MainPadExtendButton RedPadExtButton;
    /// <summary>
    /// Clamped copies of what was last pushed to the buttons; any value below exactly 1 makes the
    /// matching IsCD property true.
    /// </summary>
    private float m_fOrangeEnergy;
    private float m_fDodgeEnergy;
    private float m_fBlueEnergy;
    // 圖標的套件位置
    public string IconResourcePath = "NGUI/UI Atlas/Icons/";
    // 全部的套件名稱
    public string[] HumanIconAtlasNames = { "RobotIcon", "SkillIcon", "SkillIcon" };
    /// <summary>
    /// Each index pairs with the same index in the name array above (0 orange, 1 dodge, 2 blue);
    /// the second atlas is the one a button swaps to while its icon is grayscale. Both names are
    /// appended to IconResourcePath before loading.
    /// </summary>
    public string[] HumanIconGSAtlasNames = { "RobotIconGS", "SkillIconGS", "SkillIconGS" };
    /// <summary>
    /// Robot-mode atlas names, in the same index order as the human arrays.
    /// </summary>
    public string[] RobotIconAtlasNames = { "SkillIcon", "SkillIcon", "SkillIcon" };
    public string[] RobotIconGSAtlasNames = { "SkillIconGS", "SkillIconGS", "SkillIconGS" };

    public enum UIPadMode
    {
        /// <summary>
        /// undefined is the start value and what MainPC_UIPadMode reports with no player or a
        /// player in neither mode; setting it changes no icons.
        /// </summary>
        undefined = -1,
        Human = 0,
        Robot,
    }

    // 這邊是圖標的ID
    private string[] m_sHumanIconIDs = new string[3];
    /// <summary>
    /// Sprite names per pad button, like the human array above: 0 orange, 1 dodge, 2 blue.
    /// _LoadIconIDs fills them and a mode switch applies them.
    /// </summary>
    private string[] m_sRobotIconIDs = new string[3];
    // 這邊是道具們的ID
    private int[] m_ItemIDs = new int[3];
    /// <summary>
    /// Starts as undefined, so the first sync with a player in human or robot mode differs from it
    /// and applies that mode's icons.
    /// </summary>
    private UIPadMode m_UIPadMode = UIPadMode.undefined;

    #region UNITY
    void Awake()
    {
        ControlUpdateEnabled = false;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
    #region EVENTS
    private void _PerformAttack()
    {
        if (K2HUD_Main.MainControl)
            K2HUD_Main.MainControl.DoAttack();
    }
    private void _PerformOrange()
    {
        if (K2HUD_Main.MainControl)
            K2HUD_Main.MainControl.PressRobotButton();
    }
    /// <summary>
    /// Repeats the check made by OnDODGEClick, so a direct call also does nothing while dodge is
    /// cooling down.
    /// </summary>
    private void _PerformDodge()
    {
        if (DodgeIsCD)
            return;
        if (K2HUD_Main.MainControl)
            K2HUD_Main.MainControl.DoDodge();
    }
    private void _PerformBlue()
    {
        if (BlueIsCD)
            return;

        if (K2HUD_Main.MainControl)
            K2HUD_Main.MainControl.DoSkill();
    }
    private void _OnOrangeItemUse()
    {
        if (K2HUD_Main.MainControl)
        {
            // Counts the equipped change-gauge item. With none left, the shop opens instead
            // (argument 2 here, 1 for blue, 0 for red) and nothing is consumed.
            int iCount = K2HUD_Main.MainPlayer.GetItemCount(K2HUD_Main.MainPlayer.GetEquipChangeGaugeItem());
            if (iCount == 0)
            {
                K2HUD_Main.Instance.OpenShop(2);
                return;
            }

            K2HUD_Main.MainControl.DoUseRobotItem();

            // Reads the count again after use so the side button's label shows the new total, then
            // slides the side button away.
            OrangeItemCount = K2HUD_Main.MainPlayer.GetItemCount(K2HUD_Main.MainPlayer.GetEquipChangeGaugeItem());

            if (OrangePadExtButton)
            {
                OrangePadExtButton.Hide();
            }
        }
    }
    private void _OnBlueItemUse()
    {
        if (K2HUD_Main.MainControl)
        {
            int iCount = K2HUD_Main.MainPlayer.GetItemCount(K2HUD_Main.MainPlayer.GetEquipSkillGaugeItem());
            if (iCount == 0)
            {
                K2HUD_Main.Instance.OpenShop(1);
                return;
            }

            K2HUD_Main.MainControl.DoUseSkillItem();

            BlueItemCount = K2HUD_Main.MainPlayer.GetItemCount(K2HUD_Main.MainPlayer.GetEquipSkillGaugeItem());

            if (BluePadExtButton)
            {
                BluePadExtButton.Hide();
            }
        }
    }
    public void _OnRedItemUse()
    {
        if (K2HUD_Main.MainControl)
        {
            // Same flow as the orange and blue handlers, except the red side button is not hidden
            // after use.
            int iCount = K2HUD_Main.MainPlayer.GetItemCount(K2HUD_Main.MainPlayer.GetEquipHealthItem());
            if (iCount == 0)
            {
                K2HUD_Main.Instance.OpenShop(0);
                return;
            }

            K2HUD_Main.MainControl.DoUseHealthItem();

            RedItemCount = K2HUD_Main.MainPlayer.GetItemCount(K2HUD_Main.MainPlayer.GetEquipHealthItem());
        }
    }
    # endregion
    #region SETTERS
    /// <summary>
    /// bRed toggles the red item side button because there is no red main button.
    /// SetActiveRecursively also switches child objects.
    /// </summary>
    public void ActiveButton(bool bBlue, bool bOrange, bool bDodge, bool bRed)
    {
        if (BluePadButton)
            BluePadButton.gameObject.SetActiveRecursively(bBlue);
        if (OrangePadButton)
            OrangePadButton.gameObject.SetActiveRecursively(bOrange);
        if (DodgePadButton)
            DodgePadButton.gameObject.SetActiveRecursively(bDodge);
        if (RedPadExtButton)
            RedPadExtButton.gameObject.SetActiveRecursively(bRed);
    }

    public void OnATTACKClick()
    {
        _PerformAttack();
    }
    /// <summary>
    /// Order matters: prompt mode blocks everything, then a gauge below full reveals the orange
    /// item button for a refill instead of acting, and only a full gauge runs the action.
    /// </summary>
    public void OnORANGEClick()
    {
        if (m_bRobotBtnPromptMode)
            return;

        if (OrangeIsCD)
        {
            _ShowOrangeItemButton();
            return;
        }

        _PerformOrange();
    }
    public void OnDODGEClick()
    {
        if (DodgeIsCD)
            return;

        _PerformDodge();
    }
    public void OnBLUEClick()
    {
        if (m_bSkillBtnPromptMode)
            return;

        if (BlueIsCD)
        {
            _ShowBlueItemButton();
            return;
        }

        _PerformBlue();
    }
    /// <summary>
    /// Item refills act only while the gauge is still below full. Once the gauge is full, a click
    /// on the item button does nothing.
    /// </summary>
    public void On_ORANGEITEM_Use()
    {
        if (!OrangeIsCD)
            return;
        _OnOrangeItemUse();
    }
    public void On_BLUEITEM_Use()
    {
        if (!BlueIsCD)
            return;
        _OnBlueItemUse();
    }
    /// <summary>
    /// The red item has no gauge condition and is always forwarded.
    /// </summary>
    public void On_REDITEM_Use()
    {
        _OnRedItemUse();
    }

    private void _ShowOrangeItemButton()
    {
        if (OrangePadExtButton)
        {
            OrangePadExtButton.Show();
        }
    }
    private void _ShowBlueItemButton()
    {
        if (BluePadExtButton)
        {
            BluePadExtButton.Show();
        }
    }

    #endregion

    #region GETTERS
    public float OrangeEnergy
    {
        get { return m_fOrangeEnergy; }
        set
        {
            // Clamps to 0–1, then pulls anything strictly between 0.9 and 1 down to 0.9. For
            // example, 0.95 becomes 0.9, 1.0 stays 1.0 and 0.5 stays 0.5. Only an exact 1 clears
            // OrangeIsCD.
            float fValue = value;
            if (fValue < 0.0f)
                fValue = 0.0f;
            if (fValue > 1.0F)
                fValue = 1.0f;
            // 跟加速衝刺衝突
            if (fValue > 0.9f && fValue < 1.0f)
                fValue = 0.9f;
            m_fOrangeEnergy = fValue;

            if (OrangePadButton)
                OrangePadButton.Energy = m_fOrangeEnergy;
        }
    }
    public float DodgeEnergy
    {
        get { return m_fDodgeEnergy; }
        set
        {
            // Clamped to 0–1 only; unlike orange and blue, 0.95 stays 0.95.
            float fValue = value;
            if (fValue < 0.0f)
                fValue = 0.0f;
            if (fValue > 1.0f)
                fValue = 1.0f;
            m_fDodgeEnergy = fValue;

            if (DodgePadButton)
                DodgePadButton.Energy = m_fDodgeEnergy;
        }
    }
    public float BlueEnergy
    {
        get { return m_fBlueEnergy; }
        set
        {
            // Same clamp and 0.9 cap as OrangeEnergy.
            float fValue = value;
            if (fValue < 0.0f)
                fValue = 0.0f;
            if (fValue > 1.0f)
                fValue = 1.0f;

            // 跟加速衝刺衝突
            if (fValue > 0.9f && fValue < 1.0f)
                fValue = 0.9f;

            m_fBlueEnergy = fValue;

            if (BluePadButton)
                BluePadButton.Energy = m_fBlueEnergy;
        }
    }

    /// <summary>
    /// Cooldown means below exactly 1.0. Because of the setters' caps, orange and blue go from at
    /// most 0.9 straight to 1.
    /// </summary>
    public bool OrangeIsCD { get { return m_fOrangeEnergy < 1.0f; } }
    public bool DodgeIsCD { get { return m_fDodgeEnergy < 1.0f; } }
    public bool BlueIsCD { get { return m_fBlueEnergy < 1.0f; } }

    /// <summary>
    /// Write-only pass-throughs to the side buttons; with no button assigned, the value is dropped.
    /// </summary>
    public string OrangeItemIconID { set { if (OrangePadExtButton) OrangePadExtButton.IconID = value; } }
    public int OrangeItemCount { set { if (OrangePadExtButton) OrangePadExtButton.ItemCount = value; } }
    public string BlueItemIconID { set { if (BluePadExtButton) BluePadExtButton.IconID = value; } }
    public int BlueItemCount { set { if (BluePadExtButton) BluePadExtButton.ItemCount = value; } }
    public string RedItemIconID { set { if (RedPadExtButton) RedPadExtButton.IconID = value; } }
    public int RedItemCount { set { if (RedPadExtButton) RedPadExtButton.ItemCount = value; } }

    public UIPadMode CurrentPadMode
    {
        get { return m_UIPadMode; }
        set
        {
            // The switch runs only on a real change. The field is written after the switch, so
            // inside _ToHumanMode and _ToRobotMode CurrentPadMode still reports the previous mode
            // and their own equal-mode guard does not trip. undefined matches no case and leaves
            // icons as they are, but it is still stored.
            if (m_UIPadMode != value)
            {
                switch (value)
                {
                    case UIPadMode.Human:
                        _ToHumanMode();
                        break;
                    case UIPadMode.Robot:
                        _ToRobotMode();
                        break;
                }
            }
            m_UIPadMode = value;
        }
    }
    #endregion

    #region MEMBER METHODS
    /// <summary>
    /// Callers other than the K2HUD_Main singleton are ignored. Icon IDs must be loaded before
    /// _UpdatePadStats, because that sync can switch mode and apply them. The orange and blue side
    /// buttons start hidden, while the red one is made clickable.
    /// </summary>
    public void Init(K2HUD_Main _ParentControll)
    {
        if (_ParentControll != K2HUD_Main.Instance)
            return;
        _LoadHUDDatas();
        _RefreshItems();
        if (OrangePadExtButton)
        {
            OrangePadExtButton.Hide();
        }
        if (BluePadExtButton)
        {
            BluePadExtButton.Hide();
        }
        if (RedPadExtButton)
        {
            RedPadExtButton.collider.enabled = true;
        }
        _UpdatePadStats();
    }

    /// <summary>
    /// Reloads only item IDs and the side buttons' counts and icons; pad-button icon IDs stay as
    /// Init loaded them.
    /// </summary>
    public void UpdateItems(K2HUD_Main _ParentControll)
    {
        if (_ParentControll != K2HUD_Main.Instance)
            return;
        _LoadItemIDs();
        _RefreshItems();
    }

    /// <summary>
    /// Each control update syncs energies and mode from the player. It also re-enables the red side
    /// button's collider, which the side button itself turns off at start and whenever it is shown.
    /// </summary>
    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();
        _UpdatePadStats();

        if (RedPadExtButton)
        {
            RedPadExtButton.collider.enabled = true;
        }
    }
    #endregion

    #region PRIVATE METHODS
    private void _LoadHUDDatas()
    {
        _LoadItemIDs();
        _LoadIconIDs();
    }
    /// <summary>
    /// Index 0 feeds the orange side button, 1 the blue and 2 the red, matching the order
    /// _RefreshItems reads them in.
    /// </summary>
    private void _LoadItemIDs()
    {
        if (!K2HUD_Main.MainPlayer)
            return;

        // 主程式決定
        int iItemID = -1;
        iItemID = K2HUD_Main.MainPlayer.GetEquipChangeGaugeItem();
        m_ItemIDs[0] = iItemID;
        iItemID = K2HUD_Main.MainPlayer.GetEquipSkillGaugeItem();
        m_ItemIDs[1] = iItemID;

        // If the equipped health item is not owned, the best owned health item is chosen and
        // equipped on the player as a side effect of loading.
        if (K2HUD_Main.MainPlayer.HaveItem(K2HUD_Main.MainPlayer.GetEquipHealthItem()))
            iItemID = K2HUD_Main.MainPlayer.GetEquipHealthItem();
        else
        {
            iItemID = K2HUD_Main.MainPlayer.GetHadBestHealthItem();
            K2HUD_Main.MainPlayer.EquipItem(iItemID);
        }
        m_ItemIDs[2] = iItemID;
    }
    private void _LoadIconIDs()
    {
        if (!K2HUD_Main.MainPlayer)
            return;

        // Orange shows the robot head in human mode and weapon skill 2 in robot mode; dodge uses
        // fixed sprite names; blue shows weapon skill 1 or the robot skill.
        m_sHumanIconIDs[0] = K2HUD_Main.MainPlayer.GetRobotHeadIcon();
        m_sRobotIconIDs[0] = K2HUD_Main.MainPlayer.GetCurrentWeaponSkill(2).m_sIcon;
        m_sHumanIconIDs[1] = "icon_hud_p3";
        m_sRobotIconIDs[1] = "icon_hud_p4";
        m_sHumanIconIDs[2] = K2HUD_Main.MainPlayer.GetCurrentWeaponSkill(1).m_sIcon;
        m_sRobotIconIDs[2] = K2HUD_Main.MainPlayer.GetRobotSkill().m_sIcon;
    }
    private void _RefreshItems()
    {
        // Needs MainPlayer to exist, checked the same way as in the loaders above.
        if (!K2HUD_Main.MainPlayer)
            return;
        // Counts are set first, then icons. An ID missing from the item table yields a null icon,
        // which hides the side button's sprite.
        OrangeItemCount = K2HUD_Main.MainPlayer.GetItemCount(m_ItemIDs[0]);
        BlueItemCount = K2HUD_Main.MainPlayer.GetItemCount(m_ItemIDs[1]);
        RedItemCount = K2HUD_Main.MainPlayer.GetItemCount(m_ItemIDs[2]);
        OrangeItemIconID = _GetItemIconID(m_ItemIDs[0]);
        BlueItemIconID = _GetItemIconID(m_ItemIDs[1]);
        RedItemIconID = _GetItemIconID(m_ItemIDs[2]);
    }
    private string _GetItemIconID(int item_id)
    {
        // Checks the key first, so an unknown ID returns null instead of failing the dictionary
        // lookup.
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
            return CommonData.m_pItemTable.m_mapEntry[item_id].m_sIcon;
        return null;
    }

    /// <summary>
    /// Each button gets its human atlases and then its icon. If a button's atlases are not loaded
    /// (IsReady false), the method returns and later buttons keep their previous icons, while the
    /// setter still records the new mode.
    /// </summary>
    private void _ToHumanMode()
    {
        if (CurrentPadMode == UIPadMode.Human)
            return;
        if (OrangePadButton)
        {
            OrangePadButton.SetIconAtlas(IconResourcePath + HumanIconAtlasNames[0], IconResourcePath + HumanIconGSAtlasNames[0]);
            if (!OrangePadButton.IsReady)
                return;

            OrangePadButton.IconID = m_sHumanIconIDs[0];
        }

        if (DodgePadButton)
        {
            DodgePadButton.SetIconAtlas(IconResourcePath + HumanIconAtlasNames[1], IconResourcePath + HumanIconGSAtlasNames[1]);
            if (!DodgePadButton.IsReady)
                return;

            DodgePadButton.IconID = m_sHumanIconIDs[1];
        }

        if (BluePadButton)
        {
            BluePadButton.SetIconAtlas(IconResourcePath + HumanIconAtlasNames[2], IconResourcePath + HumanIconGSAtlasNames[2]);
            if (!BluePadButton.IsReady)
                return;

            BluePadButton.IconID = m_sHumanIconIDs[2];
        }
    }

    /// <summary>
    /// Mirror of _ToHumanMode using the robot atlas names and robot icon IDs.
    /// </summary>
    private void _ToRobotMode()
    {
        if (CurrentPadMode == UIPadMode.Robot)
            return;
        if (OrangePadButton)
        {
            OrangePadButton.SetIconAtlas(IconResourcePath + RobotIconAtlasNames[0], IconResourcePath + RobotIconGSAtlasNames[0]);
            if (!OrangePadButton.IsReady)
                return;

            OrangePadButton.IconID = m_sRobotIconIDs[0];
        }

        if (DodgePadButton)
        {
            DodgePadButton.SetIconAtlas(IconResourcePath + RobotIconAtlasNames[1], IconResourcePath + RobotIconGSAtlasNames[1]);
            if (!DodgePadButton.IsReady)
                return;

            DodgePadButton.IconID = m_sRobotIconIDs[1];
        }

        if (BluePadButton)
        {
            BluePadButton.SetIconAtlas(IconResourcePath + RobotIconAtlasNames[2], IconResourcePath + RobotIconGSAtlasNames[2]);
            if (!BluePadButton.IsReady)
                return;

            BluePadButton.IconID = m_sRobotIconIDs[2];
        }
    }

    /// <summary>
    /// Pushes the player's values through the clamping setters, which forward them to the buttons;
    /// the mode is assigned only when it differs.
    /// </summary>
    private void _UpdatePadStats()
    {
        OrangeEnergy = MainPC_Orange;
        DodgeEnergy = MainPC_Dodge;
        BlueEnergy = MainPC_Blue;

        if (CurrentPadMode != MainPC_UIPadMode)
            CurrentPadMode = MainPC_UIPadMode;
    }
    #endregion

    #region PROPERTIES
    private float MainPC_Orange
    {
        get
        {
            if (K2HUD_Main.MainPlayer == null)
                return 0.0f;
            // The float cast makes the division fractional, so a gauge of 30 out of 40 gives 0.75.
            // Values outside 0–1 are clamped later by OrangeEnergy.
            float fValue = (float)K2HUD_Main.MainPlayer.ChangeGauge / K2HUD_Main.MainPlayer.ChangeGaugeMax;
            return fValue;
        }
    }
    private float MainPC_Dodge
    {
        get
        {
            if (K2HUD_Main.MainPlayer == null)
                return 0.0f;
            float fValue = 0.0f;
            if (K2HUD_Main.MainPlayer.IsHumanMode)
            {
                // Turns the cooldown into a fill: a DodgeCD of 0.3 gives 0.7, and 0 gives a full
                // 1.0. A player in neither mode reads as 0.
                fValue = 1.0f - K2HUD_Main.MainPlayer.DodgeCD;
            }
            else if (K2HUD_Main.MainPlayer.IsRobotMode)
            {
                fValue = 1.0f - K2HUD_Main.MainPlayer.RobotDodgeCD;
            }
            return fValue;
        }
    }
    private float MainPC_Blue
    {
        get
        {
            if (K2HUD_Main.MainPlayer == null)
                return 0.0f;
            float fValue = 0.0f;
            if (K2HUD_Main.MainPlayer.IsHumanMode)
            {
                // Human mode uses the skill gauge and robot mode the robot skill gauge; for
                // example, 45 of 60 gives 0.75. A player in neither mode reads as 0.
                fValue = (float)K2HUD_Main.MainPlayer.SkillGauge / K2HUD_Main.MainPlayer.SkillGaugeMax;
            }
            else if (K2HUD_Main.MainPlayer.IsRobotMode)
            {
                fValue = (float)K2HUD_Main.MainPlayer.RobotSkillGauge / K2HUD_Main.MainPlayer.RobotSkillGaugeMax;
            }
            return fValue;
        }
    }
    /// <summary>
    /// Human is checked first; no player, or neither mode flag set, gives undefined.
    /// </summary>
    private UIPadMode MainPC_UIPadMode
    {
        get
        {
            if (K2HUD_Main.MainPlayer)
            {
                if (K2HUD_Main.MainPlayer.IsHumanMode)
                    return UIPadMode.Human;
                else if (K2HUD_Main.MainPlayer.IsRobotMode)
                    return UIPadMode.Robot;
                else
                    return UIPadMode.undefined;
            }
            return UIPadMode.undefined;
        }
    }
    #endregion
}
