/*
 * Loads level tips keyed by their row key, each with a player level, name, icon name and comment,
 * and lists the tips for one exact level. _MakeEntry registers an empty entry under its key, and
 * _Update fills it from the row's five columns.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelTipTableEntry : GUtTableEntry
{
    public int m_iKey;
    
    public int m_iPlayerLevel;
    public string m_strTipName;
    public string m_strIconName;
    public string m_strComment;

    /// <summary>
    /// Columns 0 and 1 must parse as integers, and a row with fewer than five columns throws
    /// IndexOutOfRangeException.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_iKey = int.Parse(sRow[0]);
        m_iPlayerLevel = int.Parse(sRow[1]);
        m_strTipName = sRow[2];
        m_strIconName = sRow[3];
        m_strComment = sRow[4];
    }
}

public class LevelTipTable : GUtTableLoader {

    public Dictionary<int, LevelTipTableEntry> m_mapEntry = new Dictionary<int, LevelTipTableEntry>();	

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }
	
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
	    LevelTipTableEntry pEntry = new LevelTipTableEntry();
	    m_mapEntry.Add(iKey, pEntry);
	    return(pEntry);
	}

    /// <summary>
    /// Clears the caller's list, then adds each tip whose level equals playerLevel exactly; tips
    /// for lower levels are not included.
    /// </summary>
    public void FindEntryByPlayerLevel(int playerLevel, List<LevelTipTableEntry> tagList)
    {
        tagList.Clear();
        foreach (LevelTipTableEntry item in m_mapEntry.Values)
        {
            if (item.m_iPlayerLevel == playerLevel)
            {
                tagList.Add(item);
            }
        }

        return;
    }
}
