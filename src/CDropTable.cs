/*
 * Loads drop rows, each an id followed by a list of integers, stored by key in m_mapEntry.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDropEntry : GUtTableEntry
{
    public int m_iID;

    public List<int> m_DropList = new List<int>();

    public override void _Update(string[] sRow)
    {
        int iColumn = 0;
        m_iID = int.Parse(sRow[iColumn++]);

        // Stops before the last column, so a row of id, a, b, c yields a and b; empty cells become
        // 0.
        for (int i = iColumn; i < sRow.Length - 1; i++)
        {
            int iValue = int.Parse(sRow[i] != string.Empty ? sRow[i] : "0");
            m_DropList.Add(iValue);
        }
    }
}

public class CDropTable : GUtTableLoader
{
    public Dictionary<int, CDropEntry> m_mapEntry = new Dictionary<int, CDropEntry>();

    /// <summary>
    /// 讀取前
    /// </summary>
    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key gets null, and the first entry is kept.
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CDropEntry entry = new CDropEntry();

        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
