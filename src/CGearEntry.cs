/*
 * Reads a gear row holding an id, a model name, a drop id and a list of (x, y) positions, then
 * hands positions out one by one from a random start. The row's fields must come in that order,
 * with coordinates in invariant-culture format.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class CGearEntry : GUtTableEntry 
{
    public int m_iID;
    public string m_sModelName;
    public int m_iDropID;
    public List<Vector2> m_vPos = new List<Vector2>();
    private int m_iRandom;
    private int m_iRandomIndex;

    public override void _Update(string[] sRow) 
    {
        int curr = 0;
        m_iID = int.Parse(sRow[curr++]);
        m_sModelName = sRow[curr++];
        m_iDropID = int.Parse(sRow[curr++]);

        for (int i = curr; i < sRow.Length - 1; i += 2)
        {
            float x = float.Parse(sRow[i], CultureInfo.InvariantCulture);
            float y = float.Parse(sRow[i + 1], CultureInfo.InvariantCulture);
            // A pair is skipped if either coordinate is zero.
            if (x != 0.0f && y != 0.0f)
            {
                m_vPos.Add(new Vector2(x, y));
            }
        }
        // The random start is kept in m_iRandomIndex so GetRandomPos can tell when it has wrapped
        // around.
        m_iRandom = UnityEngine.Random.Range(0, m_vPos.Count);
        m_iRandomIndex = m_iRandom;
    }

    /// <summary>
    /// With three positions and start 1, successive calls return pos[1], then pos[2], then zero,
    /// then pos[1] again. No positions always gives zero.
    /// </summary>
    public Vector2 GetRandomPos()
    {
        if (m_vPos.Count > 0)
        {
            int res = m_iRandom;
            ++m_iRandom;
            if (m_iRandom >= m_vPos.Count)
            {
                m_iRandom = 0;
            }
            if (m_iRandom == m_iRandomIndex)
            {
                return Vector2.zero;
            }
            return m_vPos[res];
        }

        return Vector2.zero;
    }
}
