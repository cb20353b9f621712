/*
 * One localization row: column 0 is parsed as the integer key, and column 1 becomes the word with
 * every double quote removed.
 */
using System;

public class NGUIDictionaryEntry : GUtTableEntry
{
    int m_iKey;
    string m_sWord;

    public override void _Update(string[] sRow)
    {
        m_iKey     = int.Parse(sRow[0]);
        m_sWord    = sRow[1].Replace("\"", string.Empty);
    }

    public int KeyID
    {
        get
        {
            return m_iKey;
        }
    }
    public string Word
    {
        get
        {
            return m_sWord;
        }
    }
}
