/*
 * Parses influence rows into InfluenceEntry objects stored by key. The loader calls BeforeLoad to
 * empty the map, then calls _MakeEntry for each key, and fills the returned entry through _Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfluenceEntry : GUtTableEntry
{
    public int				m_iInfluenceID;
    public int				m_iEffectID;
    public int 				m_iValue;
    public int 				m_iEffectTime;
    public int				m_iDOT;
    public string			m_sSFX1;
    public string			m_sSFX2;
    public string			m_sSFX3;

	public InfluenceEntry()
	{
	}

    /// <summary>
    /// Columns are fixed by position: five integers, then three strings. int.Parse throws on a
    /// non-numeric cell, and a row shorter than eight cells throws on indexing.
    /// </summary>
    public override void _Update( string[] sRow )
    {
        m_iInfluenceID = int.Parse(sRow[0]);
        m_iEffectID = int.Parse(sRow[1]);
        m_iValue = int.Parse(sRow[2]);
        m_iEffectTime = int.Parse(sRow[3]);
        m_iDOT = int.Parse(sRow[4]);
        m_sSFX1 = sRow[5];
        m_sSFX2 = sRow[6];
        m_sSFX3 = sRow[7];
    }
}

public class InfluenceTable : GUtTableLoader
{
	public Dictionary<int, InfluenceEntry>				m_mapInfluences = new Dictionary<int, InfluenceEntry>();

	public InfluenceTable()
	{
	}

    protected override void BeforeLoad()
    {
		m_mapInfluences.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null and keeps the first entry. No second object is created for
        // it.
        if (m_mapInfluences.ContainsKey(iKey))
            return null;

        InfluenceEntry Entry = new InfluenceEntry();
		m_mapInfluences.Add(iKey, Entry);
        return Entry;
    }
}
