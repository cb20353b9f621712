/*
 * Keeps the player's owned items as item ID to ItemSets, built from the item table in CommonData
 * and stored as one integer per item under "Item_" plus the ID through MPlayerPrefab. LoadData
 * walks the loaded item table and restores each stored count through SetItem, so the table must be
 * loaded first. SaveData writes every held count, and RemoveItem deletes an item's stored key as
 * soon as its count reaches zero. The query methods pick the highest-ID consumable of a part,
 * count held weapons of a type, and check whether every piece of an equipment set is owned.
 */
using System.Collections.Generic;
using UnityEngine;
public class CItemBag
{
    /// <summary>
    /// GetItem hands out the ItemSets stored here, not a new object, so changing the object it
    /// returns changes the bag.
    /// </summary>
    public Dictionary<int, ItemSets> m_mapItems = new Dictionary<int, ItemSets>(); //int = item id
    public CItemBag()
    {
    }

    /// <summary>
    /// Empties memory only; stored keys stay, so a later LoadData brings the items back.
    /// </summary>
    public void Clear()
    {
        m_mapItems.Clear();
    }

    /// <summary>
    /// Only items now in the bag are written, so a key left by an earlier save keeps its old value
    /// unless RemoveItem deleted it.
    /// </summary>
    public void SaveData()
    {
        foreach (ItemSets it in m_mapItems.Values)
        {
            string strItemKey = "Item_" + it.m_iItemID;
            MPlayerPrefab.SetInt(strItemKey, it.m_iCount);
        }
    }

    /// <summary>
    /// Entries are looked up by walking the item table, so a stored count for an ID not in the
    /// table is ignored. SetItem turns down stored counts of zero or less. The bag is not cleared
    /// first, so held items with no stored key stay.
    /// </summary>
    public void LoadData()
    {
        if (CommonData.ReadyToUse == true)
        {
        }

        foreach (ItemTableEntry en in CommonData.m_pItemTable.m_mapEntry.Values)
        {
            string strItemKey = "Item_" + en.m_iID;
            if (MPlayerPrefab.HasKey(strItemKey))
            {
                SetItem(en.m_iID, MPlayerPrefab.GetInt(strItemKey));
            }
        }
    }

    /// <summary>
    /// An item already held only grows when its type is eItem. Any other type returns false and
    /// keeps its count. For example, holding 3 of an eItem and adding 2 leaves 5. A new ID must
    /// exist in the item table.
    /// </summary>
    public bool AddItem(int item_id, int count)
    {
        if (m_mapItems.ContainsKey(item_id) == true)   //update count
        {
            if (m_mapItems[item_id].m_iItemType != (int)ItemType.eItem)
            {
                return false; //you can add one if not parts
            }

            m_mapItems[item_id].m_iCount += count;
        }
        else  //new item
        {
            if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) == false)
            {
                return false; //check if there's this item id in item table
            }

