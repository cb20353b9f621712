/// <summary>
/// Loads at most six bonus entries and hands them out in row order to the named fields: the first
/// row to m_pAtkRate and the sixth to m_pSkillRate. After six entries _MakeEntry returns null for
/// further rows. BeforeLoad resets the counter and the array but not the named fields, which are
/// only overwritten as rows arrive.
/// </summary>
public class CFriendBonusTable : GUtTableLoader
{
    public CFriendBonusEntry[] m_aFriendBonusEntries = new CFriendBonusEntry[6];
    private int m_EntryCount = 0;
    public CFriendBonusEntry m_pAtkRate = null;
    public CFriendBonusEntry m_pDefRate = null;
    public CFriendBonusEntry m_pPenetrateRate = null;
    public CFriendBonusEntry m_pHPRate = null;
    public CFriendBonusEntry m_pChangeRate = null;
    public CFriendBonusEntry m_pSkillRate = null;

    protected override void BeforeLoad()
    {
        // m_EntryCount is reset here, so each load assigns entries starting from the first row.
        m_EntryCount = 0;
        // A fresh array, so entries from an earlier load are not reused in the new one.
        m_aFriendBonusEntries = new CFriendBonusEntry[6];
    }
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // The seventh and later rows get no entry.
        if (m_EntryCount >= m_aFriendBonusEntries.Length)
        {
            return null;
        }
        m_aFriendBonusEntries[m_EntryCount] = new CFriendBonusEntry();
        switch (m_EntryCount)
        {
            case 0:
                m_pAtkRate = m_aFriendBonusEntries[m_EntryCount];
                break;
            case 1:
                m_pDefRate = m_aFriendBonusEntries[m_EntryCount];
                break;
            case 2:
                m_pPenetrateRate = m_aFriendBonusEntries[m_EntryCount];
                break;
            case 3:
                m_pHPRate = m_aFriendBonusEntries[m_EntryCount];
                break;
            case 4:
                m_pChangeRate = m_aFriendBonusEntries[m_EntryCount];
                break;
            case 5:
                m_pSkillRate = m_aFriendBonusEntries[m_EntryCount];
                break;
            default:
                break;
        }
        // The post-increment returns the entry just created and moves on to the next slot for the
        // following row.
        return m_aFriendBonusEntries[m_EntryCount++];
    }
}
