using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maps each row key to a new gear entry and clears the map before each load. A repeated key makes
/// _MakeEntry return null.
/// </summary>
public class CGearTable : GUtTableLoader
{
    public Dictionary<int, CGearEntry> m_mapEntry = new Dictionary<int, CGearEntry>();
    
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
        CGearEntry gear = new CGearEntry();
        m_mapEntry.Add(iKey, gear);
        return gear;
    }

}
