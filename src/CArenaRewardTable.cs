/*
 * Loads arena reward rows the same way: m_mapEntry by row key, and m_mapArenaReward by arena id,
 * then difficulty. The InsertToMap callback fills the second map once _Update has parsed a row.
 */
using System;
using System.Collections.Generic;

public class CArenaRewardEntry : GUtTableEntry
{
    public Int32 m_iArenaID;
    public Int32 m_iDifficulty;
    public Single m_fGoldPercentage;

    /// <summary>
    /// _Update calls this without a null check; _MakeEntry sets it.
    /// </summary>
    public Action<CArenaRewardEntry> m_fnCallback;

    public override void _Update(string[] sRow)
    {
        m_iArenaID = Int32.Parse(sRow[1]);
        m_iDifficulty = Int32.Parse(sRow[2]);
        // Single.Parse without a culture uses the current culture's decimal separator.
        m_fGoldPercentage = Single.Parse(sRow[3]);

        m_fnCallback(this);
    }
}

public class CArenaRewardTable : GUtTableLoader
{
    public Dictionary<Int32, CArenaRewardEntry> m_mapEntry = new Dictionary<Int32, CArenaRewardEntry>();
    public Dictionary<Int32, Dictionary<Int32, CArenaRewardEntry>> m_mapArenaReward = new Dictionary<Int32, Dictionary<Int32, CArenaRewardEntry>>();

    /// <summary>
    /// 讀取前
    /// </summary>
    protected override void BeforeLoad()
    {
        // Both maps are cleared, so a reload takes the new rows for each arena and difficulty.
        m_mapEntry.Clear();
        m_mapArenaReward.Clear();
    }

    protected override GUtTableEntry _MakeEntry(Int32 iKey)
    {
        // A repeated key gets null, and the earlier entry is kept.
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        CArenaRewardEntry entry = new CArenaRewardEntry();
        entry.m_fnCallback = InsertToMap;

        m_mapEntry.Add(iKey, entry);
        return entry;
    }

    private void InsertToMap(CArenaRewardEntry pEntry)
    {
        if (!m_mapArenaReward.ContainsKey(pEntry.m_iArenaID))
            m_mapArenaReward.Add(pEntry.m_iArenaID, new Dictionary<Int32, CArenaRewardEntry>());

        // The first row for an arena and difficulty is the one kept.
        if (!m_mapArenaReward[pEntry.m_iArenaID].ContainsKey(pEntry.m_iDifficulty))
            m_mapArenaReward[pEntry.m_iArenaID].Add(pEntry.m_iDifficulty, pEntry);
    }
}
