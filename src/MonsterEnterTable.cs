using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

/// <summary>
/// One spawn line of a batch in a level table (level_beginner, level_1_NN, arena_1_NN).
/// </summary>
public class MonsterEnterEntry : GUtTableEntry
{
    public int m_iWave = 0;                 //FightingRecord.GetMonsterWave()
    public int m_iBatch = 0;                //batch in the wave, from 1
    public float m_fBatchTime = 0.0f;       //MonsterEnterBatchData.m_fTime of its batch

    public int m_iMonsterID = 0;            //monster_table index
    public int m_iSceneEntityID = 0;        //scene object (monster_table index), used instead of the monster when > 0
    public int m_iItemID = 0;               //scene item, used instead of the monster when > 0
    public int m_iAI = 0;                   //ai ID
    public int m_iValue = 0;                //how many times the line spawns
    public float m_fPopRate = 0.0f;         //percent chance of each spawn
    public int m_iOnStage = 0;              //0 plain, 1 entrance show, 2 only the HUD arrow tip, 3 entrance show (boss)
    public int m_iEnterType = 0;            //-1 in m_EnterRect, 0 ring around the player, 1..4 ring quadrant
    public float m_fRMin = 0.0f;            //ring inner radius around the player
    public float m_fRMax = 0.0f;            //ring outer radius around the player
    public Rect m_EnterRect;                //x/z area for m_iEnterType -1
    public string m_sSound;                 //boss music, empty = none

    /// <summary>
    /// Columns (level_beginner, level_1_01..level_1_10, arena_1_01..arena_1_05):
    /// 0 m_iWave (int, FightingRecord.GetMonsterWave(): main line 1..60, arena 1..)
    /// 1 m_iBatch (int, batch number in the wave, from 1 with no gaps)
    /// 2 m_fBatchTime (float, seconds after the previous batch came out, or after the wave started
    ///   for batch 1; -1 = when the field is clear; the first line of a batch sets it for the batch)
    /// 3 m_iMonsterID (int, monster_table index, e.g. 10101; 0 when a scene object or item is used)
    /// 4 m_iSceneEntityID (int, monster_table index of a scene object; 0 = none)
    /// 5 m_iItemID (int, item_table ID of a scene item; 0 = none)
    /// 6 m_iAI (int, ai ID)
    /// 7 m_iValue (int, number of spawns)
    /// 8 m_fPopRate (float, percent 0..100)
    /// 9 m_iOnStage (int: 0 plain, 1 entrance show, 2 HUD arrow tip only, 3 boss entrance show)
    /// 10 m_iEnterType (int: -1 random point in the rect, 0 ring around the player, 1..4 ring quadrant)
    /// 11 m_fRMin (float, ring inner radius)
    /// 12 m_fRMax (float, ring outer radius, above m_fRMin for a ring)
    /// 13 m_EnterRect.x (float, world x)
    /// 14 m_EnterRect.y (float, world z)
    /// 15 m_EnterRect.width (float)
    /// 16 m_EnterRect.height (float)
    /// 17 m_sSound (music name for a boss, empty = none)
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int j = 0;
        m_iWave = int.Parse(sRow[j]); j++;
        m_iBatch = int.Parse(sRow[j]); j++;
        m_fBatchTime = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_iMonsterID = int.Parse(sRow[j]); j++;
        m_iSceneEntityID = int.Parse(sRow[j]); j++;
        m_iItemID = int.Parse(sRow[j]); j++;
        m_iAI = int.Parse(sRow[j]); j++;
        m_iValue = int.Parse(sRow[j]); j++;
        m_fPopRate = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_iOnStage = int.Parse(sRow[j]); j++;
        m_iEnterType = int.Parse(sRow[j]); j++;
        m_fRMin = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_fRMax = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        float fX = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        float fY = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        float fW = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        float fH = float.Parse(sRow[j], CultureInfo.InvariantCulture); j++;
        m_EnterRect = new Rect(fX, fY, fW, fH);
        m_sSound = sRow[j]; j++;
    }
}

public class MonsterEnterTable : GUtTableLoader
{
    // key: wave * 1000 + batch
    public Dictionary<int, MonsterEnterBatchData> m_mapBatch = new Dictionary<int, MonsterEnterBatchData>();

    protected override void BeforeLoad()
    {
        m_mapBatch.Clear();
    }

    // Lines are grouped into batches in _Loaded, once their wave and batch are read.
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        return new MonsterEnterEntry();
    }

    protected override GUtTableEntry _MakeEntry(string sKey)
    {
        return null;
    }

    protected override void _Loaded(GUtTableEntry entry)
    {
        MonsterEnterEntry pEntry = (MonsterEnterEntry)entry;
        int iKey = pEntry.m_iWave * 1000 + pEntry.m_iBatch;

        if (m_mapBatch.ContainsKey(iKey) == false)
        {
            MonsterEnterBatchData pBatch = new MonsterEnterBatchData();
            pBatch.m_fTime = pEntry.m_fBatchTime;
            m_mapBatch.Add(iKey, pBatch);
        }
        m_mapBatch[iKey].m_vEntry.Add(pEntry);
    }

    /// <summary>
    /// Returns the batch, or null when the wave has no such batch (the wave's last batch is done).
    /// </summary>
    public MonsterEnterBatchData GetMonsterEnterData(int wave, int batch)
    {
        int iKey = wave * 1000 + batch;
        if (m_mapBatch.ContainsKey(iKey) == true)
        {
            return m_mapBatch[iKey];
        }
        return null;
    }
}
