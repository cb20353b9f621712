/*
 * Stores each row as raw strings keyed by ID. Row 0 serves as a header whose cells hold type
 * numbers. GetPoseName finds the header column equal to the given type and returns that column's
 * text from row id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPoseEntry : GUtTableEntry
{
    /// <summary>
    /// Holds every field of the row, including column 0.
    /// </summary>
    public List<string> m_sParams = new List<string>();

    public override void _Update(string[] sRow)
    {
        foreach(string s in sRow)
        {
            m_sParams.Add(s);
        }
    }
}

public class CPoseTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CPoseEntry> m_mapEntry = new Dictionary<int, CPoseEntry>();

    public CPoseTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }

        CPoseEntry pEntry = new CPoseEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }

    /// <summary>
    /// When id exists, row 0 must exist too or the indexer throws, and a non-numeric header cell
    /// makes int.Parse throw. Empty header cells are skipped but still counted. For example,
    /// headers "", "1", "2" with type 2 give column 2. Returns an empty string when id is missing
    /// or the column lies past the end of row id.
    /// </summary>
    public string GetPoseName(int id, int type)
    {
        string strPose = string.Empty;
        if (m_mapEntry.ContainsKey(id) == true)
        {
            int n = 0;
            foreach (string s in m_mapEntry[0].m_sParams)   //find index
            {
                if (s != string.Empty)
                {
                    if (int.Parse(s) == type)
                    {
                        break;
                    }
                }

                n++;
            }

            if (0 <= n && n < m_mapEntry[id].m_sParams.Count)
            {
                strPose = m_mapEntry[id].m_sParams[n];
            }
        }

        return strPose;
    }
}
