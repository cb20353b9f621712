/*
 * Swaps a sprite per language: on a language change it maps TW to 0, CN to 1 and any other
 * language to ENG at 2, then sets that SpriteNames entry on SpriteReference.
 */
using UnityEngine;

public class K2UISpriteLocalization : NGUIControlSprite
{
    private enum ELanguageTag
    {
        TW = 0,
        CN,
        ENG,
        LANGUAGE_LENGTH,
    }

    public string[] SpriteNames;

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        if (localization.CurrentLanguage != ControlLanguage)
        {
            K2UIControlLocalization controlLocalization = localization as K2UIControlLocalization;

            // Stored before the null checks, so a missing localization or sprite is not tried
            // again until the language changes.
            ControlLanguage = localization.CurrentLanguage;

            if (null == controlLocalization)
            {
                return;
            }
            
            if (null == this.SpriteReference)
            {
                return;
            }

            ELanguageTag elang;
            if (ControlLanguage == "TW")
            {
                elang = ELanguageTag.TW;
            }
            else if (ControlLanguage == "CN")
            {
                elang = ELanguageTag.CN;
            }
            else
            {
                elang = ELanguageTag.ENG;
            }

            // SpriteNames needs at least three entries in ELanguageTag order, which is the count
            // LANGUAGE_LENGTH equals.
            this.SpriteReference.spriteName = SpriteNames[(int)elang];
        }
    }
}
