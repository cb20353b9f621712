/*
 * Holds one friend-bonus row as (friend count, rate) thresholds and looks up the rate that applies
 * to a given friend count. It also finds the next threshold above that count. Both lookups expect
 * the pairs to be in ascending count order.
 */
using System.Collections.Generic;

public struct SFriendBonus 
{
    public int m_iNum;
    public int m_iRate;
}

public class CFriendBonusEntry : GUtTableEntry 
{
    public List<SFriendBonus> m_vBonusData = new List<SFriendBonus>(); 

    /// <summary>
    /// Each call appends to the list and does not clear it. A trailing unpaired value is skipped
    /// because the loop needs both i and i+1.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        // add a first node with param [0,0]
        SFriendBonus sInit;
        sInit.m_iNum = 0;
        sInit.m_iRate = 0;
        m_vBonusData.Add(sInit);
        for (int i = 0; i < sRow.Length - 1; i+=2)
        {
            SFriendBonus sData;
            sData.m_iNum = int.Parse(sRow[i]);
            sData.m_iRate = int.Parse(sRow[i+1]);
            m_vBonusData.Add(sData);
        }
    }

    /// <summary>
    /// Returns the rate of the last node whose count is at or below iFriendNum, divided by 100. For
    /// nodes [0,0],[3,5],[6,10] and 4 friends, the result is 5/100 = 0.05.
    /// </summary>
    public float GetBonusPercentage(int iFriendNum)
    {
        int rate = (this.m_vBonusData.Count == 0) ? 0 : this.m_vBonusData[0].m_iRate;
        foreach (SFriendBonus node in this.m_vBonusData)
        {
            if (node.m_iNum > iFriendNum)
            {
                break;
            }
            rate = node.m_iRate;
        }
        return (rate / 100f);
    }

    /// <summary>
    /// With the same nodes and 4 friends this returns 6. Past the last threshold it returns
    /// int.MaxValue.
    /// </summary>
    public int GetNextRange(int iFriendNum)
    {
        foreach (SFriendBonus node in this.m_vBonusData)
        {
            if (node.m_iNum > iFriendNum)
            {
                return node.m_iNum;
            }
        }

        return int.MaxValue;
    }
}
