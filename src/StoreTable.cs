/*
 * Loads store table rows into StoreTableEntry objects and groups them into per-category lists for
 * the shop screens. BeforeLoad empties everything, _MakeEntry registers one fresh entry per key
 * for _Update to fill, and AfterLoad runs ComputerOrderCount to rebuild every list from
 * m_mapEntry. The lists reference the same entry objects held in the map. IsAnyItemContainLevel
 * compares saved player levels from MPlayerPrefab with the level limits in the four weapon and
 * armor categories.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class StoreTableEntry : GUtTableEntry, System.IComparable
{
    public int m_iID;
    public int m_iItemID;
    public int m_iType;
    public int m_iPartID;
    public int m_iLvLimit;
    public int m_iNums;
    public int m_iOrderID;
    public int m_iMoneyType;
    public float m_fCost;
    public int m_iReType;
    public float m_fReCost;
    public int m_iState;
    public int m_iEnable;

    public int m_iOrginalNums;

    /// <summary>
    /// Reads exactly thirteen columns in a fixed order from index 0. A short row throws
    /// IndexOutOfRangeException and a non-numeric cell throws FormatException. The two costs are
    /// parsed with the invariant culture, so a value such as 1.5 reads the same on any device
    /// locale.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int i = 0;
        this.m_iID = int.Parse(sRow[i]); i++;
        this.m_iItemID = int.Parse(sRow[i]); i++;
        this.m_iType = int.Parse(sRow[i]); i++;
        this.m_iPartID = int.Parse(sRow[i]); i++;
        this.m_iLvLimit = int.Parse(sRow[i]); i++;
        this.m_iNums = int.Parse(sRow[i]); i++;
        this.m_iOrderID = int.Parse(sRow[i]); i++;
        this.m_iMoneyType = int.Parse(sRow[i]); i++;
        this.m_fCost = float.Parse(sRow[i], CultureInfo.InvariantCulture); i++;
        this.m_iReType = int.Parse(sRow[i]); i++;
        this.m_fReCost = float.Parse(sRow[i], CultureInfo.InvariantCulture); i++;
        this.m_iState = int.Parse(sRow[i]); i++;
        this.m_iEnable = int.Parse(sRow[i]); i++;
        // m_iOrginalNums is set only here and copied by ReplaceBy; nothing in this file writes
        // m_iNums after parsing.
        this.m_iOrginalNums = m_iNums; //ProjectBeta 切换语言不需要change m_iNums
    }

    /// <summary>
    /// Compares by m_iOrderID alone, so equal order IDs give 0. A non-StoreTableEntry obj throws
    /// InvalidCastException, and a null obj throws NullReferenceException on the field read.
    /// </summary>
    public int CompareTo(object obj)
    {
        StoreTableEntry b = (StoreTableEntry)obj;
        if (this.m_iOrderID < b.m_iOrderID)
            return -1;
        else if (this.m_iOrderID > b.m_iOrderID)
            return +1;
        else
            return 0;
    }

    #region Add for ProjectBeta
    /// <summary>
    /// Overwrites the thirteen table fields and m_iOrginalNums with the replacement's values. It
    /// always returns true and throws NullReferenceException if replacement is null.
    /// </summary>
    public bool ReplaceBy(StoreTableEntry replacement)
    {
        m_iID = replacement.m_iID;
        m_iItemID = replacement.m_iItemID;
        m_iType = replacement.m_iType;
        m_iPartID = replacement.m_iPartID;
        m_iLvLimit = replacement.m_iLvLimit;
        m_iNums = replacement.m_iNums;
        m_iOrderID = replacement.m_iOrderID;
        m_iMoneyType = replacement.m_iMoneyType;
        m_fCost = replacement.m_fCost;
        m_iReType = replacement.m_iReType;
        m_fReCost = replacement.m_fReCost;
        m_iState = replacement.m_iState;
        m_iEnable = replacement.m_iEnable;
        m_iOrginalNums = replacement.m_iOrginalNums;

        return true;
    }
    public StoreTableEntry Clone()
    {
        StoreTableEntry clone = new StoreTableEntry();
        clone.ReplaceBy(this);

        return clone;
    }
    #endregion //Copy from ProjectBeta
}
public class StoreTable : GUtTableLoader {
	//sort by m_iOrderID
	public int m_iOrderCount = 0;
	/// <summary>
	/// Every loaded entry by table key. The category lists are derived from it, so
	/// ComputerOrderCount must run again after entries here are added or changed.
	/// </summary>
	public Dictionary<int,StoreTableEntry> m_mapEntry = new Dictionary<int,StoreTableEntry>();
	public List<StoreTableEntry> m_vHuamnWeapon = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vHuamnArmor = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vRobotWeapon = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vRobotArmor = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vItem = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vBank = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vHUDShop = new List<StoreTableEntry>();

    /// <summary>
    /// Market lists take entries of the same types whose money type is 3.
    /// </summary>
    public List<StoreTableEntry> m_vHuamnWeaponMarket = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vHuamnArmorMarket = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vRobotWeaponMarket = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vRobotArmorMarket = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vItemMarket = new List<StoreTableEntry>();
    public List<StoreTableEntry> m_vBankMarket = new List<StoreTableEntry>();

    #region Add for ProjectBeta
    /// <summary>
    /// Each entry is cloned under its original key, and the copy's lists and m_iOrderCount are
    /// rebuilt from those clones. The copy therefore shares no entry objects with this table.
    /// </summary>
    public StoreTable Clone()
    {
        StoreTable clone = new StoreTable();

        foreach (KeyValuePair<int, StoreTableEntry> pair in m_mapEntry)
        {
            StoreTableEntry key = pair.Value.Clone();
            clone.m_mapEntry.Add(pair.Key, key);
        }
        clone.ComputerOrderCount();

        return clone;
    }
#endregion //Copy from ProjectBeta

    /// <summary>
    /// The entry is stored only when the key is unused. For a duplicate key the first entry stays
    /// in the map, and the returned one is filled by its row but kept nowhere in this table.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        StoreTableEntry buy = new StoreTableEntry();
		if(!m_mapEntry.ContainsKey(iKey))
			m_mapEntry.Add(iKey,buy);
        return buy;
    }
	
	/// <summary>
	/// Linear scan that returns the first entry, in dictionary enumeration order, whose item ID and
	/// count both match, or null if none does.
	/// </summary>
	public StoreTableEntry GetStoreTableEntry(int iItemID,int iCount){
		foreach(StoreTableEntry entry in m_mapEntry.Values)
		{
			if(entry.m_iItemID==iItemID&&entry.m_iNums==iCount){
				return entry;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Matches the item ID only. If several rows sell one item at different counts, enumeration
	/// order decides which entry is returned.
	/// </summary>
	public StoreTableEntry GetStoreTableEntry(int iItemID)
	{
		foreach(StoreTableEntry entry in m_mapEntry.Values)
		{
			if(entry.m_iItemID==iItemID){
				return entry;
			}
		}
		
		return null;
	}

    /// <summary>
    /// m_iOrderCount is not reset here, so it can keep the maximum from an earlier load.
    /// </summary>
    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
        m_vHuamnWeapon.Clear();
        m_vHuamnWeaponMarket.Clear();
        m_vHuamnArmor.Clear();
        m_vHuamnArmorMarket.Clear();
        m_vRobotWeapon.Clear();
        m_vRobotWeaponMarket.Clear();
        m_vRobotArmor.Clear();
        m_vRobotArmorMarket.Clear();
        m_vItem.Clear();
        m_vItemMarket.Clear();
        m_vBank.Clear();
        m_vBankMarket.Clear();
        m_vHUDShop.Clear();
    }
    protected override void AfterLoad()
    {
        ComputerOrderCount();
    }
    /// <summary>
    /// Routes each entry by m_iType and, for types 1 to 5, by m_iMoneyType. An entry matching no
    /// branch stays in the map but appears in no list. Each entry is inserted at index m_iOrderID
    /// when that index is below the list's count, and appended otherwise. Example: order IDs
    /// visited as 2, 0, 1 give [2], then [0,2], then [0,1,2]. Visiting 5 then 1 gives [5,1], so the
    /// final order depends on enumeration order.
    /// </summary>
    public void ComputerOrderCount()
    {
        m_vHuamnWeapon.Clear();
        m_vHuamnWeaponMarket.Clear();
        m_vHuamnArmor.Clear();
        m_vHuamnArmorMarket.Clear();
        m_vRobotWeapon.Clear();
        m_vRobotWeaponMarket.Clear();
        m_vRobotArmor.Clear();
        m_vRobotArmorMarket.Clear();
        m_vItem.Clear();
        m_vItemMarket.Clear();
        m_vBank.Clear();
        m_vBankMarket.Clear();
        m_vHUDShop.Clear();

        foreach (StoreTableEntry entry in m_mapEntry.Values)
        {
            if (entry.m_iType == 1)//weapon
            {
                // Money types 0, 1, 4 and 11 go to the normal list and 3 to the market list. Any
                // other money type leaves the entry out of this category.
                if (entry.m_iMoneyType == 0 || //"现金"
                    entry.m_iMoneyType == 1 || //"游戏币"
                    entry.m_iMoneyType == 4 || //"宝石"
                    entry.m_iMoneyType == 11)//"鲜血"
                {
                    if (entry.m_iOrderID < this.m_vHuamnWeapon.Count)
                        this.m_vHuamnWeapon.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vHuamnWeapon.Add(entry);
                }
                else if (entry.m_iMoneyType == 3) //"自有商店游戏币"
                {
                    if (entry.m_iOrderID < this.m_vHuamnWeaponMarket.Count)
                        this.m_vHuamnWeaponMarket.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vHuamnWeaponMarket.Add(entry);
                }
            }
            else if (entry.m_iType == 2) //armor
            {
                if (entry.m_iMoneyType == 0 || //"现金"
                    entry.m_iMoneyType == 1 || //"游戏币"
                    entry.m_iMoneyType == 4 || //"宝石"
                    entry.m_iMoneyType == 11)//"鲜血"
                {
                    if (entry.m_iOrderID < this.m_vHuamnArmor.Count)
                        this.m_vHuamnArmor.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vHuamnArmor.Add(entry);
                }
                else if (entry.m_iMoneyType == 3) //"自有商店游戏币"
                {
                    if (entry.m_iOrderID < this.m_vHuamnArmorMarket.Count)
                        this.m_vHuamnArmorMarket.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vHuamnArmorMarket.Add(entry);
                }
            }
            else if (entry.m_iType == 3)//weaponRobot
            {
                if (entry.m_iMoneyType == 0 || //"现金"
                    entry.m_iMoneyType == 1 || //"游戏币"
                    entry.m_iMoneyType == 4 || //"宝石"
                    entry.m_iMoneyType == 11)//"鲜血"
                {
                    if (entry.m_iOrderID < this.m_vRobotWeapon.Count)
                        this.m_vRobotWeapon.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vRobotWeapon.Add(entry);
                }
                else if (entry.m_iMoneyType == 3) //"自有商店游戏币"
                {
                    if (entry.m_iOrderID < this.m_vRobotWeaponMarket.Count)
                        this.m_vRobotWeaponMarket.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vRobotWeaponMarket.Add(entry);
                }
            }
            else if (entry.m_iType == 4)//armorRobot
            {
                if (entry.m_iMoneyType == 0 || //"现金"
                    entry.m_iMoneyType == 1 || //"游戏币"
                    entry.m_iMoneyType == 4 || //"宝石"
                    entry.m_iMoneyType == 11)//"鲜血"
                {
                    if (entry.m_iOrderID < this.m_vRobotArmor.Count)
                        this.m_vRobotArmor.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vRobotArmor.Add(entry);
                }
                else if (entry.m_iMoneyType == 3)            //"自有商店游戏币"
                {
                    if (entry.m_iOrderID < this.m_vRobotArmorMarket.Count)
                        this.m_vRobotArmorMarket.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vRobotArmorMarket.Add(entry);
                }
            }
            else if (entry.m_iType == 5)//item
            {
                if (entry.m_iMoneyType == 0 || //"现金"
                    entry.m_iMoneyType == 1 || //"游戏币"
                    entry.m_iMoneyType == 4 || //"宝石"
                    entry.m_iMoneyType == 11)//"鲜血"
                {
                    if (entry.m_iOrderID < this.m_vItem.Count)
                        this.m_vItem.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vItem.Add(entry);
                }
                else if (entry.m_iMoneyType == 3) //"自有商店游戏币"
                {
                    if (entry.m_iOrderID < this.m_vItemMarket.Count)
                        this.m_vItemMarket.Insert(entry.m_iOrderID, entry);
                    else
                        this.m_vItemMarket.Add(entry);
                }
            }
            else if (entry.m_iType == 6) //bank
            {
                // Bank and HUD shop entries are placed without checking the money type.
                if (entry.m_iOrderID < this.m_vBank.Count)
                    this.m_vBank.Insert(entry.m_iOrderID, entry);
                else
                    this.m_vBank.Add(entry);
            }
            else if (entry.m_iType == 7) //HUD shop
            {
                if (entry.m_iOrderID < this.m_vHUDShop.Count)
                    this.m_vHUDShop.Insert(entry.m_iOrderID, entry);
                else
                    this.m_vHUDShop.Add(entry);
            }

            // Ends as the largest order ID seen, including entries placed in no list. This method
            // only ever raises the value.
            if (entry.m_iOrderID > this.m_iOrderCount)
                m_iOrderCount = entry.m_iOrderID;
        }
    }

    /// <summary>
    /// The current level comes from PC_Lv, and each category's last shown level comes from
    /// ShopTypeShowedPlayerLevel0 to 3. Both default to 1.
    /// </summary>
    public bool IsAnyItemContainLevel()
    {
        int newLV = MPlayerPrefab.GetInt("PC_Lv", 1);
        for (int i = 0; i < 4; i++)
        {
            int oldLV = MPlayerPrefab.GetInt("ShopTypeShowedPlayerLevel" + i, 1);
            // The zero-based key suffix i maps to store type i+1. A category is checked only if
            // its saved level is below the current one. Example: saved 5, current 8, and a weapon
            // with limit 7 returns true.
            if (oldLV < newLV && IsItemContainLevel(i+1, oldLV, newLV))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Types 1 to 4 check both the normal and the market list; any other type returns false.
    /// </summary>
    public bool IsItemContainLevel(int iType, int oldLV, int newLV)
    {
        if (iType == 1) //human weapon
            return _IsItemContainLevel(m_vHuamnWeapon, oldLV, newLV) || 
                _IsItemContainLevel(m_vHuamnWeaponMarket, oldLV, newLV);
        else if (iType == 2) //human armor
            return _IsItemContainLevel(m_vHuamnArmor, oldLV, newLV) || 
                _IsItemContainLevel(m_vHuamnArmorMarket, oldLV, newLV);
        else if (iType == 3) //robot weapon
            return _IsItemContainLevel(m_vRobotWeapon, oldLV, newLV) || 
                _IsItemContainLevel(m_vRobotWeaponMarket, oldLV, newLV);
        else if (iType == 4) //robot armor
            return _IsItemContainLevel(m_vRobotArmor, oldLV, newLV) || 
                _IsItemContainLevel(m_vRobotArmorMarket, oldLV, newLV);
        else
            return false;
    }

    private bool _IsItemContainLevel(List<StoreTableEntry> list, int oldLV, int newLV)
    {
        foreach (StoreTableEntry entry in list)
        {
            // The range excludes oldLV and includes newLV. With oldLV 5 and newLV 8, limits 6, 7
            // and 8 match and 5 does not.
            if (entry.m_iLvLimit > oldLV && entry.m_iLvLimit <= newLV)
                return true;
        }
        return false;
    }
};
