/*
 * Loads suit rows holding an ID, an icon file name and a title ID. The map is cleared before each
 * load, and a repeated key keeps its first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSuitTableEntry : GUtTableEntry
{
    public int m_iID = 0;
    public string m_sIcon;
    public int m_TitleID = 0;

    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;
        m_sIcon = sRow[j]; j++;
        // The row needs at least three fields, and the first and third must parse as integers.
        m_TitleID = int.Parse(sRow[j]); j++;
    }

    /// <summary>
    /// Builds the resource path by putting "AchievementIcon/" in front of the stored file name.
    /// </summary>
    public string IconPath
    {
        get { return "AchievementIcon/" + m_sIcon; }
    }
}

public class CItemSuitTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, ItemSuitTableEntry> m_mapEntry = new Dictionary<int, ItemSuitTableEntry>();

    public CItemSuitTable()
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

        ItemSuitTableEntry pEntry = new ItemSuitTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
