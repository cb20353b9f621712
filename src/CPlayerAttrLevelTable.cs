/*
 * Loads per-level attribute rows. For each of attack, max HP, penetrate and armor, a row holds a
 * value followed by a Silver and a Gold column. The map is cleared before each load, and repeated
 * keys keep their first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlayerAttrLevelEntry : GUtTableEntry
{
    public int m_iLV = 0;
    public int m_iAtk = 0;
    public int m_iAtkSilver = 0;
    public int m_iAtkGold = 0;
    public int m_iMaxHP = 0;
    public int m_iMaxHPSilver = 0;
    public int m_iMaxHPGold = 0;
    public int m_iPenetrate = 0;
    public int m_iPenetrateSilver = 0;
    public int m_iPenetrateGold = 0;
    public int m_iArmor = 0;
    public int m_iArmorSilver = 0;
    public int m_iArmorGold = 0;

    public override void _Update(string[] sRow)
    {
        // Values sit at columns 1, 4, 7 and 10, with Silver one column after each and Gold two
        // columns after. The row needs all thirteen fields as integers.
        m_iLV = int.Parse(sRow[0]);                    //index
        m_iAtk = int.Parse(sRow[1]);
        m_iAtkSilver = int.Parse(sRow[2]);
        m_iAtkGold = int.Parse(sRow[3]);
        m_iMaxHP = int.Parse(sRow[4]);
        m_iMaxHPSilver = int.Parse(sRow[5]);
        m_iMaxHPGold = int.Parse(sRow[6]);
        m_iPenetrate = int.Parse(sRow[7]);
        m_iPenetrateSilver = int.Parse(sRow[8]);
        m_iPenetrateGold = int.Parse(sRow[9]);
        m_iArmor = int.Parse(sRow[10]);
        m_iArmorSilver = int.Parse(sRow[11]);
        m_iArmorGold = int.Parse(sRow[12]);
    }
}

public class CPlayerAttrLevelTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CPlayerAttrLevelEntry> m_mapEntry = new Dictionary<int, CPlayerAttrLevelEntry>();

    public CPlayerAttrLevelTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
        {
            return null;
        }

        CPlayerAttrLevelEntry pEntry = new CPlayerAttrLevelEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
