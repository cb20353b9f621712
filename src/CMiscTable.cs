/*
 * Loads rows of twenty integer parameters keyed by row ID. Other code reads fixed rows and
 * indexes, such as row 11001 in CItemBag. After loading, rows 10016 and 10017 are paired into
 * CommonData.m_mapComboRewardTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMiscEntry : GUtTableEntry
{
    public int[] m_Params = new int[20];

    /// <summary>
    /// Every row needs at least twenty fields, and int.Parse throws on an empty or non-numeric one.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        for (int i = 0; i != m_Params.Length; i++)
        {
            m_Params[i] = int.Parse(sRow[i]);
        }
    }
}

public class CMiscTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CMiscEntry> m_mapEntry = new Dictionary<int, CMiscEntry>();

    public CMiscTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        CMiscEntry pEntry = new CMiscEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    /// <summary>
    /// Index i of row 10016 holds a trigger count, and the same index of row 10017 holds its value.
    /// For example, 50 and 10 at index 3 add 50 mapped to 10. Index 0 and zero counts are skipped,
    /// and a count already in the map keeps its value, including one from an earlier load, since
    /// this map is not cleared here.
    /// </summary>
    protected override void AfterLoad()
    {
        if (m_mapEntry.ContainsKey(10016) == true && m_mapEntry.ContainsKey(10017) == true)
        {
            for (int i = 1; i < m_mapEntry[10016].m_Params.Length; i++)
            {
                int iTriggerCount = m_mapEntry[10016].m_Params[i];
                if (iTriggerCount != 0)
                {
                    if (CommonData.m_mapComboRewardTime.ContainsKey(iTriggerCount) == false)
                    {
                        CommonData.m_mapComboRewardTime.Add(iTriggerCount, m_mapEntry[10017].m_Params[i]);
                    }
                }
            }
        }
    }
}
