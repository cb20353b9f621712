using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// One behaviour: a chain of attack poses done in order, picked when the HP and distance
/// conditions hold, followed by a cooldown.
/// </summary>
public class AIBehaviorEntry : GUtTableEntry
{
    public int m_iID = 0;
    public int m_iHPMin = 0;                        //HP percent, inclusive
    public int m_iHPMax = 100;                      //HP percent, inclusive
    public float m_fDistMin = 0.0f;                 //distance to the target, inclusive
    public float m_fDistMax = 999.0f;               //distance to the target, inclusive
    public bool m_bFirstOnly = false;               //only when the AI starts
    public List<int> m_vAction = new List<int>();   //pose ids (monster_pose / boy_pose ... table keys)
    public float m_fCDTime = 0.0f;                  //seconds of cooldown after the last action
    public float m_fGoBack = 0.0f;                  //step back this far at cooldown if nearer, 0 = no
    public float m_fAttackRangeParam = 1.0f;        //scales the pose attack range

    /// <summary>
    /// Columns (ai_behavior):
    /// 0 m_iID (int, key)
    /// 1 m_iHPMin (int, HP percent 0..100, inclusive)
    /// 2 m_iHPMax (int, HP percent 0..100, inclusive)
    /// 3 m_fDistMin (float, distance to the target, inclusive)
    /// 4 m_fDistMax (float, inclusive; e.g. 999 for no limit)
    /// 5 m_bFirstOnly (0 or 1; 1 = only as the AI's first behaviour when it starts)
    /// 6 not read (100 in the table)
    /// 7 m_vAction (pose ids as "1|2|3", done in this order)
    /// 8 m_fCDTime (float, seconds)
    /// 9 m_fGoBack (float, distance; 0 = never step back)
    /// 10 m_fAttackRangeParam (float, e.g. 1)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iID = int.Parse(sRow[j]); j++;
        m_iHPMin = int.Parse(sRow[j]); j++;
        m_iHPMax = int.Parse(sRow[j]); j++;
        m_fDistMin = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fDistMax = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_bFirstOnly = int.Parse(sRow[j]) != 0; j++;
        j++;
        m_vAction = AIEntry.ParseIntList(sRow[j]); j++;
        m_fCDTime = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fGoBack = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fAttackRangeParam = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
    }

    /// <summary>
    /// hpRate is the HP percent, dist the distance to the current target. first is true only
    /// when the AI starts; there is no target then, so the distance is not tested.
    /// </summary>
    public bool CheckCondition(int hpRate, float dist, bool first)
    {
        if (m_bFirstOnly && !first)
            return false;

        if (hpRate < m_iHPMin || hpRate > m_iHPMax)
            return false;

        if (!first && (dist < m_fDistMin || dist > m_fDistMax))
            return false;

        return true;
    }
}

public class AIBehaviorTable : GUtTableLoader
{
    //Dictionary
    public Dictionary<int, AIBehaviorEntry> m_mapEntry = new Dictionary<int, AIBehaviorEntry>();

    // Used when none of an AI's behaviours holds: no actions, no cooldown, range 1.
    public AIBehaviorEntry m_pNullAI = new AIBehaviorEntry();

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

        AIBehaviorEntry pEntry = new AIBehaviorEntry();
        m_mapEntry.Add(iKey, pEntry);
        return pEntry;
    }
}
