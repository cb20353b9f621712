using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// One AI: the behaviours it may pick (in priority order), its state changes, its summon and the
/// wait added to every behaviour's cooldown.
/// </summary>
public class AIEntry : GUtTableEntry
{
    public int m_iID = 0;
    public List<int> m_vBehavior = new List<int>();     //ai_behavior IDs, first whose condition holds is used
    public List<int> m_vAIStateID = new List<int>();    //ai_state_change IDs
    public int m_iSummonID = 0;                         //ai_summon ID, 0 = none
    public float m_fWaitTime = 0.0f;                    //seconds added to each behaviour's m_fCDTime

    /// <summary>
    /// Columns (ai):
    /// 0 m_iID (int, key; the AI id in level tables and ai_summon)
    /// 1 m_vBehavior (ai_behavior IDs as "1|2|3", tried in this order; empty = always the null AI)
    /// 2 m_vAIStateID (ai_state_change IDs as "1|2"; empty = none)
    /// 3 m_iSummonID (int, ai_summon ID; 0 = none)
    /// 4 m_fWaitTime (float, seconds)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iID = int.Parse(sRow[j]); j++;
        m_vBehavior = ParseIntList(sRow[j]); j++;
        m_vAIStateID = ParseIntList(sRow[j]); j++;
        m_iSummonID = int.Parse(sRow[j]); j++;
        m_fWaitTime = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
    }

    /// <summary>
    /// Reads "1|2|3" into a list; empty parts are skipped, so an empty cell gives an empty list.
    /// </summary>
    public static List<int> ParseIntList(string sCell)
    {
        List<int> list = new List<int>();
        foreach (string s in sCell.Split('|'))
        {
            if (s.Trim() != string.Empty)
            {
                list.Add(int.Parse(s));
            }
        }
        return list;
    }
}

public class AITable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, AIEntry> m_mapEntry = new Dictionary<int, AIEntry>();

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

        AIEntry pEntry = new AIEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
