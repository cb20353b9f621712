/*
 * Loads monster stat rows. The first field packs a monster ID and a level, and the model name and
 * the stats follow in fixed columns 1 to 14. Entries go into a map cleared before each load, and
 * repeated keys keep their first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMonsterEntry : GUtTableEntry
{
    public int m_iID = 0;
    public int m_iLv = 0;
    public string m_sModel;
    public int m_iExp = 0;
    public int m_iSilver = 0;
    public int m_iDropID = 0;
    public int m_iMaxHP = 0;
    public int m_iAtk = 0;
    public int m_iDef = 0;
    public int m_iPenetrate = 0;
    public int m_iArmor = 0;
    public int m_iSpeed = 0;
    public int m_iScore = 0;
    public int m_iSizeScale = 0;
    public int m_iMoveScale = 0;
    public int m_iAttackRangeScale = 0;

    public override void _Update(string[] sRow)
    {
        int iID = 0;
        iID = int.Parse(sRow[0]);               //index
        // The last two digits of the first field are the level and the rest is the ID. For
        // example, 12305 gives ID 123 and level 5, so levels range from 0 to 99.
        m_iID = iID / 100;
        m_iLv = iID % 100;

        // The model name is kept as read, with no quote stripping.
        m_sModel = sRow[1];
        m_iExp = int.Parse(sRow[2]);
        m_iSilver = int.Parse(sRow[3]);
        m_iDropID = int.Parse(sRow[4]);
        m_iMaxHP = int.Parse(sRow[5]);
        m_iAtk = int.Parse(sRow[6]);
        m_iDef = int.Parse(sRow[7]);
        m_iPenetrate = int.Parse(sRow[8]);
        m_iArmor = int.Parse(sRow[9]);
        m_iSpeed = int.Parse(sRow[10]);
        m_iScore = int.Parse(sRow[11]);
        m_iSizeScale = int.Parse(sRow[12]);
        m_iMoveScale = int.Parse(sRow[13]);
        m_iAttackRangeScale = int.Parse(sRow[14]);
    }
}

public class CMonsterTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CMonsterEntry> m_mapEntry = new Dictionary<int, CMonsterEntry>();

    public CMonsterTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    /// <summary>
    /// A key already present returns null, so no second entry is made for it.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
        {
            return null;
        }

        CMonsterEntry pEntry = new CMonsterEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
