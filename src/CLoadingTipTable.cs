/*
 * Loads loading-screen tip rows, an index and a tip text, into a map keyed by ID. The map is
 * cleared before each load.
 */
using System.Collections.Generic;
using UnityEngine;

public class CLoadingTipEntry : GUtTableEntry
{
    public int m_iID = 0;
    public string m_sTip;

    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;                //index
        m_sTip = sRow[j]; j++;
    }
}

public class CLoadingTipTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CLoadingTipEntry> m_mapEntry = new Dictionary<int, CLoadingTipEntry>();

    public CLoadingTipTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    /// <summary>
    /// A key already present returns null, so the first row for that key stays in the map.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
        {
            return null;
        }

        CLoadingTipEntry pEntry = new CLoadingTipEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
