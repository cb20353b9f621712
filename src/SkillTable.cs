/*
 * Parses skill rows into SkillEntry objects stored by key, using the same loader hooks as the
 * other tables. BeforeLoad empties the map, _MakeEntry supplies one entry per new key, and _Update
 * fills it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEntry : GUtTableEntry
{
	public int				m_iSkillID;
	public List<int> 		m_vPose = new List<int>();
	public string			m_sIcon;

	public SkillEntry()
	{
	}

	public override void _Update( string[] sRow )
	{
		int current = 0;

		m_iSkillID = int.Parse(sRow[current]);
		++current;

		m_sIcon = sRow[current];
		++current;

		// Columns after the ID and icon are pose IDs, read until a 0 or the row end. The row
		// 5,icon,3,7,0,9 gives poses 3 and 7.
		for (int i = current; i < sRow.Length;++i)
		{
			int pose = int.Parse(sRow[i]);
			if (pose == 0)
				break;

			m_vPose.Add(pose);
		}
	}
}

public class SkillTable : GUtTableLoader
{
	public Dictionary<int, SkillEntry>				m_mapEntry = new Dictionary<int, SkillEntry>();

	public SkillTable()
	{
	}

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // A repeated key returns null and keeps the first entry's poses.
        if (m_mapEntry.ContainsKey(iKey))
            return null;

        SkillEntry Entry = new SkillEntry();
        m_mapEntry.Add(iKey, Entry);
        return Entry;
    }
}
