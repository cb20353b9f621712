/*
 * Tracks the chosen language code ("ENG", "TW" or "CN") in MPlayerPrefab under the "Language" key,
 * and accepts only codes that are keys of s_FontNameList. CheckLanguage maps platform locale
 * strings to these codes, and SetNextLanguage cycles through them.
 */
using UnityEngine;
using System.Collections.Generic;

// -----------------------------------------------------
public class MutiLanguage
{
	private MutiLanguage() { }

	// Multi-Language
	static string sDefaultLanguage = "ENG";
	static Dictionary<string, string> s_FontNameList = new Dictionary<string, string>()	{ { "ENG", "arial" }, { "TW", "MSJH2" }, { "CN", "DFGB5" } }; 

	// -----------------------------------------------------
	public static void CheckLanguage(string sLanguageCode)
	{
		// Locale strings outside these lists leave the stored language unchanged.
		if (sLanguageCode == "zh_Hant" || sLanguageCode ==  "zh-Hant" || sLanguageCode == "zh_TW")
		{
			SetCurLanguage("TW");
		}
		else if (sLanguageCode == "zh_Hans" || sLanguageCode ==  "zh-Hans" || sLanguageCode == "zh_CN")
		{
			SetCurLanguage("CN");
		}
		else if (sLanguageCode == "en")
		{
			SetCurLanguage("ENG");
		}
	}

	public static string GetCurLanguage()
	{
		// The first read stores the default, so the key exists afterwards.
		if (MPlayerPrefab.HasKey("Language") == false)
		{
			MPlayerPrefab.SetString("Language", sDefaultLanguage);
		}

		if (HasLanguage( MPlayerPrefab.GetString("Language") ) == true)
			return MPlayerPrefab.GetString("Language");

		// A stored value not in the table is not overwritten; the default is only returned in its
		// place.
		return sDefaultLanguage;
	}

	// -----------------------------------------------------
	public static bool HasLanguage(string language)
	{
		return s_FontNameList.ContainsKey(language);
	}

	public static void SetCurLanguage(string language)
	{
		// Unknown codes are ignored, so the stored choice stays valid.
		if (HasLanguage(language) == true)
		{
			MPlayerPrefab.SetString("Language", language);
		}
	}

	public static void SetNextLanguage()
	{
		string language = GetCurLanguage();
		// Cycles ENG → TW → CN → ENG. Any other value resets to the default.
		switch (language)
		{
			case "ENG":	SetCurLanguage("TW"); break;
			case "TW":	SetCurLanguage("CN"); break;
			case "CN":	SetCurLanguage("ENG"); break;
				
			default:	SetCurLanguage(sDefaultLanguage); break;
		}
	}

	// -----------------------------------------------------
	public static string GetFontName(string language)
	{
		if (s_FontNameList.ContainsKey(language) == false)
			return string.Empty;

		return language;
	}

	public static string GetCurFontName()
	{
		return GetFontName(GetCurLanguage());
	}
}
