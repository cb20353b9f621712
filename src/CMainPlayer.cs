using UnityEngine;
using System.Collections.Generic;

public class CMainPlayer : CPlayer {
    /// <summary>
    /// Five consumable slots. EquipItem writes the slot given by the item's part ID (0 to 3),
    /// CreateNewData fills slots 0 to 2, and SaveData and LoadData store each slot under
    /// "PC_EquipItem" plus its index.
    /// </summary>
    public int[] m_iEquipItem = new int[5];
    public CItemBag m_pItemBag = new CItemBag();
    public AchievementCheck m_AchievementCheck = new AchievementCheck();
    /// <summary>
    /// Only ApplyFriendBonus sets this. It is true when at least one friend was counted at its last
    /// call, whether or not any bonus table threshold was reached.
    /// </summary>
    private bool m_bFriendBonus = false;

    public CMainPlayer() : base() {
    }

    public List<AchievementTableEntry> NewAchievementList {
        // Returns the checker's own list object rather than a copy, as do the two properties
        // below.
        get { return m_AchievementCheck.m_NewAchievementList; }
    }

    public List<QuestTableEntry> NewCompletedQuestList {
        get { return m_AchievementCheck.m_NewCompletedQuestList; }
    }

    public List<LevelTipTableEntry> NewLevelTipList {
        get { return m_AchievementCheck.m_NewLevelTipList; }
    }

    public void ClearAllAchievement() {
        m_AchievementCheck.ClearAllAchievement();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Release();
        MRelease.ClearAllObjectPoint(this);
    }

    public void CreateNewData() {
        //gift
        CMiscEntry gift = CommonData.m_pMiscTable.m_mapEntry[11000];
        // The five IDs in Params[1] to Params[5] of misc entry 11000 each go into the bag once,
        // and the entry must exist or the dictionary lookup throws.
        m_pItemBag.AddItem(gift.m_Params[1], 1); m_pItemBag.AddItem(gift.m_Params[2], 1);
        m_pItemBag.AddItem(gift.m_Params[3], 1); m_pItemBag.AddItem(gift.m_Params[4], 1);
        m_pItemBag.AddItem(gift.m_Params[5], 1);

        CheckEquipID();

        // Slot 6 holds the human weapon and slot 13 the robot weapon, the same slots EquipItem
        // writes for item types 1 and 3.
        m_iCurrentHumanWeapon = m_iEquipID[6];
        m_iCurrentRobotWeapon = m_iEquipID[13];
        // Every positive equipped ID is added to the bag, so the starting equipment is owned and
        // CheckEquipedExist will not replace it.
        foreach (int itemID in m_iEquipID) {
            if (itemID > 0) {
                m_pItemBag.AddItem(itemID, 1);
            }
        }

        // Misc entry 11002 holds up to ten (ID, count) pairs at Params[1,2], [3,4] ... [19,20],
        // and the first zero ID ends the list. For example, Params[1]=X, Params[2]=3 and
        // Params[3]=0 add three of X and stop.
        for (int i = 1; i <= 20; i += 2) {
            int itemID = CommonData.m_pMiscTable.m_mapEntry[11002].m_Params[i];
            int itemCount = CommonData.m_pMiscTable.m_mapEntry[11002].m_Params[i + 1];
            if (itemID != 0) {
                m_pItemBag.AddItem(itemID, itemCount);
            } else {
                break;
            }
        }

        // These picks come from what the bag now holds, so they must run after all the AddItem
        // calls above.
        m_iEquipItem[0] = m_pItemBag.GetBestHealthItem();
        m_iEquipItem[2] = m_pItemBag.GetBestChangeGaugeItem();
        m_iEquipItem[1] = m_pItemBag.GetBestSkillGaugeItem();

        m_Attr[0] = 1;
        m_Attr[2] = 0;

        // A nonzero TestPCType replaces attribute values for a fresh profile, and LoadData also
        // routes here whenever it is nonzero.
        int iTestModeType = MPlayerPrefab.GetInt("TestPCType", 0);
        if (iTestModeType == 1) { //manager mode
            m_Attr[9] = 100000000; m_Attr[10] = 100000000; m_Attr[11] = 100000000; m_Attr[12] = 100000000;
            m_Attr[0] = 80;
        } else if (iTestModeType == 2) { //second user
            m_Attr[9] = 0; m_Attr[10] = 0; m_Attr[11] = 100000; m_Attr[12] = 0;
            m_Attr[0] = 1;
        }

        // Deleting the key means the test setup applies once. The next LoadData sees 0 and, since
        // SaveData below writes "PC_Name", reads the saved profile.
        MPlayerPrefab.DeleteKey("TestPCType");

        // SaveData exits early when m_Attr[2] is nonzero, which is why m_Attr[2] is set to 0 above
        // before saving.
        SaveData();
        _CalculateAttr();
    }

