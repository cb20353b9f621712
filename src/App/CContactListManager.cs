/*
 * Keeps three contact dictionaries keyed by character ID, one for each eContactListType value from
 * 1 to 3. Each public method maps the enum value minus one onto the array and ignores types
 * outside that range. A database load clears every list, then fills them in order from successive
 * result sets through ContactUtility.
 */
using System.Text;
using System.Collections.Generic;

using MiniJSON;

namespace App
{
    public class CContactListManager
    {
        private Dictionary<string, CContactListEntry>[] m_lists;
        public CContactListManager()
        {
            m_lists = new Dictionary<string, CContactListEntry>[3];
            for (int i = 0; i < m_lists.Length; ++i)
            {
                m_lists[i] = new Dictionary<string, CContactListEntry>();
            }
        }
        public Dictionary<string, CContactListEntry> GetContactList(eContactListType e)
        {
            // Enum value 1 maps to index 0; values 0 or 4 fall outside the array and return null.
            int idx = (int)e - 1;
            return (idx < 0 || idx >= m_lists.Length) ? null : m_lists[idx];
        }
        public void UpdateEntry(eContactListType e, CContactListEntry entry)
        {
            int idx = (int)e - 1;
            if (idx >= 0 && idx < m_lists.Length)
            {
                // An entry with an existing character ID replaces the old one.
                m_lists[idx][entry.characterID] = entry;
            }
        }

        public void RemoveEntry(eContactListType e, string sCharacterID)
        {
            int idx = (int)e - 1;
            if (idx >= 0 && idx < m_lists.Length)
            {
                m_lists[idx].Remove(sCharacterID);
            }
        }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int idx = 0;
            foreach (Dictionary<string, CContactListEntry> list in m_lists)
            {
                // Pre-increment labels the lists with enum values 1, 2 and 3, matching the
                // minus-one mapping above.
                sb.AppendLine((eContactListType)(++idx) + ":");
                sb.Append(ContactUtility.ToString(list));
            }
            return sb.ToString();
        }

        public void OnAsyncLoadDataFromDB(DBResultSet rs)
        {
            // Clear all first...
            for (int i = 0; i < m_lists.Length; ++i)
            {
                m_lists[i].Clear();
            }

            // Assume the data will come in same order as enum in eContactListType
            for (int i = 0; i < m_lists.Length; ++i)
            {
                ContactUtility.FillContactListWithDBResult(ref m_lists[i], rs);
                // When the result set reports no further results, the loop stops and the remaining
                // lists stay empty from the clear above.
                if (!rs.HasMoreResult())
                {
                    break;
                }
            }
        }
    }
}
