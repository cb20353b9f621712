/*
 * Loads scene music rows, an index, a scene name and a music name, into a map keyed by ID. The map
 * is cleared before each load, and repeated keys keep their first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSceneMusicEntry : GUtTableEntry
{
    public int m_iIndex = 0;
    public string m_sSceneName;
    public string m_sSceneMusic;

    /// <summary>
    /// Names are stored as read, quotes included, and the row needs at least three fields.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iIndex = int.Parse(sRow[j]); j++;                //index
        m_sSceneName = sRow[j]; j++;                          
        m_sSceneMusic = sRow[j]; j++;                          
    }
}

public class CSceneMusicTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, CSceneMusicEntry> m_mapEntry = new Dictionary<int, CSceneMusicEntry>();

    public CSceneMusicTable()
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

        CSceneMusicEntry pEntry = new CSceneMusicEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
