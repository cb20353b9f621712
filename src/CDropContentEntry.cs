/*
 * Parses a drop-content row: column 0 is the id, followed by type and value pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CDropContent
{
    public int m_iType;
    public int m_iValue;
}

public class CDropContentEntry : GUtTableEntry
{
    public int m_iID;

    public Dictionary<int, CDropContent> m_DropMap = new Dictionary<int,CDropContent>();

    public override void _Update(string[] sRow)
    {
        int iColumn = 0;
        m_iID = int.Parse(sRow[iColumn++]);

        // Only whole pairs are read: with 6 columns, pairs come from columns 1–2 and 3–4, and
        // column 5 is skipped. Empty cells count as 0, and pairs are keyed 0, 1, 2 in order.
        for (int i = iColumn; i < sRow.Length - 1; i+=2)
        {
            CDropContent pContent = new CDropContent();
            pContent.m_iType = int.Parse(sRow[i] != string.Empty ? sRow[i] : "0");
            pContent.m_iValue = int.Parse(sRow[i + 1] != string.Empty ? sRow[i + 1] : "0");
            m_DropMap.Add(m_DropMap.Count, pContent);
        }
    }
}
