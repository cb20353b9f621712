/*
 * Collects localization entries by ID for NGUILanguageDictionary; BeforeLoad starts a new map for
 * each load.
 */
using System.Collections.Generic;

public class NGUIDictionaryLoader : GUtTableLoader
{
	Dictionary<int, NGUIDictionaryEntry> m_Entries = new Dictionary<int, NGUIDictionaryEntry>();
	
	
	protected override void BeforeLoad() 
	{
		m_Entries = new Dictionary<int, NGUIDictionaryEntry>();
	}
	
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		// A repeated key yields null, so the map keeps the entry from the first row with that key.
		if(m_Entries.ContainsKey(iKey))
		{
			
			return null ;
		}
		NGUIDictionaryEntry pDictionaryEntry = new NGUIDictionaryEntry();
		m_Entries.Add(iKey, pDictionaryEntry);
		return pDictionaryEntry;
	}
	
	public Dictionary<int, NGUIDictionaryEntry> DictionaryEntries
	{
		get
		{
			return m_Entries;
		}
	}
}
