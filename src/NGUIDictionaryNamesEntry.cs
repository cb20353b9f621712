/*
 * Holds one row of the dictionary-names table: _Update takes column 0 as the dictionary name and
 * column 1 as the file path, removing every double-quote character from each.
 */
using UnityEngine;
using System;

public class NGUIDictionaryNamesEntry : GUtTableEntry
{
    private string m_sDictionaryName;
    private string m_sFilePath;

	public NGUIDictionaryNamesEntry ()
      : base()
    {
    }

    public override void _Update (string[] sRow)
	{
        m_sDictionaryName       = sRow[0].Replace("\"", string.Empty);
        m_sFilePath             = sRow[1].Replace("\"", string.Empty);
    }

    public string DictionaryName
    {
        get { return m_sDictionaryName; }
    }
    
    public string FilePath
    {
        get { return m_sFilePath; }
    }
}
