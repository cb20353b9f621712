using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One daily quest. A quest is done when the daily counter picked by its limits reaches
/// m_iAddLimit1 (see AchievementCheck.UpdateQuest*).
/// </summary>
public class QuestTableEntry : GUtTableEntry
{
    public enum QuestMainLimit
    {
        KillNPCAmount = 1,
        ComboAmount = 2,
        PerfectClearAmount = 3,
        Gold = 4,
    }

    // 0 means no weapon filter, so Sword starts at 1.
    public enum QuestAddLimit2
    {
        Sword = 1,
        Spear = 2,
        Lance = 3,
        RideSkill = 4,
        SuperCombo = 5,
    }

    public int m_iQuestID = 0;
    public int m_iQuestLV = 0;                      //reward lookup level in quest_reward_table
    public int m_iQuestTextID = 0;                  //row in quest_text_table
    public QuestMainLimit m_MainLimit;              //what is counted
    public int m_iAddLimit1 = 0;                    //target amount
    public QuestAddLimit2 m_AddLimit2;              //weapon/skill filter, 0 = none
    public int m_iAddLimit3 = 0;                    //scene level filter, 0 = any level

    /// <summary>
    /// Columns (quest_table):
    /// 0 m_iQuestID (int, key)
    /// 1 m_iQuestLV (int; 101..103 are kept for the 3/4/5-quest bonus rewards, don't use them here)
    /// 2 m_iQuestTextID (int, ID in quest_text_table)
    /// 3 m_MainLimit (int: 1 KillNPCAmount, 2 ComboAmount, 3 PerfectClearAmount, 4 Gold)
    /// 4 m_iAddLimit1 (int, target amount, must be above 0)
    /// 5 m_AddLimit2 (int: 0 none, 1 Sword, 2 Spear, 3 Lance, 4 RideSkill, 5 SuperCombo;
    ///   ComboAmount uses only 0..3, PerfectClearAmount and Gold ignore it)
    /// 6 m_iAddLimit3 (int, scene level the quest counts in, e.g. 3 or 10002; 0 = any level)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iQuestID = int.Parse(sRow[j]); j++;
        m_iQuestLV = int.Parse(sRow[j]); j++;
        m_iQuestTextID = int.Parse(sRow[j]); j++;
        m_MainLimit = (QuestMainLimit)int.Parse(sRow[j]); j++;
        m_iAddLimit1 = int.Parse(sRow[j]); j++;
        m_AddLimit2 = (QuestAddLimit2)int.Parse(sRow[j]); j++;
        m_iAddLimit3 = int.Parse(sRow[j]); j++;
    }
}

public class QuestTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, QuestTableEntry> m_mapEntry = new Dictionary<int, QuestTableEntry>();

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

        QuestTableEntry pEntry = new QuestTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    public QuestTableEntry FindEntryByID(int id)
    {
        if (m_mapEntry.ContainsKey(id) == true)
        {
            return m_mapEntry[id];
        }
        return null;
    }
}
