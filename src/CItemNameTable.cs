/*
 * Loads item name rows keyed by name ID, each holding a name and a tip with double quotes
 * stripped. The map is cleared before each load, and a repeated key gets no new entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemNameTableEntry : GUtTableEntry
{
    public int m_iNameID = 0;                                     //이름 아이디    
    public string m_sName;                                        //이름
    public string m_sTip;                                        //Tip
    /// <summary>
    /// The row needs at least three fields, and int.Parse throws on a non-numeric ID.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_iNameID = int.Parse(sRow[0]);
        m_sName = sRow[1].Replace("\"", string.Empty);
		m_sTip = sRow[2].Replace("\"", string.Empty);
	}

}

public class CItemNameTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, ItemNameTableEntry> m_mapEntry = new Dictionary<int, ItemNameTableEntry>();

    public CItemNameTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    /// <summary>
    /// Returning null for a key already present keeps the entry made for its first row.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
        {
            return null;
        }

        ItemNameTableEntry pEntry = new ItemNameTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
