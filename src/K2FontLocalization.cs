/*
 * Redirects two base NGUI fonts to language-specific source fonts when the localization language
 * changes. OnLocalization loads base fonts 0 and 1 from Resources. It then picks TW, CN or, for
 * any other language, ENG, and sets each base font's replacement to the matching source font.
 * OnDestroy clears both replacements.
 */
using UnityEngine;

public class K2FontLocalization : NGUIControlBase
{
	public override void OnLocalization(NGUIControlLocalization localization)
	{
		if (localization.CurrentLanguage != base.ControlLanguage)
		{
			K2UIControlLocalization k2UIControlLocalization = localization as K2UIControlLocalization;
			if (k2UIControlLocalization == null)
			{
				return;
			}
			// Adding a char to a string concatenates it, so this path becomes "NGUI/UI
			// Font/0_NGUIFont".
			this.CurrentFont0 = (UnityEngine.Resources.Load(this.UIFontFolder + '0' + "_NGUIFont", typeof(UIFont)) as UIFont);
			this.CurrentFont1 = (UnityEngine.Resources.Load(this.UIFontFolder + '1' + "_NGUIFont", typeof(UIFont)) as UIFont);
			// The language is recorded before the source fonts load, so a failed load is not
			// retried for the same language.
			base.ControlLanguage = k2UIControlLocalization.CurrentLanguage;
			K2FontLocalization.ELanguageTag index;
			if (base.ControlLanguage == "TW")
			{
				index = K2FontLocalization.ELanguageTag.TW;
			}
			else if (base.ControlLanguage == "CN")
			{
				index = K2FontLocalization.ELanguageTag.CN;
			}
			else
			{
				index = K2FontLocalization.ELanguageTag.ENG;
			}
			// The enum order TW, CN, ENG indexes Font0List and Font1List. For CN the path becomes
			// "NGUI/UI Font/Source/0_CN_NGUIFont".
			UIFont uifont = UnityEngine.Resources.Load(this.UIFontSourceFolder + this.Font0List[(int)index], typeof(UIFont)) as UIFont;
			UIFont uifont2 = UnityEngine.Resources.Load(this.UIFontSourceFolder + this.Font1List[(int)index], typeof(UIFont)) as UIFont;
			// Replacements are set only when both source fonts loaded; if either is missing, both
			// keep their previous replacements.
			if (uifont != null && uifont2 != null)
			{
				this.CurrentFont0.replacement = uifont;
				this.CurrentFont1.replacement = uifont2;
			}
			uifont = null;
			uifont2 = null;
		}
	}

	/// <summary>
	/// The replacement lives on the loaded font assets themselves, so it is cleared here rather
	/// than left redirecting those fonts.
	/// </summary>
	private void OnDestroy()
	{
		if (this.CurrentFont0 != null)
		{
			this.CurrentFont0.replacement = null;
		}
		if (this.CurrentFont1 != null)
		{
			this.CurrentFont1.replacement = null;
		}
	}

	private UIFont CurrentFont0;

	private UIFont CurrentFont1;

	private string[] Font0List = new string[]
	{
		'0' + "_TW_NGUIFont",
		'0' + "_CN_NGUIFont",
		'0' + "_ENG_NGUIFont"
	};

	private string[] Font1List = new string[]
	{
		'1' + "_TW_NGUIFont",
		'1' + "_CN_NGUIFont",
		'1' + "_ENG_NGUIFont"
	};

	private string UIFontFolder = "NGUI" + '/' + "UI Font" + '/';

	private string UIFontSourceFolder = "NGUI" + '/' + "UI Font" + '/' + "Source" + '/';

	private enum ELanguageTag
	{
		TW,
		CN,
		ENG,
		LANGUAGE_LENGTH
	}
}
