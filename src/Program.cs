/*
 * Holds lookup tables for voices, scene, object, monster and potion drops, weapon suggestions, UI
 * text and colors, each filled one parsed row at a time. Each table class clears its key-to-entry
 * map in BeforeLoad and creates entries in _MakeEntry. _MakeEntry returns null when the key is
 * already in the map, so the first entry for a key stays registered. Each entry class fills its
 * public fields from one row of string cells in _Update, reading the columns in a fixed order. A
 * few tables add query methods that read the finished map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public class CVoiceTable : GUtTableLoader
{
    /// <summary>
    /// Set after m_mapVoice has been built from m_mapEntry. BeforeLoad does not reset it.
    /// </summary>
    private bool m_bInit;

    /// <summary>
    /// Maps a voice name to its female counterpart. It is built lazily from m_mapEntry on the first
    /// GetFemaleVoice call.
    /// </summary>
    public Dictionary<string, string> m_mapVoice = new Dictionary<string, string>();

    public Dictionary<int, CVoiceEntry> m_mapEntry = new Dictionary<int, CVoiceEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        CVoiceEntry entry = new CVoiceEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }

    /// <summary>
    /// Returns the female voice paired with sVoice, or string.Empty when sVoice has no pairing.
    /// </summary>
    public string GetFemaleVoice(string sVoice)
    {
        // The map is built only once, so entries added to m_mapEntry after the first call are
        // never seen here. Dictionary.Add throws if two entries share the same m_sVoice or if an
        // m_sVoice is null.
        if (!m_bInit)
        {
            foreach (var kvp in m_mapEntry)
            {
                m_mapVoice.Add(kvp.Value.m_sVoice, kvp.Value.m_sFemaleVoice);
            }
            m_bInit= true;
        }

        if (m_mapVoice.ContainsKey(sVoice))
        {
            return m_mapVoice[sVoice];
        }
        
        return string.Empty;
    }
}
public class CSceneObjectDropEntry : GUtTableEntry
{
    public int m_iIndex;
    public string m_sName;
    public int m_iLevel;

    public int m_iObjectIndex;
    public int m_iObjectRate;

    public int m_iMonsterIndex;
    public int m_iMonsterRate;

    public int m_iPotionIndex;
    public int m_iPotionRate;

    /// <summary>
    /// Expects at least nine cells in this exact order. int.Parse throws on an empty or non-numeric
    /// cell, and a shorter row throws IndexOutOfRangeException.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iIndex = int.Parse(sRow[iRowIndex]); iRowIndex++;
        // The name column is copied as text, with no parsing.
        m_sName = sRow[iRowIndex]; iRowIndex++;
        m_iLevel = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iObjectIndex = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iObjectRate = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iMonsterIndex = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iMonsterRate = int.Parse(sRow[iRowIndex]); iRowIndex++;

        m_iPotionIndex = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iPotionRate = int.Parse(sRow[iRowIndex]); iRowIndex++;

    }

}
public class CSceneObjectDropTable : GUtTableLoader
{
    public Dictionary<int, CSceneObjectDropEntry> m_mapEntry = new Dictionary<int, CSceneObjectDropEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        CSceneObjectDropEntry entry = new CSceneObjectDropEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
public class CObjectDropEntry : GUtTableEntry
{
    public int m_iID;
    /// <summary>
    /// Maps an index to its total rate, summed over every pair in the row that names that index.
    /// </summary>
    public Dictionary<int, int> m_RateMap = new Dictionary<int, int>();

    /// <summary>
    /// Column 0 is the ID, followed by (index, rate) pairs, and empty cells count as 0. For
    /// example, the row ["5","10","30","","","10","20"] gives ID 5 with pairs (10,30), (0,0) and
    /// (10,20), which produces {10:50, 0:0}.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iID = int.Parse(sRow[iRowIndex]); iRowIndex++;

        // Stopping at Length-1 ensures sRow[i+1] exists, so a trailing unpaired cell is ignored.
        // The map is not cleared, so calling _Update again on the same entry adds to the existing
        // rates.
        for (int i = iRowIndex; i < sRow.Length-1; i += 2)
        {
            int iIndex = int.Parse(sRow[i] != string.Empty ? sRow[i] : "0");
            int iRate = int.Parse(sRow[i + 1] != string.Empty ? sRow[i + 1] : "0");

            if (m_RateMap.ContainsKey(iIndex))
            {
                m_RateMap[iIndex] += iRate;
            }
            else
            {
                m_RateMap.Add(iIndex, iRate);
            }
        }
    }

}
public class CObjectDropTable : GUtTableLoader
{
    public Dictionary<int, CObjectDropEntry> m_mapEntry = new Dictionary<int, CObjectDropEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        CObjectDropEntry entry = new CObjectDropEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
public class CMonsterDropEntry : GUtTableEntry
{
    public int m_iID;
    /// <summary>
    /// Keyed by index. Each value carries the AI and rate from the first triple in the row that
    /// names that index.
    /// </summary>
    public Dictionary<int, CMonsterDrop> m_RateMap = new Dictionary<int, CMonsterDrop>();

    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iID = int.Parse(sRow[iRowIndex]); iRowIndex++;

        // Cells after the ID come in (index, AI, rate) triples, and the bound Length-2 drops an
        // incomplete trailing triple. For example, the row ["1","7","2","40","7","3","60"] reads
        // i=1 and i=4, which yields {7: AI 2, rate 40}.
        for (int i = iRowIndex; i < sRow.Length - 2; i += 3)
        {
            int iIndex = int.Parse(sRow[i] != string.Empty ? sRow[i] : "0");
            int iAI = int.Parse(sRow[i + 1] != string.Empty ? sRow[i + 1] : "0");
            int iRate = int.Parse(sRow[i + 2] != string.Empty ? sRow[i + 2] : "0");

            // Unlike the object and potion tables, a repeated index does not sum its rates. Here
            // the later triple is skipped.
            if (m_RateMap.ContainsKey(iIndex))
            {
                continue;
            }

            CMonsterDrop entry = new CMonsterDrop();
            entry.m_iAI = iAI;
            entry.m_iRate = iRate;
            m_RateMap.Add(iIndex, entry);
        }
    }

}
public class CMonsterDropTable : GUtTableLoader
{
    public Dictionary<int, CMonsterDropEntry> m_mapEntry = new Dictionary<int, CMonsterDropEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        CMonsterDropEntry entry = new CMonsterDropEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
public class CPotionDropEntry : GUtTableEntry
{
    public int m_iID;
    public Dictionary<int, int> m_RateMap = new Dictionary<int, int>();

    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iID = int.Parse(sRow[iRowIndex]); iRowIndex++;

        // Uses the same pairing rules as CObjectDropEntry. Empty cells become 0, repeated indices
        // sum their rates, and an odd trailing cell is ignored.
        for (int i = iRowIndex; i < sRow.Length-1; i += 2)
        {
            int iIndex = int.Parse(sRow[i] != string.Empty ? sRow[i] : "0");
            int iRate = int.Parse(sRow[i + 1] != string.Empty ? sRow[i + 1] : "0");

            if (m_RateMap.ContainsKey(iIndex))
            {
                m_RateMap[iIndex] += iRate;
            }
            else
            {
                m_RateMap.Add(iIndex, iRate);
            }
        }
    }

}
public class CPotionDropTable : GUtTableLoader
{
    public Dictionary<int, CPotionDropEntry> m_mapEntry = new Dictionary<int, CPotionDropEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        CPotionDropEntry entry = new CPotionDropEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
public class CStringHolder : ScriptableObject
{
    public string[] m_Content;
}
public class CSuggestEntry : GUtTableEntry
{
    public int m_iIndex;
    public int m_iDifficult;
    public int m_iFightingIndex;
    public int m_iHumanWeapon;
    public int m_iRobotWeapon;

    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iIndex = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iDifficult = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iFightingIndex = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iHumanWeapon = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iRobotWeapon = int.Parse(sRow[iRowIndex]); iRowIndex++;

    }

}
public class CSuggestTable : GUtTableLoader
{
    public Dictionary<int, CSuggestEntry> m_mapEntry = new Dictionary<int, CSuggestEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        CSuggestEntry entry = new CSuggestEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }

    /// <summary>
    /// Finds an entry matching both the difficulty and the fighting index, and returns 0 when none
    /// matches.
    /// </summary>
    public int GetSuggestItem(int iDifficult, int iFightingIndex)
    {
        // This is a linear scan. If several entries match, the one returned depends on the
        // dictionary's enumeration order.
        foreach (var item in m_mapEntry.Values)
        {
            if (item.m_iDifficult == iDifficult && item.m_iFightingIndex == iFightingIndex)
            {
                // Random.value lies in [0,1], so each weapon is chosen roughly half the time. A
                // value of exactly 0.5 picks the human weapon.
                if (UnityEngine.Random.value <= 0.5f)
                {
                    return item.m_iHumanWeapon;
                }
                else
                {
                    return item.m_iRobotWeapon;
                }
            }
        }

        return 0;
    }

}
public class UIContentEntry : GUtTableEntry
{
    public int m_ID;
    public string m_Text;

    public override void _Update(string[] sRow)
    {
        m_ID = int.Parse(sRow[0]);
        // Strips every double-quote character, not only surrounding ones. For example, "\"Hi\""
        // becomes Hi, and a quote inside the text is also lost.
        m_Text = sRow[1].Replace("\"", string.Empty);
    }
}
public class CUIContentTable : GUtTableLoader
{
    public Dictionary<int,UIContentEntry> m_mapEntry = new Dictionary<int, UIContentEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        UIContentEntry entry = new UIContentEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }

}
public class ColorEntry : GUtTableEntry
{
    public int m_iEquipID;
    public string m_sPath;
    public int m_iColorR;
    public int m_iColorG;
    public int m_iColorB;

    /// <summary>
    /// Reads five cells. The path column is kept as raw text, and the three color channels are
    /// parsed as integers.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iEquipID = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_sPath = sRow[iRowIndex]; iRowIndex++;
        m_iColorR = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iColorG = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iColorB = int.Parse(sRow[iRowIndex]); iRowIndex++;

    }

}
public class ColorTable : GUtTableLoader
{
    public Dictionary<int, ColorEntry> m_mapEntry = new Dictionary<int, ColorEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        ColorEntry entry = new ColorEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }

}
public class ColorTicketEntry : GUtTableEntry
{
    public int m_iColorID;
    public string m_sIconName;
    public float m_fColorR;
    public float m_fColorG;
    public float m_fColorB;
    public int m_iMoneyType;
    public int m_iCost;
    public int m_iLocked;

    /// <summary>
    /// Reads eight cells. The color channels are floats and the money type, cost and locked flag
    /// are integers.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        int iRowIndex = 0;
        m_iColorID = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_sIconName = sRow[iRowIndex]; iRowIndex++;
        // InvariantCulture makes a value like "0.5" parse with a dot as the decimal separator
        // under any device locale. The int.Parse calls below use the current culture.
        m_fColorR = float.Parse(sRow[iRowIndex], CultureInfo.InvariantCulture); iRowIndex++;
        m_fColorG = float.Parse(sRow[iRowIndex], CultureInfo.InvariantCulture); iRowIndex++;
        m_fColorB = float.Parse(sRow[iRowIndex], CultureInfo.InvariantCulture); iRowIndex++;
        m_iMoneyType = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iCost = int.Parse(sRow[iRowIndex]); iRowIndex++;
        m_iLocked = int.Parse(sRow[iRowIndex]); iRowIndex++;
    }

}
public class ColorTicketTable : GUtTableLoader
{
    public Dictionary<int, ColorTicketEntry> m_mapEntry = new Dictionary<int, ColorTicketEntry>();

    protected override void BeforeLoad()
    {
        m_mapEntry.Clear();
    }

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey)) return null;

        ColorTicketEntry entry = new ColorTicketEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }

}
