using System.Collections.Generic;
using UnityEngine;

public class QuestRewardTableEntry : GUtTableEntry
{
    // QuestPage shows Silver, Gold and Exp with the icon ids 1 to 3, so the values stay as they are.
    public enum RewardType
    {
        Silver = 1,
        Gold = 2,
        Exp = 3,
        Item = 4,
    }

    public int m_iID = 0;
    public int m_iPlayerLV = 0;             //lowest player level the row is for
    public int m_iQuestLV = 0;              //QuestTableEntry.m_iQuestLV, or 101/102/103 for the bonus rewards
    public RewardType m_RewardType;
    public int m_iRewardValue = 0;          //amount (silver, gold, exp, or item count)
    public int m_iItemID = 0;               //item for RewardType.Item

    /// <summary>
    /// Columns (quest_reward_table):
    /// 0 m_iID (int, key, any unique number)
    /// 1 m_iPlayerLV (int, lowest player level the row is for; the row is used up to the next
    ///   higher m_iPlayerLV of the same quest level)
    /// 2 m_iQuestLV (int, a quest level of quest_table, or 101/102/103 = bonus after 3/4/5 quests)
    /// 3 m_RewardType (int: 1 Silver, 2 Gold, 3 Exp, 4 Item)
    /// 4 m_iRewardValue (int, amount)
    /// 5 m_iItemID (int, item_table ID for Item, else 0)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iID = int.Parse(sRow[j]); j++;
        m_iPlayerLV = int.Parse(sRow[j]); j++;
        m_iQuestLV = int.Parse(sRow[j]); j++;
        m_RewardType = (RewardType)int.Parse(sRow[j]); j++;
        m_iRewardValue = int.Parse(sRow[j]); j++;
        m_iItemID = int.Parse(sRow[j]); j++;
    }
}

public class QuestRewardTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, QuestRewardTableEntry> m_mapEntry = new Dictionary<int, QuestRewardTableEntry>();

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

        QuestRewardTableEntry pEntry = new QuestRewardTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    /// <summary>
    /// Of the rows for questLV, returns the one with the highest m_iPlayerLV not above playerLV,
    /// or null when there is none.
    /// </summary>
    public QuestRewardTableEntry FindEntryByLV(int playerLV, int questLV)
    {
        QuestRewardTableEntry tag = null;

        foreach (QuestRewardTableEntry item in m_mapEntry.Values)
        {
            if (item.m_iQuestLV == questLV && item.m_iPlayerLV <= playerLV)
            {
                if (tag == null || item.m_iPlayerLV > tag.m_iPlayerLV)
                {
                    tag = item;
                }
            }
        }

        return tag;
    }
}
