/*
 * Loads login reward title and content text rows, keyed by ID. The map is cleared before each
 * load, and repeated keys keep their first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CLoginRewardNameEntry : GUtTableEntry
{
    public int m_iID = 0;
    public string m_sTitle;                                   //Title
    public string m_sContent;                                   //Content

    /// <summary>
    /// Text fields are stored as read, quotes included, and the row needs at least three fields.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;                //index
        m_sTitle = sRow[j]; j++;
        m_sContent = sRow[j]; j++;
    }
}

public class CLoginRewardNameTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CLoginRewardNameEntry> m_mapEntry = new Dictionary<int, CLoginRewardNameEntry>();

    public CLoginRewardNameTable()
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

        CLoginRewardNameEntry pEntry = new CLoginRewardNameEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
