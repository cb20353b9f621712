/*
 * Loads drop lists keyed by drop ID. Each row is the ID followed by pairs of item ID and count,
 * collected into a per-entry map. The table map is cleared before each load, and repeated drop IDs
 * keep their first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPresentEntry : GUtTableEntry
{
    public int m_iID = 0;                                   //drop id
    public Dictionary<int, int> m_Present = new Dictionary<int, int>();     //item

    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;                        //index

        // Pairs start at index 1, and a trailing unpaired field is ignored since the loop stops
        // before the last index. Empty fields read as 0, and pairs with a zero ID or count are
        // skipped. A repeated item ID keeps its first count. For example,
        // "7","101","2","","","101","5" gives 101 mapped to 2.
        for (int i = j; i < sRow.Length - 1; i += 2)                   // get list
        {
            int iItemID = int.Parse(sRow[i] != string.Empty ? sRow[i] : "0");
            int iItemCount = int.Parse(sRow[i + 1] != string.Empty ? sRow[i + 1] : "0");
            if (iItemID != 0 && iItemCount != 0)
            {
                if (m_Present.ContainsKey(iItemID) == false)
                {
                    m_Present.Add(iItemID, iItemCount);
                }
            }
        }
    }
}

public class CPresentTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CPresentEntry> m_mapEntry = new Dictionary<int, CPresentEntry>();

    public CPresentTable()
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

        CPresentEntry pEntry = new CPresentEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