    public void LoadDPCData() {
        // These are fixed values rather than saved ones. Unlike LoadData, this path reads no
        // gender, equip IDs or current weapons, and with no saved profile it creates none.
        m_iSex = 0;
        m_iCurrentHumanWeapon = 100000999;

        int iTestModeType = MPlayerPrefab.GetInt("TestPCType", 0);
        // Saved consumable slots, attributes and experience are read only when TestPCType is 0 and
        // "PC_Name" exists. Otherwise the fields keep their current values, yet attributes are
        // still recalculated and achievements loaded below.
        if (iTestModeType == 0) {
            if (MPlayerPrefab.HasKey("PC_Name")) {
                for (int i = 0; i != m_iEquipItem.Length; i++) {
                    string key = "PC_EquipItem" + i;
                    m_iEquipItem[i] = MPlayerPrefab.GetInt(key);
                }

                for (int i = 0; i != (int)CHAR_ATTR.eAttrEnd; i++) {
                    string key = "PC_" + CCharacterAttr.m_AttrString[i];
                    m_Attr[i] = MPlayerPrefab.GetInt(key);
                }

                string lv = MPlayerPrefab.GetString("PC_Exp", "0");
                // A missing or malformed "PC_Exp" string gives 0 experience instead of an
                // exception.
                if (!long.TryParse(lv, out m_lExp)) {
                    m_lExp = 0;
                }
                // The bonus is refreshed from the current friend count before the bag loads and
                // before _CalculateAttr runs.
                ApplyFriendBonus();
                m_pItemBag.LoadData();
            }
        } //end of if(iTestModeType == 0)

        _CalculateAttr();

        m_AchievementCheck.LoadAchievementFromPlayerPrefs();
        m_AchievementCheck.LoadCompletedQuestFromPlayerPrefs();
    }

    public void LoadData() {
        int iTestModeType = MPlayerPrefab.GetInt("TestPCType", 0);

        // Every SaveData that passes its m_Attr[2] check writes "PC_Name", so its presence marks
        // an existing profile. Without it, or in a test mode, a new profile is built and saved
        // instead.
        if (iTestModeType == 0 && MPlayerPrefab.HasKey("PC_Name")) {
            m_iSex = MPlayerPrefab.GetInt("PC_Gender", 0);
            // This reads indices 0 to eAttrEnd - 1 with the same "PC_" keys that SaveData writes,
            // so the two loops must stay in step.
            for (int i = 0; i != (int)CHAR_ATTR.eAttrEnd; i++) { //don't load the CHAR_ATTR.eAttrEnd
                string key = "PC_" + CCharacterAttr.m_AttrString[i];
                m_Attr[i] = MPlayerPrefab.GetInt(key);
            }

            string lv = MPlayerPrefab.GetString("PC_Exp", "0");
            if (!long.TryParse(lv, out m_lExp)) {
                m_lExp = 0;
            }

            // The keys from "PC_Equip0" upward match SaveData, and the array length decides how
            // many are read.
            for (int i = 0; i != m_iEquipID.Length; i++) {
                string key = "PC_Equip" + i;
                m_iEquipID[i] = MPlayerPrefab.GetInt(key);
            }

            m_iCurrentHumanWeapon = MPlayerPrefab.GetInt("PC_CurrentHumanWeapon");
            m_iCurrentRobotWeapon = MPlayerPrefab.GetInt("PC_CurrentRobotWeapon");

            for (int i = 0; i != m_iEquipItem.Length; i++) {
                string key = "PC_EquipItem" + i;
                m_iEquipItem[i] = MPlayerPrefab.GetInt(key);
            }

            ApplyFriendBonus();
            m_pItemBag.LoadData();
        } else {
            // CreateNewData already saves and recalculates, but the recalculation and achievement
            // loading below still run for both branches.
            CreateNewData();
        }

        _CalculateAttr();

        m_AchievementCheck.LoadAchievementFromPlayerPrefs();
        m_AchievementCheck.LoadCompletedQuestFromPlayerPrefs();
    }

    public void SaveData() {
        // Nothing is written while m_Attr[2] is nonzero, not even the item bag.
        if (m_Attr[2] != 0) {
            return;
        }

        // LoadData and LoadDPCData test for this key to decide whether a saved profile exists.
        MPlayerPrefab.SetString("PC_Name", "Player");

        for (int i = 0; i != (int)CHAR_ATTR.eAttrEnd; i++) { //don't save the CHAR_ATTR.eAttrEnd
            string key = "PC_" + CCharacterAttr.m_AttrString[i];
            MPlayerPrefab.SetInt(key, m_Attr[i]);
        }

        MPlayerPrefab.SetString("PC_Exp", m_lExp.ToString());

        for (int i = 0; i != m_iEquipID.Length; i++) {
            string key = "PC_Equip" + i;
            MPlayerPrefab.SetInt(key, m_iEquipID[i]);
        }

        MPlayerPrefab.SetInt("PC_CurrentHumanWeapon", this.m_iCurrentHumanWeapon);
        MPlayerPrefab.SetInt("PC_CurrentRobotWeapon", this.m_iCurrentRobotWeapon);

        for (int i = 0; i != m_iEquipItem.Length; i++) {
            string key = "PC_EquipItem" + i;
            MPlayerPrefab.SetInt(key, m_iEquipItem[i]);
        }

        m_pItemBag.SaveData();
        // This runs after the attributes, equipment and item bag have all been set above.
        MPlayerPrefab.Save();
    }

