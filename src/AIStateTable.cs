using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// One state change: while the HP and distance conditions hold, the attribute m_iAttr is set to
/// m_iParam ten-thousandths of its base (NPCAI._UpdateAIState).
/// </summary>
public class AIStateEntry : GUtTableEntry
{
    public int m_iID = 0;
    public int m_iHPMin = 0;                //HP percent, inclusive
    public int m_iHPMax = 100;              //HP percent, inclusive
    public float m_fDistMin = 0.0f;         //distance to the target, inclusive
    public float m_fDistMax = 999.0f;       //distance to the target, inclusive
    public int m_iAttr = 0;                 //(int)CHAR_ATTR: eAttackSpeed or eMoveSpeed
    public int m_iParam = 0;                //ten-thousandths, 15000 = 1.5x
    public bool m_bEffect = false;          //play the "buff_mon" effect when it starts

    /// <summary>
    /// Columns (ai_state_change):
    /// 0 m_iID (int, key)
    /// 1 m_iHPMin (int, HP percent 0..100, inclusive)
    /// 2 m_iHPMax (int, HP percent 0..100, inclusive)
    /// 3 m_fDistMin (float, distance to the target, inclusive)
    /// 4 m_fDistMax (float, inclusive; e.g. 999 for no limit)
    /// 5 m_iAttr (int, (int)CHAR_ATTR.eAttackSpeed = 19 or (int)CHAR_ATTR.eMoveSpeed = 21)
    /// 6 m_iParam (int, ten-thousandths of the base, e.g. 15000)
    /// 7 m_bEffect (0 or 1)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iID = int.Parse(sRow[j]); j++;
        m_iHPMin = int.Parse(sRow[j]); j++;
        m_iHPMax = int.Parse(sRow[j]); j++;
        m_fDistMin = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fDistMax = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_iAttr = int.Parse(sRow[j]); j++;
        m_iParam = int.Parse(sRow[j]); j++;
        m_bEffect = int.Parse(sRow[j]) != 0; j++;
    }

    /// <summary>
    /// hpRate is the HP percent, dist the distance to the current target; with first set the
    /// distance is not tested (no target yet).
    /// </summary>
    public bool CheckCondition(int hpRate, float dist, bool first)
    {
        if (hpRate < m_iHPMin || hpRate > m_iHPMax)
            return false;

        if (!first && (dist < m_fDistMin || dist > m_fDistMax))
            return false;

        return true;
    }
}

public class AIStateTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, AIStateEntry> m_mapEntry = new Dictionary<int, AIStateEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey) == true)
        {
            return null;
        }

        AIStateEntry pEntry = new AIStateEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
