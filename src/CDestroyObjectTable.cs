/*
 * Loads rows that place objects in scenes and groups them by scene name. Each row is parsed into a
 * CDestroyObjectEntry, and _Loaded then files it in m_mapEntry under its scene, keyed by a running
 * number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class CDestroyObjectEntry : GUtTableEntry
{
    public int m_iIndex;
    public string m_sSceneName;
    public string m_sObjectName;
    public Vector3 m_vObjectPos;
    public Vector3 m_vObjectDir;
    public Vector3 m_vObjectScale;

    /// <summary>
    /// Not filled by the loading code here.
    /// </summary>
    public GameObject m_Object = null;

    public override void _Update(string[] sRow)
    {
        // Columns in order: index, scene name, object name, then position, direction and scale as
        // x, y, z floats each, 12 in all; the floats use the invariant culture.
        int iColumn = 0;
        m_iIndex = int.Parse(sRow[iColumn++]);
        m_sSceneName = sRow[iColumn++];
        m_sObjectName = sRow[iColumn++];

        float x = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        float y = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        float z = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        m_vObjectPos = new Vector3(x, y, z);

        x = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        y = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        z = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        m_vObjectDir = new Vector3(x, y, z);

        x = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        y = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        z = float.Parse(sRow[iColumn++], CultureInfo.InvariantCulture);
        m_vObjectScale = new Vector3(x, y, z);
    }
}

public class CDestroyObjectTable : GUtTableLoader
{
    /// <summary>
    /// Scene name to that scene's rows, keyed 0, 1, 2 and so on in load order; three rows for one
    /// scene get keys 0, 1 and 2.
    /// </summary>
    public Dictionary<string, Dictionary<int, CDestroyObjectEntry>> m_mapEntry = new Dictionary<string, Dictionary<int, CDestroyObjectEntry>>();

    /// <summary>
    /// 讀取前
    /// </summary>
    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // No per-key check is made, so each call makes a new entry and repeated keys are all kept.
        return new CDestroyObjectEntry();
    }
    protected override void _Loaded(GUtTableEntry entry)
    {
        CDestroyObjectEntry objInfo = (CDestroyObjectEntry)entry;
        if (m_mapEntry.ContainsKey(objInfo.m_sSceneName))
        {
            m_mapEntry[objInfo.m_sSceneName].Add(m_mapEntry[objInfo.m_sSceneName].Count, objInfo);
        }
        else
        {
            Dictionary<int, CDestroyObjectEntry> info = new Dictionary<int,CDestroyObjectEntry>();
            info.Add(info.Count, objInfo);
            m_mapEntry.Add(objInfo.m_sSceneName, info);
        }
    }
}
