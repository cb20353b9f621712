/*
 * Loads login reward rows, each tied to a day from 1 to 7 of a repeating week.
 * IsAnyLoginRewardNotReceived works out the current reward day from the stored day and claim date.
 * It reports whether any entry for that day has no received flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CLoginRewardEntry : GUtTableEntry
{
    public int m_iID = 0;
    public string m_sIcon;                                   //파일이름
    public int m_iGroup = 0;
    public int m_iDay = 0;
    public int m_iRewardType = 0;
    public int m_iRewardValue = 0;

    public Texture m_tIcon = null;
    public int m_iCurDay = 0;
    public bool m_bReceive = false;

    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iID = int.Parse(sRow[j]); j++;                //index
        m_sIcon = sRow[j]; j++;
        m_iGroup = int.Parse(sRow[j]); j++;
        m_iDay = int.Parse(sRow[j]); j++;
        m_iRewardType = int.Parse(sRow[j]); j++;
        m_iRewardValue = int.Parse(sRow[j]); j++;

        // m_tIcon, m_iCurDay and m_bReceive are not read from the row. m_iCurDay starts equal to
        // the table day.
        m_iCurDay = m_iDay;
    }

    /// <summary>
    /// Folds a running day count into 1 to 7. For example, day 9 gives ((8 % 7) + 1) = 2. Days
    /// below 1 are not folded, since C# % keeps the sign of the dividend, so day 0 gives 0.
    /// </summary>
    public bool IsRewardDay(int iDay)
    {
        iDay = ((iDay - 1) % 7) + 1;
        if (m_iDay == iDay)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for the entry one day after the folded day, wrapping 7 to 1. For example, day 14 folds
    /// to 7 and matches an entry with day 1.
    /// </summary>
    public bool IsRewardNextDay(int iDay)
    {
        iDay = ((iDay - 1) % 7) + 1;
        if (m_iDay == iDay + 1 || (iDay == 7 && m_iDay == 1))
        {
            return true;
        }

        return false;
    }
}

public class CLoginRewardTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CLoginRewardEntry> m_mapEntry = new Dictionary<int, CLoginRewardEntry>();

    public CLoginRewardTable()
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

        CLoginRewardEntry pEntry = new CLoginRewardEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    /// <summary>
    /// Reads CommonData.m_pLoginRewardTable rather than this instance's map. The received flag for
    /// each entry is stored as "LoginRewardReceived" plus its ID, with 0 meaning not received.
    /// </summary>
    public bool IsAnyLoginRewardNotReceived()
    {
        int iRewardDay = MPlayerPrefab.GetInt("LoginRewardDay", 1);
        string strRewardDate = MPlayerPrefab.GetString("LoginRewardDate", string.Empty);

        if (strRewardDate != string.Empty)
        {
            // The stored date string is compared with today's default-format string. Any
            // difference, even several days, adds exactly one to the reward day, and no stored
            // date leaves it as stored (default 1).
            if(strRewardDate != DateTime.Today.ToString())
            {
                iRewardDay++;
            }
        }

        foreach (CLoginRewardEntry en in CommonData.m_pLoginRewardTable.m_mapEntry.Values)
        {
            if (en.IsRewardDay(iRewardDay) == true)
            {
                if (MPlayerPrefab.GetInt("LoginRewardReceived" + en.m_iID, 0) == 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
