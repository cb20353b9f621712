/*
 * Loads suit name rows, an index and a name, into a map keyed by ID. The map is cleared before
 * each load, and repeated keys get no new entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSuitNameTableEntry : GUtTableEntry
{
    public int m_iID = 0;
    public string m_sName;      //이름

    /// <summary>
    /// Unlike the item name table, the name keeps any double quotes it has.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;                //index
        m_sName = sRow[j]; j++;           //이름
    }
}

public class CItemSuitNameTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, ItemSuitNameTableEntry> m_mapEntry = new Dictionary<int, ItemSuitNameTableEntry>();

    public CItemSuitNameTable()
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

        ItemSuitNameTableEntry pEntry = new ItemSuitNameTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
