/*
 * Loads arena condition rows into two lookups: m_mapEntry by row key, and m_mapArenaCondition by
 * arena id, then difficulty. _MakeEntry registers each new entry and gives it InsertToMap as a
 * callback, and _Update parses the row and then calls back to file the entry.
 */
using System;
using System.Collections.Generic;

public class CArenaConditionEntry : GUtTableEntry
{
    public Int32 m_iArenaID;
    public Int32 m_iDifficulty;
    public Int32 m_iSilver;
    public Int32 m_iLevel;

    /// <summary>
    /// _Update calls this without a null check; _MakeEntry sets it.
    /// </summary>
    public Action<CArenaConditionEntry> m_fnCallback;

    public override void _Update(string[] sRow)
    {
        // Column 0 is not read here; columns 1 to 4 must be integers, or Int32.Parse throws.
        m_iArenaID = Int32.Parse(sRow[1]);
        m_iDifficulty = Int32.Parse(sRow[2]);
        m_iSilver = Int32.Parse(sRow[3]);
        m_iLevel = Int32.Parse(sRow[4]);

        m_fnCallback(this);
    }
}

public class CArenaConditionTable : GUtTableLoader
{
    public Dictionary<Int32, CArenaConditionEntry> m_mapEntry = new Dictionary<Int32, CArenaConditionEntry>();
    public Dictionary<Int32, Dictionary<Int32, CArenaConditionEntry>> m_mapArenaCondition = new Dictionary<Int32, Dictionary<Int32, CArenaConditionEntry>>();

    /// <summary>
    /// 讀取前
    /// </summary>
    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
        m_mapArenaCondition.Clear();
    }

    protected override GUtTableEntry _MakeEntry(Int32 iKey)
    {
        // A repeated key gets null, and the first entry stays.
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CArenaConditionEntry entry = new CArenaConditionEntry();
        entry.m_fnCallback = InsertToMap;

        m_mapEntry.Add(iKey, entry);
        return entry;
    }

    private void InsertToMap(CArenaConditionEntry pEntry)
    {
        if (!m_mapArenaCondition.ContainsKey(pEntry.m_iArenaID))
            m_mapArenaCondition.Add(pEntry.m_iArenaID, new Dictionary<Int32, CArenaConditionEntry>());

        // When two rows share an arena and difficulty, the first one filed is kept here.
        if (!m_mapArenaCondition[pEntry.m_iArenaID].ContainsKey(pEntry.m_iDifficulty))
            m_mapArenaCondition[pEntry.m_iArenaID].Add(pEntry.m_iDifficulty, pEntry);
    }
}