    /// <summary>
    /// Writes only the level, the currencies from eSilver to eFriend, and experience. It makes no
    /// m_Attr[2] check and no MPlayerPrefab.Save call.
    /// </summary>
    public void SaveExpMoneyData() {
        string key = "PC_" + CCharacterAttr.m_AttrString[(int)CHAR_ATTR.eLv];
        MPlayerPrefab.SetInt(key, m_Attr[(int)CHAR_ATTR.eLv]);
        // The loop runs while i != eFriend + 1, so eFriend must come at or after eSilver in
        // CHAR_ATTR, and every attribute between them is written too.
        for (int i = (int)CHAR_ATTR.eSilver; i != (int)CHAR_ATTR.eFriend + 1; i++) {
            key = "PC_" + CCharacterAttr.m_AttrString[i];
            MPlayerPrefab.SetInt(key, m_Attr[i]);
        }
        MPlayerPrefab.SetString("PC_Exp", m_lExp.ToString());
    }

    /// <summary>
    /// For slots 0 to 14, any equipped ID the bag does not hold is replaced by a default from misc
    /// entry 11001: slot 6 from Params[1], 0 from [2], 1 from [3], 2 from [4], 13 from [5], 9 from
    /// [6], 8 from [7], 10 from [8], 11 from [9] and 12 from [10]. Slots 3, 4, 5, 7 and 14 are left
    /// as they are. The default is not added to the bag, and attributes are not recalculated here.
    /// </summary>
    public void CheckEquipedExist() {
        for (int i = 0; i != 15; ++i) {
            if (!m_pItemBag.HaveItem(m_iEquipID[i])) {
                switch (i) {
                    case 6:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[1];
                        break;
                    case 0:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[2];
                        break;
                    case 1:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[3];
                        break;
                    case 2:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[4];
                        break;
                    case 13:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[5];
                        break;
                    case 9:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[6];
                        break;
                    case 8:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[7];
                        break;
                    case 10:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[8];
                        break;
                    case 11:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[9];
                        break;
                    case 12:
                        m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[10];
                        break;
                }
            }
        }
    }

    void Update() {
        if (m_vInfluenceManager.Count > 0) {
            bool bInfluenseComplete = false;
            // Removing at i shifts the next unit into index i, so i steps back to examine it on
            // the next pass. The count is re-read on each pass.
            for (int i = 0; i != m_vInfluenceManager.Count; i++) {
                m_vInfluenceManager[i].Update(Time.deltaTime);
                if (m_vInfluenceManager[i].IsCompleted()) {
                    bInfluenseComplete = true;
                    m_vInfluenceManager.RemoveAt(i);
                    --i;
                }
            }

            // Attributes are recalculated at most once per frame, and only when at least one
            // influence ended.
            if (bInfluenseComplete) {
                _CalculateAttr();
            }
        }

        // Each timer counts down only while positive, and it can end below zero by up to one
        // frame's deltaTime.
        if (m_fRobotTimer > 0) {
            m_fRobotTimer -= Time.deltaTime;
        }

        if (m_fDodgeTimer > 0) {
            m_fDodgeTimer -= Time.deltaTime;
        }

        if (m_fRobotDodgeTimer > 0) {
            m_fRobotDodgeTimer -= Time.deltaTime;
        }
    }

    public void ApplyInfluence(int influence_id) {
        InfluenceEntry iEntry = CommonData.m_pInfluenceTable.m_mapInfluences[influence_id];
        // The effect is applied at once. A unit that is already complete after DoEffect is not
        // kept, so Update only ticks influences that are still running.
        InfluenceUnit iu = new InfluenceUnit(iEntry, this);
        iu.DoEffect();
        if (!iu.IsCompleted()) {
            m_vInfluenceManager.Add(iu);
        }
    }

    //friend bonus
    public bool HaveFriendBonus {
        get { return m_bFriendBonus; }
    }
    public void ApplyFriendBonus() {
        int iFriendCount = FriendPage.GetFreindCount();
        m_bFriendBonus = false;
        // With no friends the flag is cleared and m_FriendBonus keeps whatever values it had
        // before.
        if (iFriendCount == 0) {
            return;
        }

        m_bFriendBonus = true;

        // Each of the six tables is applied only when the friend count reaches its first
        // threshold, which is also the precondition _GetFriendBonus needs.
        List<SFriendBonus> l = CommonData.m_pFriendBonusTable.m_pAtkRate.m_vBonusData;
        if (iFriendCount >= l[0].m_iNum) {
            m_FriendBonus[(int)EFriendBonusType.Atk] = _GetFriendBonus(l, iFriendCount);
        }

        l = CommonData.m_pFriendBonusTable.m_pDefRate.m_vBonusData;
        if (iFriendCount >= l[0].m_iNum) {
            m_FriendBonus[(int)EFriendBonusType.Def] = _GetFriendBonus(l, iFriendCount);
        }

        l = CommonData.m_pFriendBonusTable.m_pPenetrateRate.m_vBonusData;
        if (iFriendCount >= l[0].m_iNum) {
            m_FriendBonus[(int)EFriendBonusType.Penetrate] = _GetFriendBonus(l, iFriendCount);
        }

        l = CommonData.m_pFriendBonusTable.m_pHPRate.m_vBonusData;
        if (iFriendCount >= l[0].m_iNum) {
            m_FriendBonus[(int)EFriendBonusType.HP] = _GetFriendBonus(l, iFriendCount);
        }

        l = CommonData.m_pFriendBonusTable.m_pChangeRate.m_vBonusData;
        if (iFriendCount >= l[0].m_iNum) {
            m_FriendBonus[(int)EFriendBonusType.ChangeGauge] = _GetFriendBonus(l, iFriendCount);
        }

        l = CommonData.m_pFriendBonusTable.m_pSkillRate.m_vBonusData;
        if (iFriendCount >= l[0].m_iNum) {
            m_FriendBonus[(int)EFriendBonusType.SkillGauge] = _GetFriendBonus(l, iFriendCount);
        }
    }

