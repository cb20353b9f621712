// Stand-in for NGUI 2.x's atlas and bitmap font (UIAtlas, UIFont), written from the game's callers. There is
// no art here: an atlas or font only keeps its replacement and a blank material, and text is measured as if
// every character were GlyphWidth wide and one unit (a line) high.
using System.Text;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	// Another atlas to use in place of this one (a reference atlas points at the loaded one).
	public UIAtlas replacement;

	Material mMaterial;

	public Material spriteMaterial
	{
		get
		{
			if (replacement != null) return replacement.spriteMaterial;
			if (mMaterial == null) mMaterial = new Material();
			return mMaterial;
		}
	}
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	// Width of one character in line heights.
	public const float GlyphWidth = 0.5f;

	public UIFont replacement;

	Material mMaterial;

	public Material material
	{
		get
		{
			if (replacement != null) return replacement.material;
			if (mMaterial == null) mMaterial = new Material();
			return mMaterial;
		}
	}

	// Breaks the text into lines no wider than maxWidth (in line heights), at spaces where it can; keeps at
	// most maxLineCount lines (0 = all). The lines are joined with '\n'.
	public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding, SymbolStyle symbolStyle)
	{
		return Wrap(text, maxWidth, maxLineCount, encoding);
	}

	internal static string Wrap(string text, float maxWidth, int maxLineCount, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return string.Empty;
		int iMaxChars = Mathf.Max(1, Mathf.FloorToInt(maxWidth / GlyphWidth));
		StringBuilder sb = new StringBuilder();
		int iLines = 0;
		foreach (string sPara in text.Split('\n'))
		{
			string sLine = string.Empty;
			foreach (string sWord in sPara.Split(' '))
			{
				string sTry = (sLine.Length == 0) ? sWord : sLine + " " + sWord;
				if (sLine.Length > 0 && VisibleLength(sTry, encoding) > iMaxChars)
				{
					if (!AddLine(sb, sLine, ref iLines, maxLineCount)) return sb.ToString();
					sLine = sWord;
				}
				else
				{
					sLine = sTry;
				}
				// A word longer than a whole line is cut.
				while (VisibleLength(sLine, encoding) > iMaxChars && sLine.Length > iMaxChars)
				{
					if (!AddLine(sb, sLine.Substring(0, iMaxChars), ref iLines, maxLineCount)) return sb.ToString();
					sLine = sLine.Substring(iMaxChars);
				}
			}
			if (!AddLine(sb, sLine, ref iLines, maxLineCount)) return sb.ToString();
		}
		return sb.ToString();
	}

	static bool AddLine(StringBuilder sb, string sLine, ref int iLines, int maxLineCount)
	{
		if (maxLineCount > 0 && iLines >= maxLineCount) return false;
		if (iLines > 0) sb.Append('\n');
		sb.Append(sLine);
		++iLines;
		return true;
	}

	// Width and height of the printed text: the longest line times GlyphWidth, and the number of lines.
	internal static Vector2 CalculatePrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		int iLongest = 0;
		foreach (string s in lines) iLongest = Mathf.Max(iLongest, VisibleLength(s, encoding));
		return new Vector2(iLongest * GlyphWidth, lines.Length);
	}

	// Characters that are printed: [rrggbb] and [-] colour codes take no room when encoding is on.
	static int VisibleLength(string s, bool encoding)
	{
		if (!encoding) return s.Length;
		return NGUITools.StripSymbols(s).Length;
	}
}
