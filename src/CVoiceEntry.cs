/// <summary>
/// Table row whose first three fields give an index, a voice name and a female voice name, stored
/// as read.
/// </summary>
public class CVoiceEntry : GUtTableEntry
{
    public int m_iIndex = 0;
    public string m_sVoice;
    public string m_sFemaleVoice;

    public override void _Update(string[] sRow)
    {
        int j = 0;

        m_iIndex = int.Parse(sRow[j]); j++;                //index
        m_sVoice = sRow[j]; j++;
        m_sFemaleVoice = sRow[j]; j++;
    }
}
