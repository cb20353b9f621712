using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// Summon done every m_fTime seconds by a monster or scene object (NPCAI, SObjAI).
/// </summary>
public class AISummonEntry : GUtTableEntry
{
    public int m_iID = 0;
    public float m_fTime = 0.0f;            //seconds between summons
    public bool m_bInside = false;          //true: at the summoner, false: around the player
    public int m_iMonsterID = 0;            //monster_table index
    public int m_iMonsterAI = 0;            //ai ID of the summoned monsters
    public int m_iNumber = 0;               //monsters per summon

    /// <summary>
    /// Columns (ai_summon):
    /// 0 m_iID (int, key; AIEntry.m_iSummonID)
    /// 1 m_fTime (float, seconds between summons, above 0)
    /// 2 m_bInside (0 or 1; 1 = at the summoner's position, 0 = around the player)
    /// 3 m_iMonsterID (int, monster_table index, e.g. 10101)
    /// 4 m_iMonsterAI (int, ai ID)
    /// 5 m_iNumber (int, monsters per summon)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iID = int.Parse(sRow[j]); j++;
        m_fTime = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_bInside = int.Parse(sRow[j]) != 0; j++;
        m_iMonsterID = int.Parse(sRow[j]); j++;
        m_iMonsterAI = int.Parse(sRow[j]); j++;
        m_iNumber = int.Parse(sRow[j]); j++;
    }
}

public class AISummonTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, AISummonEntry> m_mapEntry = new Dictionary<int, AISummonEntry>();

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

        AISummonEntry pEntry = new AISummonEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
