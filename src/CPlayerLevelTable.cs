/*
 * Loads player level rows holding the level, the experience, max HP, attack and the maximum friend
 * count. The map is cleared before each load, and repeated keys keep their first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlayerLevelEntry : GUtTableEntry
{
    public int m_iLV = 0;
    public long m_lExp = 0;
    public int m_iMaxHP = 0;
    public int m_iAtk = 0;
    public int m_iMaxFriendNum = 0;                        //친구 최대 숫자

    public override void _Update(string[] sRow)
    {
        m_iLV = int.Parse(sRow[0]);                    //index
        // Experience is parsed as long, so it may go past the int range.
        m_lExp = long.Parse(sRow[1]);
        m_iMaxHP = int.Parse(sRow[2]);
        m_iAtk = int.Parse(sRow[3]);
        m_iMaxFriendNum = int.Parse(sRow[4]);          //친구 최대 숫자
    }
}

public class CPlayerLevelTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CPlayerLevelEntry> m_mapEntry = new Dictionary<int, CPlayerLevelEntry>();

    public CPlayerLevelTable()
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

        CPlayerLevelEntry pEntry = new CPlayerLevelEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
