/*
 * Holds drop-content entries by key and clears them before each load.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDropContentTable : GUtTableLoader
{
    public Dictionary<int, CDropContentEntry> m_mapEntry = new Dictionary<int, CDropContentEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key gets null, and the first entry stays.
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        CDropContentEntry entry = new CDropContentEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
