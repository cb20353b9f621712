/*
 * Holds the parsed achievement rows keyed by their row key and answers lookups by type and by
 * achievement ID. It also reads each achievement's completion and reward state from MPlayerPrefab
 * under per-ID keys. _MakeEntry registers an empty entry, and AchievementTableEntry._Update fills
 * it from one row of strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementTableEntry : GUtTableEntry
{
	public int m_iKey;
	public int m_iID;
	public int m_iType;
	public string m_strAchievementName;
	public string m_strComment;
	public string m_strIconName;
	public int m_iScore;
    public int m_iArg1;
    public int m_iArg2;
    public int m_iArg3;
    public int m_iRewardType;
    public int m_iRewardValue;
	
	/// <summary>
	/// Columns are positional, 0 to 11. A short row throws IndexOutOfRangeException, and a
	/// non-numeric value in an int column throws FormatException.
	/// </summary>
	public override void _Update(string[] sRow)
	{
		m_iKey = int.Parse(sRow[0]);
		m_iID = int.Parse(sRow[1]);
		m_iType = int.Parse(sRow[2]);
		m_strAchievementName = sRow[3];
		m_strComment = sRow[4];
		m_strIconName = sRow[5];
		m_iScore = int.Parse(sRow[6]);
        m_iArg1 = int.Parse(sRow[7]);
        m_iArg2 = int.Parse(sRow[8]);
        m_iArg3 = int.Parse(sRow[9]);
        m_iRewardType = int.Parse(sRow[10]);
        m_iRewardValue = int.Parse(sRow[11]);
	}
}

public class AchievementTable : GUtTableLoader {

	public Dictionary<int, AchievementTableEntry> m_mapEntry = new Dictionary<int, AchievementTableEntry>();	

    /// <summary>
    /// Emptying the map before a load lets the table be loaded again without duplicate-key
    /// exceptions from Add in _MakeEntry.
    /// </summary>
    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }
	
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
	    AchievementTableEntry pEntry = new AchievementTableEntry();
	    m_mapEntry.Add(iKey, pEntry);
	    return(pEntry);
	}

    /// <summary>
    /// Clears the caller's list and refills it with every entry of that type, in dictionary
    /// enumeration order.
    /// </summary>
    public void FindEntryByType(AchievementType type, List<AchievementTableEntry> tagList)
    {
        tagList.Clear();
        foreach (AchievementTableEntry item in m_mapEntry.Values)
        {
            if (item.m_iType == (int)type)
            {
                tagList.Add(item);
            }
        }

        return;
    }

    /// <summary>
    /// Scans linearly on m_iID rather than on the dictionary key, and returns the first match or
    /// null.
    /// </summary>
    public AchievementTableEntry FindEntryByID(int id)
    {
        AchievementTableEntry tag = null;

        foreach (AchievementTableEntry item in m_mapEntry.Values)
        {
            if (item.m_iID == id)
            {
                tag = item;
                break;
            }
        }

        return tag;
    }

    /// <summary>
    /// Returns true when some achievement is finished (progress 100) but its reward is not yet
    /// marked received.
    /// </summary>
    public bool IsAnyAchievementNotReceived()
    {
        foreach (AchievementTableEntry item in m_mapEntry.Values)
        {
            //检查是否完成所有的成就
            if (false == IsAchievementFinished(item.m_iID))
            {
                continue;
            }

            //检查是否领取了奖励
            if (true == IsAchievementReceived(item.m_iID))
            {
                continue;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the key "Achievement" + ID, for example "Achievement5". Only a stored 100 counts as
    /// finished, and a missing key reads as -1.
    /// </summary>
    public bool IsAchievementFinished(int iID)
    {
        string key = "Achievement" + iID;
        if (MPlayerPrefab.GetInt(key, -1) == 100)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the key "AchievementReceived" + ID. Only 1 counts, and a missing key reads as 0.
    /// </summary>
    public bool IsAchievementReceived(int iID)
    {
        string key = "AchievementReceived" + iID;
        int bReceived = MPlayerPrefab.GetInt(key, 0);
        if (bReceived == 1)
        {
            return true;
        }

        return false;
    }
}