            // Type, part and set come from the item table row and are passed with the count to the
            // new ItemSets.
            int type = CommonData.m_pItemTable.m_mapEntry[item_id].m_iType; //type
            int part = CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID; //part or grade
            int part_set = CommonData.m_pItemTable.m_mapEntry[item_id].m_iSet;
            m_mapItems.Add(item_id, new ItemSets(item_id, type, part, part_set, count));
        }
        return true;
    }

    /// <summary>
    /// Overwrites the count instead of adding to it, with no type check, unlike AddItem. An unknown
    /// ID or a count of zero or less returns false and leaves the bag unchanged.
    /// </summary>
    public bool SetItem(int item_id, int count)
    {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) == false || count <= 0)
        {
            return false; //cant find this item
        }

        if (m_mapItems.ContainsKey(item_id) == false)  //new item
        {
            int type = CommonData.m_pItemTable.m_mapEntry[item_id].m_iType; //type
            int part = CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID; //part or grade
            int part_set = CommonData.m_pItemTable.m_mapEntry[item_id].m_iSet;
            m_mapItems.Add(item_id, new ItemSets(item_id, type, part, part_set, count));
        }
        else  //update count
        {
            m_mapItems[item_id].m_iCount = count;
        }
        return true;
    }

    /// <summary>
    /// Taking away more than is held still returns true. For example, 2 held minus 5 gives -3, so
    /// the item leaves the bag and its stored key is deleted at once, without waiting for SaveData.
    /// </summary>
    public bool RemoveItem(int item_id, int count)
    {
        if (m_mapItems.ContainsKey(item_id) == false)
        {
            return false; //cant find this item id
        }
        ItemSets it = m_mapItems[item_id];
        it.m_iCount -= count;
        if (it.m_iCount <= 0)
        {
            string strItemKey = "Item_" + it.m_iItemID;
            MPlayerPrefab.DeleteKey(strItemKey);
            m_mapItems.Remove(item_id);
        }
        return true;
    }

    public bool HaveItem(int item_id)
    {
        return m_mapItems.ContainsKey(item_id);
    }

    /// <summary>
    /// Returns null when the item is not held.
    /// </summary>
    public ItemSets GetItem(int item_id)
    {
        if (m_mapItems.ContainsKey(item_id) == false)
        {
            return null; //cant find this item id
        }
        return m_mapItems[item_id];
    }

    /// <summary>
    /// Part 0. When no such item is held, it falls back to parameter 11 of misc row 11001, so that
    /// row must be loaded or the dictionary indexer throws.
    /// </summary>
    public int GetBestHealthItem()
    {
        int best_item_id = _GetBestItemOfPart(0); //0 = health item
        if (best_item_id == 0)
        {
            return CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[11]; //if there's no item, return default item
        }
        else
        {
            return best_item_id;
        }
    }

    /// <summary>
    /// Part 2, with parameter 12 of misc row 11001 as the fallback.
    /// </summary>
    public int GetBestChangeGaugeItem()
    {
        int best_item_id = _GetBestItemOfPart(2); //2 = change gauge item
        if (best_item_id == 0)
        {
            return CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[12]; //if there's no item, return default item
        }
        else
        {
            return best_item_id;
        }
    }

    /// <summary>
    /// Part 1, with parameter 13 of misc row 11001 as the fallback.
    /// </summary>
    public int GetBestSkillGaugeItem()
    {
        int best_item_id = _GetBestItemOfPart(1);
        if (best_item_id == 0)
        {
            return CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[13];
        }
        else
        {
            return best_item_id;
        }
    }

    /// <summary>
    /// Only held items of type 5 with the given part are considered, and the largest item ID wins
    /// regardless of count. For example, holding 301 and 305 of part 0 gives 305. Returns 0 when
    /// none match, which the three callers above read as nothing held.
    /// </summary>
    private int _GetBestItemOfPart(int part_id)
    {
        ItemSets best_item = null;
        foreach (ItemSets it in m_mapItems.Values)
        {
            if (it.m_iItemType == 5 && it.m_iItemPart == part_id)
            {
                if (best_item == null || best_item.m_iItemID < it.m_iItemID)
                {
                    best_item = it;
                }
            }
        }

        if (best_item == null)
        {
            return 0;
        }

        return best_item.m_iItemID;
    }

    /// <summary>
    /// Counts distinct held weapon IDs, human or robot, whose part maps to weapon_type through
    /// CommonData.GetPlayerWeaponType. Counts are ignored, so 3 of one weapon add one.
    /// </summary>
    public int GetWeaponCount(int weapon_type)
    {
        int count = 0;
        foreach (ItemSets it in m_mapItems.Values)
        {
            if (it.m_iItemType == (int)ItemType.eHumanWeapon ||
                it.m_iItemType == (int)ItemType.eRobotWeapon)
            {
                if (CommonData.GetPlayerWeaponType(it.m_iItemPart) == weapon_type)
                {
                    ++count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// A human set has three pieces, parts 0 to 2. Returns true only when each part has at least
    /// one held eHumanEquip item with this set ID. Parts outside 0 to 2 are ignored, and several
    /// items in the same part count once.
    /// </summary>
    public bool HaveHumanSet(int set_id)
    {
        bool[] have_pieces = new bool[3];
        for (int i = 0; i < 3; ++i)
        {
            have_pieces[i] = false;
        }

        foreach (ItemSets it in m_mapItems.Values)
        {
            if (it.m_iItemSet == set_id &&
                it.m_iItemType == (int)ItemType.eHumanEquip)
            {
                if (it.m_iItemPart >= 0 &&
                    it.m_iItemPart < 3)
                {
                    have_pieces[it.m_iItemPart] = true;
                }
            }
        }

        for (int i = 0; i < 3; ++i)
        {
            if (have_pieces[i] == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same check as HaveHumanSet, but each piece's item ID must also end in the digit title_id.
    /// For example, title 3 accepts 1203 and rejects 1204.
    /// </summary>
    public bool HaveHumanTitleSet(int set_id, int title_id)
    {
        bool[] have_pieces = new bool[3];
        for (int i = 0; i < 3; ++i)
        {
            have_pieces[i] = false;
        }

        foreach (ItemSets it in m_mapItems.Values)
        {
            if (it.m_iItemSet == set_id &&
                it.m_iItemID % 10 == title_id &&
                it.m_iItemType == (int)ItemType.eHumanEquip)
            {
                if (it.m_iItemPart >= 0 &&
                    it.m_iItemPart < 3)
                {
                    have_pieces[it.m_iItemPart] = true;
                }
            }
        }

        for (int i = 0; i < 3; ++i)
        {
            if (have_pieces[i] == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A robot set has five pieces, parts 8 to 12, which are moved to slots 0 to 4 by subtracting
    /// 8. For example, part 10 fills slot 2. Other parts are ignored.
    /// </summary>
    public bool HaveRobotSet(int set_id)
    {
        bool[] have_pieces = new bool[5];
        for (int i = 0; i < 5; ++i)
        {
            have_pieces[i] = false;
        }

        foreach (ItemSets it in m_mapItems.Values)
        {
            if (it.m_iItemSet == set_id &&
                it.m_iItemType == (int)ItemType.eRobotEquip)
            {
                if (it.m_iItemPart >= 8 &&
                    it.m_iItemPart < 13)
                {
                    have_pieces[it.m_iItemPart - 8] = true;
                }
            }
        }

        for (int i = 0; i < 5; ++i)
        {
            if (have_pieces[i] == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Robot form of HaveHumanTitleSet: the slots for parts 8 to 12 only count items whose ID ends
    /// in the digit title_id.
    /// </summary>
    public bool HaveRobotTitleSet(int set_id, int title_id)
    {
        bool[] have_pieces = new bool[5];
        for (int i = 0; i < 5; ++i)
        {
            have_pieces[i] = false;
        }

        foreach (ItemSets it in m_mapItems.Values)
        {
            if (it.m_iItemSet == set_id &&
                it.m_iItemID % 10 == title_id &&
                it.m_iItemType == (int)ItemType.eRobotEquip)
            {
                if (it.m_iItemPart >= 8 &&
                    it.m_iItemPart < 13)
                {
                    have_pieces[it.m_iItemPart - 8] = true;
                }
            }
        }

        for (int i = 0; i < 5; ++i)
        {
            if (have_pieces[i] == false)
            {
                return false;
            }
        }
        return true;
    }
}
