/*
 * Static helpers that build contact entries from database rows, format contact lists as text and
 * resolve head icons. FillContactListWithDBResult reads rows until FetchRow fails. It makes a
 * fresh entry for each row and fills it with FillContactListEntryWithDBResult. That method reads
 * level, sex, equipment and colours from the JSON Attributes column, then the ID, name and times
 * from plain columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

namespace App
{
    public class ContactUtility
    {
        public ContactUtility()
        {
        }

        public static string GetHeadTexture(int iHeadItemID)
        {
            // An item ID with no item record falls back to "G000_body".
            if (CommonData.Item(iHeadItemID) != null)
            {
                return CommonData.Item(iHeadItemID).m_sIcon;
            }
            return "G000_body";
        }

        public static string ToString(Dictionary<string, CContactListEntry> contactList)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (KeyValuePair<string, CContactListEntry> kv in contactList)
            {
                // Rows are numbered from 1 in the dictionary's enumeration order.
                sb.AppendLine(String.Format("\t{0}.\t[{1}]", ++i, kv.Value.ToString()));
            }
            return sb.ToString();
        }

        public static void FillContactListWithDBResult(ref Dictionary<string, CContactListEntry> map, DBResultSet rs)
        {
            map.Clear();
            for (; ; )
            {
                // A new entry for each row lets constructor defaults stand for anything the JSON
                // omits; the entry built when no row remains is discarded.
                CContactListEntry entry = new CContactListEntry();
                if (FillContactListEntryWithDBResult(ref entry, rs))
                {
                    // Rows sharing a character ID overwrite each other, so the last one wins.
                    map[entry.characterID] = entry;
                    continue;
                }
                break;
            }
        }

        public static bool FillContactListEntryWithDBResult(ref CContactListEntry entry, DBResultSet result)
        {
            if (result.FetchRow())
            {
                // If Attributes is not a JSON object, level, sex, equipment and colours keep their
                // defaults, but the ID, name and times below are still set.
                Dictionary<string, object> info = Json.Deserialize(result.GetField<string>("Attributes")) as Dictionary<string, object>;
                if (info != null)
                {
                    // A missing Lv or Sex key defaults to 1.
                    entry.level = info.ContainsKey("Lv") ? Convert.ToInt32(info["Lv"]) : 1;
                    entry.sex = info.ContainsKey("Sex") ? Convert.ToInt32(info["Sex"]) : 1;
                    if (info.ContainsKey("Equip"))
                    {
                        Dictionary<string, object> equip = info["Equip"] as Dictionary<string, object>;
                        // The whole equipment block is skipped unless Equip holds at least fifteen
                        // keys; within it, a missing key keeps that slot's default.
                        if (equip != null && equip.Count >= entry.equipIDs.Length)
                        {
                            for (int i = 0; i < entry.equipIDs.Length; ++i)
                            {
                                string key = CommonData.JsonEquip[i];
                                if (equip.ContainsKey(key))
                                {
                                    entry.equipIDs[i] = Convert.ToInt32(equip[key]);
                                }
                            }
                        }
                    }

                    int[,] equipColors = entry.equipColors;
                    if (info.ContainsKey("EquipColors"))
                    {
                        Dictionary<string, object> colors = info["EquipColors"] as Dictionary<string, object>;
                        // Needs at least five entries; row i reads key JsonEquip[i + 8], so row 0
                        // uses JsonEquip[8] and row 4 uses JsonEquip[12].
                        if (colors != null && colors.Count >= equipColors.GetLength(0))
                        {
                            for (int i = 0; i < equipColors.GetLength(0); ++i)
                            {
                                string key = CommonData.JsonEquip[i + 8];
                                if (colors.ContainsKey(key))
                                {
                                    List<object> rgb = colors[key] as List<object>;
                                    // Only exact three-component arrays are copied; other lengths
                                    // leave the row at its default.
                                    if (rgb.Count == 3)
                                    {
                                        for (int j = 0; j < 3; ++j)
                                        {
                                            equipColors[i, j] = Convert.ToInt32(rgb[j]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // These fields are set whether or not the JSON parsed.
                entry.characterID = result.GetField<string>("CharacterID");
                entry.name = result.GetField<string>("CharacterName");
                entry.tLoginTime = result.GetField<long>("tLogin");
                entry.tHiredTime = result.GetField<long>("tHired");
                // True tells the caller that a row was consumed and another may follow.
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