    /// <summary>
    /// Returns the rate of the highest threshold not above friend_nums, assuming the thresholds
    /// ascend. For example, thresholds 1, 5 and 10 with rates 2, 4 and 8 give rate 4 for 7 friends,
    /// because the loop stops at 10 and takes the entry before it, and rate 8 for 12 friends,
    /// because the loop falls through to the last entry. Callers guarantee friend_nums &gt;=
    /// lifb[0].m_iNum, so i - 1 never becomes -1.
    /// </summary>
    private int _GetFriendBonus(List<SFriendBonus> lifb, int friend_nums) {
        for (int i = 0; i != lifb.Count; ++i) {
            if (friend_nums < lifb[i].m_iNum) {
                return lifb[i - 1].m_iRate;
            }
        }
        return lifb[lifb.Count - 1].m_iRate;
    }

    public bool HaveItem(int item_id) {
        return m_pItemBag.HaveItem(item_id);
    }

    public int GetItemCount(int item_id) {
        // Checking first avoids calling GetItem for an ID the bag lacks.
        if (!HaveItem(item_id)) {
            return 0;
        }

        return m_pItemBag.GetItem(item_id).m_iCount;
    }

    /// <summary>
    /// Checks run in this order, and each failure returns false with nothing consumed: unknown
    /// item, none owned, bag type not 5, no influence for the item, the HP rule, and influence
    /// already running. Only on success is one item removed and the bag saved.
    /// </summary>
    public bool UseItem(int item_id) {
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id)) {
            return false;
        }
        if (GetItemCount(item_id) == 0) {
            return false;
        }

        ItemSets iSets = m_pItemBag.GetItem(item_id);
        if (iSets.m_iItemType != 5) {
            return false;
        }

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[item_id];
        if (!CommonData.m_pInfluenceTable.m_mapInfluences.ContainsKey(item.m_iInfluenceID)) {
            return false;
        }

        // Item 500030005 is usable only at 0 HP, and every other item only above 0 HP.
        if (HP == 0 && item_id != 500030005)
            return false;
        if (HP > 0 && item_id == 500030005)
            return false;

        // If an influence with the same ID is already running, the use is blocked, so the same
        // effect cannot stack.
        InfluenceUnit iu = m_vInfluenceManager.Find(delegate(InfluenceUnit unit) {
            return unit.GetInfluenceID() == item.m_iInfluenceID;
        });
        if (iu != null) {
            return false;
        }

        ApplyInfluence(item.m_iInfluenceID);

        m_pItemBag.RemoveItem(item_id, 1);
        m_pItemBag.SaveData();
        return true;
    }

    /// <summary>
    /// Applies item 500030005's influence when Money covers iMoney, without touching the bag. False
    /// means either the item is unknown or Money was short, and nothing is spent when the item is
    /// unknown.
    /// </summary>
    public bool ExpendMoneyRelive(int iMoney) {
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(500030005)) {
            return false;
        }

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[500030005];
        bool bIsExpended = ExpendMoney(iMoney);
        if (bIsExpended) {
            ApplyInfluence(item.m_iInfluenceID);
        }
        return bIsExpended;
    }

    /// <summary>
    /// Returns null and consumes nothing unless the item is known, owned, of bag type 5 with part
    /// ID 4, and has a present drop ID found in the present table. In that case one item is
    /// removed, the bag is saved, and the entry's own m_Present dictionary object is returned, not
    /// a copy.
    /// </summary>
    public Dictionary<int, int> OpenPresent(int item_id) {
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id)) {
            return null;
        }
        if (GetItemCount(item_id) == 0) {
            return null;
        }

        ItemSets iSets = m_pItemBag.GetItem(item_id);
        if (iSets.m_iItemType != 5) {
            return null;
        }

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[item_id];
        if (item.m_iPartID != 4) {
            return null;
        }

        int iPresentID = CommonData.m_pItemTable.GetPresentDropID(item_id);
        if (iPresentID == 0) {
            return null;
        }

        if (!CommonData.m_pPresentTable.m_mapEntry.ContainsKey(iPresentID)) {
            return null;
        }

        m_pItemBag.RemoveItem(item_id, 1);
        m_pItemBag.SaveData();

        CPresentEntry entry = CommonData.m_pPresentTable.m_mapEntry[iPresentID];
        return entry.m_Present;
    }

    public int GetHadBestHealthItem() {
        return m_pItemBag.GetBestHealthItem();
    }
    public int GetEquipHealthItem() {
        return m_iEquipItem[(int)ItemUseType.eHealth];
    }
    public int GetEquipChangeGaugeItem() {
        return m_iEquipItem[(int)ItemUseType.eChangeGauge];
    }
    public int GetEquipSkillGaugeItem() {
        return m_iEquipItem[(int)ItemUseType.eSkillGauge];
    }

    /// <summary>
    /// This is a linear scan of the five slots. A slot never assigned holds 0, so an argument of 0
    /// returns true while such a slot exists.
    /// </summary>
    public bool IsEquippedItem(int item_id) {
        foreach (int iItemID in m_iEquipItem) {
            if (item_id == iItemID) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows an item on the model without recording it. Unlike EquipItem, it leaves m_iEquipID and
    /// the current weapons unchanged, passes false to _EquipWeapon, skips _CalculateAttr, and
    /// rebuilds the model only for the mode the player is in.
    /// </summary>
    public void PreviewItem(ItemTableEntry pItem) {
        if (pItem == null) {
            return;
        }

        if (pItem.m_iType == 1) { //combat normal
            _LoadPart(6, pItem.m_iID);
            _EquipWeapon(pItem.m_iID, false);
        } else if (pItem.m_iType == 3) { //mecha normal
            _LoadPart(13, pItem.m_iID);
            _EquipWeapon(pItem.m_iID, false);
        } else if (pItem.m_iType == 2 || pItem.m_iType == 4) {//human or robot
            _LoadPart(pItem.m_iPartID, pItem.m_iID);

            if (m_iMode == (int)PlayerMode.eHuman) {
                _CombineHumanCharacterModel();
            } else if (m_iMode == (int)PlayerMode.eRobot) {
                _CombineRobotCharacterModel();
            }
        }
    }

    /// <summary>
    /// Unknown IDs are ignored, and known ones go through the mode-checked overload.
    /// </summary>
    public void EquipItem(int item_id) {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id)) {
            EquipItem(CommonData.m_pItemTable.m_mapEntry[item_id]);
        }
    }

    public void EquipItem(ItemTableEntry pItem) {
        EquipItem(pItem, true);
    }

    /// <summary>
    /// With bCheckMode true, weapons and parts apply only when the current mode matches the item
    /// (types 1 and 2 need human mode, types 3 and 4 robot mode); false applies them regardless.
    /// Type 5 items with part ID 0 to 3 fill the consumable slot of that index. _CalculateAttr runs
    /// for any non-null item, even when nothing changed.
    /// </summary>
    public void EquipItem(ItemTableEntry pItem, bool bCheckMode) {
        if (pItem == null) {
            return;
        }

        CMiscEntry gift = CommonData.m_pMiscTable.m_mapEntry[11000];
        if (pItem.m_iType == 1) { //combat normal
            if (!bCheckMode || IsHumanMode) {
                m_iEquipID[6] = pItem.m_iID;
                m_iCurrentHumanWeapon = pItem.m_iID;
                _EquipWeapon(m_iCurrentHumanWeapon, true);
            }
        } else if (pItem.m_iType == 2) { //human
            if (!bCheckMode || IsHumanMode) {
                // The part ID serves as both the m_iEquipID slot and the _LoadPart slot, and the
                // robot branch below does the same.
                m_iEquipID[pItem.m_iPartID] = pItem.m_iID;
                _LoadPart(pItem.m_iPartID, pItem.m_iID);
                _CombineHumanCharacterModel();
            }
        } else if (pItem.m_iType == 3) { //mecha normal
            if (!bCheckMode || IsRobotMode) {
                m_iEquipID[13] = pItem.m_iID;
                m_iCurrentRobotWeapon = pItem.m_iID;
                _EquipWeapon(m_iCurrentRobotWeapon, true);
            }
        } else if (pItem.m_iType == 4) {//mecha
            if (!bCheckMode || IsRobotMode) {
                m_iEquipID[pItem.m_iPartID] = pItem.m_iID;
                _LoadPart(pItem.m_iPartID, pItem.m_iID);
                _CombineRobotCharacterModel();
            }
        } else if (pItem.m_iType == 5 && pItem.m_iPartID < 5 && pItem.m_iPartID != 4) {
            m_iEquipItem[pItem.m_iPartID] = pItem.m_iID;
        }
        _CalculateAttr();
    }

    /// <summary>
    /// Returns false without achievement checks or saving when the bag rejects the item. Otherwise
    /// the checks run against the updated bag and the bag is saved.
    /// </summary>
    public bool AddItemAndCheckAchievement(int itemID, int amount) {
        bool bSuccess = m_pItemBag.AddItem(itemID, amount);
        if (!bSuccess) {
            return false;
        }

        //check weapon amount
        int iType = m_pItemBag.m_mapItems[itemID].m_iItemType;
        // For weapon types 1 and 3, the new total of owned weapons of the same weapon type is
        // reported.
        if (iType == 1 || iType == 3) {
            int iWeaponType = CommonData.GetPlayerWeaponType(m_pItemBag.m_mapItems[itemID].m_iItemPart);
            int total = m_pItemBag.GetWeaponCount(iWeaponType);
            m_AchievementCheck.CheckPlayerWeaponAmount(iWeaponType, total);
        }

        //check equipment set
        int iSet = m_pItemBag.m_mapItems[itemID].m_iItemSet;
        // The last decimal digit of the item ID selects the title variant; for example, ID
        // 200100013 gives 3.
        int itemBaseType = m_pItemBag.m_mapItems[itemID].m_iItemID % 10;
        // Sets are checked only for a non-negative set ID, and only when this item completes a
        // set. The totals then count every completed set in the inclusive ID range from misc entry
        // 10201: Params[1] to [2] for human, and [3] to [4] for robot.
        if (iSet >= 0) {
            if (iType == 2) { //human
                if (m_pItemBag.HaveHumanSet(iSet)) {
                    m_AchievementCheck.CheckPlayerSuit(iSet);

                    if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201)) {
                        int totalSuit = 0;
                        for (int i = CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[1];
                            i <= CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[2]; ++i) {
                            if (m_pItemBag.HaveHumanSet(i)) {
                                ++totalSuit;
                            }
                        }
                        m_AchievementCheck.CheckPlayerSuitAmount(totalSuit);
                    }
                }

                if (m_pItemBag.HaveHumanTitleSet(iSet, itemBaseType)) {
                    m_AchievementCheck.CheckTitleSuit(iSet, itemBaseType);

                    if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201)) {
                        int totalSuit = 0;
                        for (int i = CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[1];
                            i <= CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[2]; ++i) {
                            if (m_pItemBag.HaveHumanTitleSet(i, itemBaseType)) {
                                ++totalSuit;
                            }
                        }
                        m_AchievementCheck.CheckPlayerTitleSuitAmount(totalSuit, itemBaseType);
                    }
                }
            } else if (iType == 4) { //robot
                if (m_pItemBag.HaveRobotSet(iSet)) {
                    m_AchievementCheck.CheckPlayerSuit(iSet);
                    if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201)) {
                        int totalSuit = 0;
                        for (int i = CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[3];
                            i <= CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[4]; ++i) {
                            if (m_pItemBag.HaveRobotSet(i)) {
                                ++totalSuit;
                            }
                        }
                        m_AchievementCheck.CheckRobotSuitAmount(totalSuit);
                    }
                }

                if (m_pItemBag.HaveRobotTitleSet(iSet, itemBaseType)) {
                    m_AchievementCheck.CheckTitleSuit(iSet, itemBaseType);

                    if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201)) {
                        int totalSuit = 0;
                        for (int i = CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[3];
                            i <= CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[4]; ++i) {
                            if (m_pItemBag.HaveRobotTitleSet(i, itemBaseType)) {
                                ++totalSuit;
                            }
                        }
                        m_AchievementCheck.CheckRobotTitleSuitAmount(totalSuit, itemBaseType);
                    }
                }
            }
        }
        m_pItemBag.SaveData();
        return bSuccess;
    }

    /// <summary>
    /// Adds amount to the currency chosen by the bank item's part ID: 1 silver, 2 gold, 3 Money, 4
    /// friend points. Other part IDs, non-bank items and unknown IDs change nothing, and nothing is
    /// saved here.
    /// </summary>
    public void BuyMoneyAndCheckAchievement(int itemID, int amount) {
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(itemID)) {
            return;
        }

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[itemID];
        if (item.m_iType != (int)ItemType.eBank) {
            return;
        }

        if (item.m_iPartID == 1) {
            m_Attr[(int)CHAR_ATTR.eSilver] += amount;
            m_AchievementCheck.CheckPlayerSilverAmount(Silver);
        } else if (item.m_iPartID == 2) {
            m_Attr[(int)CHAR_ATTR.eGold] += amount;
            m_AchievementCheck.CheckPlayerSilverAmount(Gold);
        } else if (item.m_iPartID == 3) {
            m_Attr[(int)CHAR_ATTR.eMoney] += amount;
        } else if (item.m_iPartID == 4) {
            m_Attr[(int)CHAR_ATTR.eFriend] += amount;
            m_AchievementCheck.CheckPlayerFriendPointAmount(FriendPoint);
        }
    }

    /// <summary>
    /// Returns 5 when no maximum has been stored.
    /// </summary>
    public int GetMaxPotion() {
        return MPlayerPrefab.GetInt("MaxPotion", 5);
    }

    public void AddMaxPotion(int iNum) {
        MPlayerPrefab.SetInt("MaxPotion", iNum);
    }

    /// <summary>
    /// Params 1-10 are potion maximums and Params 11-19 the costs of raising the first nine; the
    /// tenth maximum is the cap. A repeated maximum keeps its first cost. Returns -1 when the
    /// current maximum has no cost (the cap), and 0 when entry 10301 is missing.
    /// </summary>
    public int GetMaxPotionNextCost() {
        if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10301)) {
            int iPotion = MPlayerPrefab.GetInt("MaxPotion", 5);

            Dictionary<int, int> dic = new Dictionary<int, int>();
            // Only Params[1] to Params[9] become keys, each paired with Params[i + 10]. For
            // example, Params[1] = 5 and Params[11] = 300 mean that a current maximum of 5 costs
            // 300 to raise.
            for (int i = 1; i < 10; ++i) {
                if (!dic.ContainsKey(CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[i])) {
                    dic.Add(CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[i],
                        CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[i + 10]);
                }
            }
            if (dic.ContainsKey(iPotion)) {
                return dic[iPotion];
            } else {
                return -1;
            }
        }
        return 0;
    }

    public void AddReward(int iType, int iValue) {
        AddReward(iType, iValue, false);
    }

    /// <summary>
    /// Type 1 is silver, 2 friend points, 3 Money, and 8 a set ID given in iValue. Type 9 or more
    /// is an item ID given by iType itself, with iValue as the count. Types 4 to 7, and any below
    /// 1, grant nothing.
    /// </summary>
    public void AddReward(int iType, int iValue, bool bSound) {
        if (iType == 1) {
            AddGameMoney(iValue);
            if (bSound) {
                PlaySound.PlayGlobalSound("item_coin00");
            }
        } else if (iType == 2) {
            AddFriendPoint(iValue);
            if (bSound) {
                PlaySound.PlayGlobalSound("item_coin00");
            }
        } else if (iType == 3) {
            AddDiamond(iValue);
            if (bSound) {
                PlaySound.PlayGlobalSound("item_coin00");
            }
        } else if (iType == 8) { //item set
            ItemSuitTableEntry sItem = null;
            if (CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(iValue)) {
                sItem = CommonData.m_pItemSuitTable.m_mapEntry[iValue];
                // Grants one of every human or robot item (types 2 and 4) in set iValue whose last
                // ID digit equals the suit's title ID. An unknown set grants nothing.
                foreach (ItemTableEntry item in CommonData.m_pItemTable.m_mapEntry.Values) {
                    if (item.m_iType == 2 || item.m_iType == 4) {
                        if (item.m_iSet == iValue && item.m_iID % 10 == sItem.m_TitleID) {
                            _AddItemReward(item.m_iID, 1, bSound);
                        }
                    }
                }
            }
        } else if (iType >= 9) { //item
            _AddItemReward(iType, iValue, bSound);
        }
    }

    /// <summary>
    /// When the bag rejects the item, its store entry's m_iReType and m_fReCost (truncated to int)
    /// are granted instead through AddReward. With no store entry, nothing is given. The substitute
    /// plays no sound, since the two-argument AddReward passes false.
    /// </summary>
    private void _AddItemReward(int iItemID, int iItemCount, bool bSound) {
        if (!AddItemAndCheckAchievement(iItemID, iItemCount)) {
            StoreTableEntry storeItem = CommonData.m_pStoreTable.GetStoreTableEntry(iItemID);
            if (storeItem != null) {
                AddReward(storeItem.m_iReType, (int)storeItem.m_fReCost);
            }
        } else if (bSound) {
            PlaySound.PlayGlobalSound("item_coin01");
        }
    }

    public Texture GetRewardIcon(int iType, int iValue) {
        return GetRewardIcon(iType, iValue, false);
    }

    /// <summary>
    /// Uses the same type codes as AddReward. It returns an empty string for unknown sets, items or
    /// types, which GetRewardIcon turns into null.
    /// </summary>
    public string GetRewardIconName(int iType, int iValue, bool bCheckItem) {
        if (iType == 1) {
            return "A0008";
        } else if (iType == 2) {
            return "A0015";
        } else if (iType == 3) {
            return "A0004";
        } else if (iType == 8) {
            if (CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(iValue)) {
                return CommonData.m_pItemSuitTable.m_mapEntry[iValue].IconPath;
            }
        } else if (iType >= 9) {
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(iType)) {
                ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[iType];
                return item.m_sIcon;
            }
        }
        return string.Empty;
    }

    public Texture GetRewardIcon(int iType, int iValue, bool bCheckItem) {
        string path = GetRewardIconName(iType, iValue, bCheckItem);
        if (path != string.Empty) {
            // Loads from a Resources folder by path, and the "as Texture" cast gives null if the
            // asset is missing or of another type.
            return Resources.Load(path, typeof(Texture)) as Texture;
        }
        return null;
        
    }

    /// <summary>
    /// Uses the same type codes as AddReward. For type 9 or more, the item name falls back to "*" +
    /// name ID + "*" (for example "*42*") when the name table lacks that ID.
    /// </summary>
    public string GetRewardContent(int iType, int iValue) {
        if (iType == 1) {
            return CommonData.UIContent(4029) + iValue.ToString();
        } else if (iType == 2) {
            return CommonData.UIContent(4030) + iValue.ToString();
        } else if (iType == 3) {
            return CommonData.UIContent(4031) + iValue.ToString();
        } else if (iType == 8) {
            if (CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(iValue)) {
                return CommonData.ItemSuitName(iValue);
            }
        } else if (iType >= 9) {
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(iType)) {
                int iNameID = CommonData.m_pItemTable.m_mapEntry[iType].m_iNameID;
                string sName = "*" + iNameID.ToString() + "*";
                if (CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(iNameID)) {
                    sName = CommonData.m_pItemNameTable.m_mapEntry[iNameID].m_sName;
                }
                // A non-type-5 item already in the bag shows the 4033 text with %item and %silver
                // filled from the store entry's m_fReCost truncated to int; without a store entry
                // it falls through to an empty string. Type 5 items and unowned items show the
                // 4032 text plus the name.
                if (CommonData.m_pItemTable.m_mapEntry[iType].m_iType != 5 && 
                    m_pItemBag.HaveItem(iType)) {
                    StoreTableEntry storeItem = CommonData.m_pStoreTable.GetStoreTableEntry(iType);
                    if (storeItem != null) {
                        return CommonData.UIContent(4033).Replace("%item", sName).Replace("%silver", ((int)storeItem.m_fReCost).ToString());
                    }
                } else {
                    return CommonData.UIContent(4032) + sName;
                }
            }
        }
        return string.Empty;
    }

    // attr
    public int Silver {
        get { return m_Attr[(int)CHAR_ATTR.eSilver]; }
    }
    public int Gold {
        get { return m_Attr[(int)CHAR_ATTR.eGold]; }
    }
    public int Money {
        get { return m_Attr[(int)CHAR_ATTR.eMoney]; }
    }
    public int FriendPoint {
        get { return m_Attr[(int)CHAR_ATTR.eFriend]; }
    }

    public void AddGameMoney(int silver) {
        m_Attr[(int)CHAR_ATTR.eSilver] += silver;
        m_AchievementCheck.CheckPlayerSilverAmount(Silver);
    }

    public void AddFriendPoint(int fp) {
        m_Attr[(int)CHAR_ATTR.eFriend] += fp;
        m_AchievementCheck.CheckPlayerFriendPointAmount(FriendPoint);
    }

    public void AddDiamond(int diamond) {
        m_Attr[(int)CHAR_ATTR.eMoney] += diamond;
    }

    /// <summary>
    /// Checks silver, gold, Money and friend points in that order and returns 1 to 4 for the first
    /// that cannot cover its cost, deducting nothing. Only when all four pass are all four
    /// deducted, and it returns 6.
    /// </summary>
    public int ExpendAll(int costSilver, int costGold, int costMoney, int costFriend) {
        if (costSilver > m_Attr[(int)CHAR_ATTR.eSilver]) {
            return 1;
        }

        if (costGold > m_Attr[(int)CHAR_ATTR.eGold]) {
            return 2;
        }

        if (costMoney > m_Attr[(int)CHAR_ATTR.eMoney]) {
            return 3;
        }

        if (costFriend > m_Attr[(int)CHAR_ATTR.eFriend]) {
            return 4;
        }

        m_Attr[(int)CHAR_ATTR.eSilver] -= costSilver;
        m_Attr[(int)CHAR_ATTR.eGold] -= costGold;
        m_Attr[(int)CHAR_ATTR.eMoney] -= costMoney;
        m_Attr[(int)CHAR_ATTR.eFriend] -= costFriend;
        return 6;
    }

    public bool ExpendSilver(int cost) {
        // A cost equal to the balance succeeds and leaves 0, and the other Expend methods below
        // follow the same rule.
        if (cost > m_Attr[(int)CHAR_ATTR.eSilver]) {
            return false;
        }

        m_Attr[(int)CHAR_ATTR.eSilver] -= cost;
        return true;
    }

    public bool ExpendGold(int cost) {
        if (cost > m_Attr[(int)CHAR_ATTR.eGold]) {
            return false;
        }

        m_Attr[(int)CHAR_ATTR.eGold] -= cost;
        return true;
    }

    public bool ExpendMoney(int cost) {
        if (cost > m_Attr[(int)CHAR_ATTR.eMoney]) {
            return false;
        }

        m_Attr[(int)CHAR_ATTR.eMoney] -= cost;
        return true;
    }

    public bool ExpendFrinedPoint(int cost) {
        if (cost > m_Attr[(int)CHAR_ATTR.eFriend]) {
            return false;
        }

        m_Attr[(int)CHAR_ATTR.eFriend] -= cost;
        return true;
    }

    //combat status
    public override void AddHP(int values) {
        int hp = m_Attr[(int)CHAR_ATTR.eHP] + values;
        // The result stays between 1 and MaxHP, so this method never drops HP to 0; for example,
        // HP 30 with values -50 gives 1.
        hp = Mathf.Clamp(hp, 1, MaxHP);
        m_Attr[(int)CHAR_ATTR.eHP] = hp;
        m_AchievementCheck.CheckPlayerHP(hp);
    }

    public override bool AddExp(int values) {
        long iLvUpExp = GetLvUpExp();
        // A negative requirement means no further level is possible, so no experience is added.
        if (iLvUpExp < 0) {
            return false;
        }

        // Every running influence with a positive rate adds to the multiplier. For example, rates
        // 0.5 and 0.25 make 1.75, and 100 experience becomes 175 after the long cast truncates.
        float fRate = 1.0f;
        foreach(InfluenceUnit unit in m_vInfluenceManager){
            if(unit.GetExpRate() > 0){
                fRate += unit.GetExpRate();
            }
        }

        bool bLvUp = false;
        m_lExp += (long)(values * fRate);
        // Leftover experience carries across as many levels as it covers. For example, with 90
        // held and 100 needed, a gain of 175 gives 265, then 165 after one level, and a next
        // requirement of 150 leaves 15 after a second level. Each level restores HP to MaxHP and
        // reports the level. When the next requirement turns negative, experience is zeroed and
        // the loop stops.
        while (m_lExp >= iLvUpExp) {
            m_lExp -= iLvUpExp;

            ++m_Attr[(int)CHAR_ATTR.eLv];
            m_Attr[(int)CHAR_ATTR.eHP] = MaxHP;
            bLvUp = true;
            if(bLvUp)
                m_AchievementCheck.CheckPlayerLevel(LV);

            iLvUpExp = GetLvUpExp();
            if (iLvUpExp < 0) {
                m_lExp = 0;
                break;
            }
        }
        return bLvUp;
    }

}
