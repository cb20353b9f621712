/*
 * Binds a map entry's name label and image sprite. MapName reads and writes the label text and
 * MapID reads and writes the sprite name. Each getter returns null when its widget is missing, and
 * each setter ignores the write. On a language change the name label is rescaled.
 */
using UnityEngine;
using System.Xml.Serialization;

public class K2UIMapInfo : NGUIControlBase
{
    public UILabel MapNameLabel;
    public UISprite MapImage;

    public string MapName
    {
        get
        {
            if (MapNameLabel)
            {
                return MapNameLabel.text;
            }
            return null;
        }
        set
        {
            if (MapNameLabel)
            {
                MapNameLabel.text = value;
            }
        }
    }

    public string MapID
    {
        get
        {
            if (MapImage)
            {
                return MapImage.spriteName;
            }

            return null;
        }
        set
        {
            if (MapImage)
            {
                // A null or empty ID hides the image and keeps the old sprite name, so the getter
                // still returns that old name while the image is hidden.
                if (string.IsNullOrEmpty(value))
                {
                    MapImage.enabled = false;
                }
                else
                {
                    MapImage.enabled = true;
                    MapImage.spriteName = value;
                }
            }
        }
    }

	// 回收資源
    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        MapNameLabel = null;
        MapImage = null;
    }

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        // The language is recorded before the type check, so a localization of another type is not
        // tried again for the same language.
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;


            K2UIControlLocalization controlLocalization = localization as K2UIControlLocalization;

            if (null == controlLocalization)
            {
                return;
            }

            if (MapNameLabel)
            {
                // TW uses scale 36 and every other language 30; no text is changed here.
                if (localization.CurrentLanguage == "TW")
                {
                    MapNameLabel.transform.localScale = new Vector2(36, 36);
                }
                else
                {
                    MapNameLabel.transform.localScale = new Vector2(30, 30);
                }
            }
        }
    }
}
