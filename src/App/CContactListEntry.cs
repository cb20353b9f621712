/*
 * Holds one contact's data: character ID, name, level, sex, online flag, login and hire times kept
 * as Unix seconds, fifteen equipment item IDs and a five-by-three colour table. The constructor
 * seeds default equipment from misc table entry 11001. The loader in ContactUtility then
 * overwrites fields from a database row. Times are turned into local DateTime values only when
 * read. The head texture is looked up from equipment slot 9 on first read and cached.
 */
using System;

using MiniJSON;

namespace App
{
    public class CContactListEntry
    {
        private bool m_bOnline;
        private string m_sCharacterID = string.Empty, m_sName = string.Empty;
        private int m_iLevel = 1, m_iSex = 1;
        private long m_tLoginTime, m_tHiredTime;
        /// <summary>
        /// Slot i is filled by the loader from the key CommonData.JsonEquip[i]; slots the
        /// constructor does not set stay 0.
        /// </summary>
        private int[] m_iEquipIDs = new int[15];
        /// <summary>
        /// Row i is filled by the loader from the key CommonData.JsonEquip[i + 8], with three
        /// integer components per row.
        /// </summary>
        private int[,] m_equipColors = new int[5, 3];
        private string m_sHeadTexture;

        public CContactListEntry()
        {
            // When entry 11001 is absent, all equipment IDs stay 0 and every colour stays 0 rather
            // than -1.
            if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(11001))
            {
                CMiscEntry entry = CommonData.m_pMiscTable.m_mapEntry[11001];
                m_iEquipIDs[0] = entry.m_Params[2];
                m_iEquipIDs[1] = entry.m_Params[3];
                m_iEquipIDs[2] = entry.m_Params[4];

                m_iEquipIDs[6] = entry.m_Params[1];

                m_iEquipIDs[9] = entry.m_Params[6];
                m_iEquipIDs[8] = entry.m_Params[7];
                m_iEquipIDs[11] = entry.m_Params[9];
                m_iEquipIDs[10] = entry.m_Params[8];
                m_iEquipIDs[12] = entry.m_Params[10];
                m_iEquipIDs[13] = entry.m_Params[5];

                // Colours are reset to -1 only inside this branch, so -1 marks a row that no
                // database colour has replaced.
                for (int i = 0; i < m_equipColors.GetLength(0); ++i)
                {
                    for (int j = 0; j < m_equipColors.GetLength(1); ++j)
                    {
                        m_equipColors[i, j] = -1;
                    }
                }
            }
        }

        public string characterID { get { return m_sCharacterID; } set { m_sCharacterID = value; } }
        public string name { get { return m_sName; } set { m_sName = value; } }
        public int level { get { return m_iLevel; } set { m_iLevel = value; } }
        public int sex { get { return m_iSex; } set { m_iSex = value; } }
        /// <summary>
        /// Returns the live array, which lets the loader write slots into it in place.
        /// </summary>
        public int[] equipIDs { get { return m_iEquipIDs; } }
        public bool isOnline { get { return m_bOnline; } set { m_bOnline = value; } }
        /// <summary>
        /// Write-only; the stored seconds are read back through loginTime, and tHiredTime likewise
        /// through hiredTime.
        /// </summary>
        public long tLoginTime { set { m_tLoginTime = value; } }
        public long tHiredTime { set { m_tHiredTime = value; } }
        public DateTime loginTime { get { return _DateTime(m_tLoginTime); } }
        public DateTime hiredTime { get { return _DateTime(m_tHiredTime); } }
        public int[,] equipColors { get { return m_equipColors; } }

        public override string ToString()
        {
            string[] tempStrings = new string[m_iEquipIDs.Length];
            for (int i = 0; i < tempStrings.Length; ++i)
            {
                tempStrings[i] = m_iEquipIDs[i].ToString();
            }

            string[] tempC = new string[m_equipColors.GetLength(0)];
            for (int i = 0; i < tempC.Length; ++i)
            {
                tempC[i] = string.Format("({0},{1},{2})", m_equipColors[i, 0], m_equipColors[i, 1], m_equipColors[i, 2]);
            }

            return string.Format("{0}, {1}, Lv{2}, Sex:{3} Online:{4}, Login:{5}, Hired:{6},\n\t\t Eq[{7}],\n\t\t EqColors[ {8} ]",
                m_sCharacterID, m_sName, m_iLevel, m_iSex, m_bOnline ? "Y" : "N", _TimeStr(m_tLoginTime), _TimeStr(m_tHiredTime),
                string.Join(",", tempStrings) , string.Join(", ", tempC));
        }

        private DateTime _DateTime(long time_t)
        {
            // Treats the value as seconds since the Unix epoch; the epoch DateTime has Unspecified
            // kind, which ToLocalTime treats as UTC. For example, 86400 gives one day after the
            // epoch, shown in local time.
            return new DateTime(1970, 1, 1).AddSeconds(time_t).ToLocalTime();
        }

        private string _TimeStr(long time_t)
        {
            // Zero or negative times print as "null" so that unset fields do not show the epoch.
            return time_t > 0 ? _DateTime(time_t).ToString() : "null";
        }

        public string sHeadTexture
        {
            get
            {
                // Cached after the first read, so a later change to equipIDs[9] does not change
                // the returned texture.
                if (m_sHeadTexture == null)
                {
                    m_sHeadTexture = ContactUtility.GetHeadTexture(m_iEquipIDs[9]);
                }
                return m_sHeadTexture;
            }
        }
    }
}
