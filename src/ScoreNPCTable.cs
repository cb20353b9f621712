using System.Collections.Generic;
using UnityEngine;

public class ScoreNPCTableEntry : GUtTableEntry
{
    public int m_iMonsterID = 0;
    public string m_strNPCIconName;
    public string m_strNPCName;

    /// <summary>
    /// Columns (score_npc_table, score_npc_table_cht):
    /// 0 m_iMonsterID (int, key; monster id without level, i.e. monster_table index / 100)
    /// 1 m_strNPCIconName (texture name under Resources/ScoreNPC/)
    /// 2 m_strNPCName (text, no commas)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_iMonsterID = int.Parse(sRow[0]);
        m_strNPCIconName = sRow[1];
        m_strNPCName = sRow[2];
    }
}

public class ScoreNPCTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, ScoreNPCTableEntry> m_mapEntry = new Dictionary<int, ScoreNPCTableEntry>();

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

        ScoreNPCTableEntry pEntry = new ScoreNPCTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
