/*
 * Holds static colour and asset helpers. ToColor32 parses hex strings such as "RRGGBB" or
 * "RRGGBBAA" into Color32, and the label colour helpers apply parsed or given colours when a label
 * exists. The unload helpers clear an atlas or font reference and unload its material and texture.
 */
using UnityEngine;

public class NGUIControlUitility : MonoBehaviour
{
	public static Color EmptyColor
	{
		get{
			// A fully transparent black, returned as the fallback colour when no label or sprite
			// is present.
			return new Color(0,0,0,0);
		}
	}

	public static bool ToColor32(string HexValueColor, out Color32 color32)
	{
		color32 = EmptyColor;
		
		// Lengths 6 to 8 pass this check, but only length 8 reads an alpha pair; lengths 6 and 7
		// get opaque alpha.
		if(HexValueColor == null || HexValueColor.Length < 6 || HexValueColor.Length > 8)
		{
			return false;
		}
		
		// On failure the function returns false, but channels parsed before the bad pair keep
		// their values.
		if(!byte.TryParse(HexValueColor.Substring(0,2), System.Globalization.NumberStyles.HexNumber, null, out color32.r))
		{
			return false;
		}
		if(!byte.TryParse(HexValueColor.Substring(2,2), System.Globalization.NumberStyles.HexNumber, null, out color32.g))
		{
			return false;
		}
		if(!byte.TryParse(HexValueColor.Substring(4,2), System.Globalization.NumberStyles.HexNumber, null, out color32.b))
		{
			return false;
		}
		
		if(HexValueColor.Length == 8)
		{
			if(!byte.TryParse(HexValueColor.Substring(6,2), System.Globalization.NumberStyles.HexNumber, null, out color32.a))
			{
				// An unparsable alpha pair gives opaque alpha instead of failure. For example,
				// "FF8000zz" yields (255,128,0,255), while "FF800080" yields alpha 128.
				color32.a = 255;
			}
		}
		else
		{
			color32.a = 255;
		}
		
		return true;
	}

	public static void UnLoadAtlas(ref UIAtlas atlas)
	{
		if(atlas == null)
			return;
		
		// The material is taken before the reference is cleared because it is needed for the
		// unloads below.
		Material mat = atlas.spriteMaterial;
		
		atlas.replacement = null;
		// Through ref this clears the caller's variable, not just a local copy.
		atlas = null;
		
		Resources.UnloadAsset(mat.mainTexture);
		Resources.UnloadAsset(mat);
	}

	public static void UnLoadFont(ref UIFont font)
	{
		if(font == null)
			return;
		
		Material mat = font.material;
		
		font.replacement = null;
		font = null;
		
		Resources.UnloadAsset(mat.mainTexture);
		Resources.UnloadAsset(mat);
	}

	public static void ChangeUILabelColor(UILabel label, string color)
	{
		Color32 color32;
		// The parse result is ignored, so an unparsable string still sets a colour; null or a
		// wrong length gives (0,0,0,0).
		ToColor32(color, out color32);
		
		if(label)
		{
			label.color = color32;
		}
	}
	public static void ChangeUILabelColor(UILabel label, Color color)
	{
		if(label)
		{
			label.color = color;
		}
	}
	public static void ChangeUILabelColor(UILabel label, Color32 color)
	{
		if(label)
		{
			label.color = color;
		}
	}
}
