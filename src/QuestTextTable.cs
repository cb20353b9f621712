using System.Collections.Generic;
using UnityEngine;

public class QuestTextTableEntry : GUtTableEntry
{
    public int m_iID = 0;
    public string m_strQuestName;
    public string m_strQuestContent;

    /// <summary>
    /// Columns (quest_text_table, quest_text_table_cht, quest_text_table_cn):
    /// 0 m_iID (int, key; QuestTableEntry.m_iQuestTextID)
    /// 1 m_strQuestName (text)
    /// 2 m_strQuestContent (text; a literal \n is a line break)
    /// These files are loaded without comma replacement, so the texts hold no commas.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_iID = int.Parse(sRow[0]);
        m_strQuestName = sRow[1];
        m_strQuestContent = sRow[2];
    }
}

public class QuestTextTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, QuestTextTableEntry> m_mapEntry = new Dictionary<int, QuestTextTableEntry>();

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

        QuestTextTableEntry pEntry = new QuestTextTableEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    public QuestTextTableEntry FindEntryByID(int id)
    {
        if (m_mapEntry.ContainsKey(id) == true)
        {
            return m_mapEntry[id];
        }
        return null;
    }
}
