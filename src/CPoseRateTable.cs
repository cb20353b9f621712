/*
 * Loads pose rate rows keyed by pose name instead of the numeric loader key. _MakeEntry always
 * makes a fresh entry, and _Loaded files it under its parsed name, so the first row for a name
 * wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public class CPoseRateEntry : GUtTableEntry
{
    public string m_sPoseName;
    public int m_iAttackRate = 0;
    public int m_iPenetrate = 0;
    public float m_fHitBackDistance = 0.0f;
    public float m_fCastingTime = 0.0f;
    public string m_sSFX;
    public string m_sSound;


    /// <summary>
    /// Column 0 is not read. The floats are parsed with the invariant culture, so "0.5" reads the
    /// same on every locale.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_sPoseName = sRow[1].Replace("\"", string.Empty);
        m_iAttackRate = int.Parse(sRow[2]);
        m_iPenetrate = int.Parse(sRow[3]);
        
        m_fHitBackDistance = float.Parse(sRow[4], CultureInfo.InvariantCulture);
        m_fCastingTime = float.Parse(sRow[5], CultureInfo.InvariantCulture);
        m_sSFX = sRow[6].Replace("\"", string.Empty);
        m_sSound = sRow[7].Replace("\"", string.Empty);
    }

    /// <summary>
    /// Scales by 1/10000. For example, 15000 gives 1.5.
    /// </summary>
    public float AttackRate
    {
        get { return (m_iAttackRate * 0.0001f); }
    }

    /// <summary>
    /// Returns the stored integer as a float with no scaling.
    /// </summary>
    public float Penetrate
    {
        get { return (m_iPenetrate); }
    }
}

public class CPoseRateTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<string, CPoseRateEntry> m_mapEntry = new Dictionary<string, CPoseRateEntry>();

    public CPoseRateTable()
    {
    }

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        return new CPoseRateEntry();
    }

    /// <summary>
    /// Runs after _Update has filled the entry, which is why the name is known here. A name already
    /// present is dropped.
    /// </summary>
    protected override void _Loaded(GUtTableEntry entry)
    {
        CPoseRateEntry pEntry = (CPoseRateEntry)entry;
        if (m_mapEntry.ContainsKey(pEntry.m_sPoseName) == false)
        {
            m_mapEntry.Add(pEntry.m_sPoseName, pEntry);
        }
    }
}
