using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// Art settings of a monster model (MainController sets them on the spawned monster).
/// </summary>
public class MonsterArtEntry : GUtTableEntry
{
    public string m_sModel;
    public int m_iWeaponType = 0;               //weapon type for the monster_pose lookup
    public float m_fDeadTime = 0.0f;            //seconds the body stays after death
    public float m_fHitBackDistance = 0.0f;     //knock-back distance
    public float m_fHitBackTime = 0.0f;         //knock-back seconds
    public float m_fArtMoveSpeed = 0.0f;        //walk speed

    /// <summary>
    /// Columns (monster_art):
    /// 0 m_sModel (model name, key; CMonsterEntry.m_sModel, must not be a plain number)
    /// 1 m_iWeaponType (int, monster_pose weapon type)
    /// 2 m_fDeadTime (float, seconds, e.g. 2)
    /// 3 m_fHitBackDistance (float, e.g. 0.2)
    /// 4 m_fHitBackTime (float, seconds, e.g. 0.25)
    /// 5 m_fArtMoveSpeed (float, e.g. 0.3)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_sModel = sRow[j]; j++;
        m_iWeaponType = int.Parse(sRow[j]); j++;
        m_fDeadTime = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fHitBackDistance = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fHitBackTime = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fArtMoveSpeed = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
    }
}

public class MonsterArtTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<string, MonsterArtEntry> m_mapEntry = new Dictionary<string, MonsterArtEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(string sKey)
    {
        if (m_mapEntry.ContainsKey(sKey) == true)
        {
            return null;
        }

        MonsterArtEntry pEntry = new MonsterArtEntry();
        m_mapEntry.Add(sKey, pEntry);
        return pEntry;
    }
}
