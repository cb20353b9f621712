/*
 * A table loader that builds a map from row key to dictionary-name entry. BeforeLoad starts each
 * load with a fresh map, and _MakeEntry hands the base loader an empty entry to fill.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIDictionaryNamesLoader :GUtTableLoader
{
	Dictionary<string,NGUIDictionaryNamesEntry> m_Entries = new  Dictionary<string, NGUIDictionaryNamesEntry>();
     
	public NGUIDictionaryNamesLoader():base()
	{
		
	}
     
	protected override void BeforeLoad()
	{ 
		m_Entries = new Dictionary<string, NGUIDictionaryNamesEntry>();
	}
     
	protected override GUtTableEntry _MakeEntry( string key )
	{
		// A repeated key gets null, so the entry stored first is not replaced.
		if( m_Entries.ContainsKey(key) )
		{
			return null;
		}
              
		NGUIDictionaryNamesEntry entry						= new NGUIDictionaryNamesEntry();
		m_Entries.Add(key,entry);

		return entry;
	}
     
	public Dictionary<string, NGUIDictionaryNamesEntry> DictionaryNamesEntries
	{
		get {return m_Entries;}
	}
}
