/*
 * Singleton localization source that loads a caption table in Awake, selects the current
 * language's dictionary and answers key lookups for controls. Instance is set at the end of Awake
 * and cleared on destroy.
 */
using UnityEngine;

public class K2UIControlLocalization : NGUIControlLocalization
{
	public bool IsLanguage(string LanguageName)
	{
		return base.mLanguage == LanguageName;
	}

	public static K2UIControlLocalization Instance
	{
		get
		{
			return K2UIControlLocalization.m_Inst;
		}
	}

	public string m_textTableFile = "nguimain_uicontent";

	private static K2UIControlLocalization m_Inst = null;

	private NGUILanguageDictionaryCollection mUICaptions = new NGUILanguageDictionaryCollection();

	private void Awake()
	{
		this.mUICaptions.Load(this.m_textTableFile);
		// This blocks until loading finishes, so the dictionary selection below sees a loaded
		// table.
		while (this.mUICaptions.IsLoading)
		{
		}
		this.mUICaptions.CurrentDictionaryName = MutiLanguage.GetCurLanguage();
		base.mLanguage = this.mUICaptions.CurrentDictionaryName;
		K2UIControlLocalization.m_Inst = this;
	}

	public override bool TryGet(int Key, ref string Value)
	{
		string fromCurrent = this.mUICaptions.GetFromCurrent(Key);
		if (fromCurrent != null)
		{
			Value = fromCurrent;
			return true;
		}
		return false;
	}

	public string GetUICaption(int Key)
	{
		string fromCurrent = this.mUICaptions.GetFromCurrent(Key);
		// Missing or empty captions fall back to the key's digits, so 1000100 displays as
		// "1000100".
		if (string.IsNullOrEmpty(fromCurrent))
		{
			return Key.ToString();
		}
		return fromCurrent;
	}

	public string GetDescription(int Key)
	{
		// Always returns the key as text, with no table lookup.
		return Key.ToString();
	}

	private void OnDestroy()
	{
		K2UIControlLocalization.m_Inst = null;
	}
}
