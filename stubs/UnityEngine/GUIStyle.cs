// Part of the stand-in for the Unity engine: the look of an IMGUI control. Nothing is drawn, so a style
// only keeps its settings; CalcSize/CalcHeight/CalcMinMaxWidth give plain estimates from the font size
// (average glyph width 0.55 em, line height 1.2 em, word wrap at the given width).
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		// Unity's default font size, used when fontSize is 0.
		private const int DEFAULT_FONT_SIZE = 13;

		public static GUIStyle none { get; } = new GUIStyle();

		public string name { get; set; } = string.Empty;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState onNormal { get; set; } = new GUIStyleState();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public bool wordWrap { get; set; }
		public bool stretchWidth { get; set; } = true;
		public bool stretchHeight { get; set; }
		public Vector2 contentOffset { get; set; } = Vector2.zero;
		public RectOffset padding { get; set; } = new RectOffset();

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				return;
			name = other.name;
			normal = other.normal.Copy();
			hover = other.hover.Copy();
			active = other.active.Copy();
			onNormal = other.onNormal.Copy();
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
			contentOffset = other.contentOffset;
			padding = new RectOffset { left = other.padding.left, right = other.padding.right, top = other.padding.top, bottom = other.padding.bottom };
		}

		// A style named in the current skin (GUI.skin.GetStyle).
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}

		// The size of the content on one line per text line (no wrapping).
		public Vector2 CalcSize(GUIContent content)
		{
			string[] aLines = _Lines(content);
			float fWidth = 0f;
			foreach (string sLine in aLines)
				fWidth = Math.Max(fWidth, sLine.Length * _CharWidth());
			return new Vector2(fWidth + padding.horizontal, aLines.Length * _LineHeight() + padding.vertical);
		}

		// The height of the content drawn at the given width (wrapped if wordWrap is set).
		public float CalcHeight(GUIContent content, float width)
		{
			string[] aLines = _Lines(content);
			if (!wordWrap)
				return aLines.Length * _LineHeight() + padding.vertical;

			int iCharsPerLine = Math.Max(1, (int)((width - padding.horizontal) / _CharWidth()));
			int iLines = 0;
			foreach (string sLine in aLines)
				iLines += Math.Max(1, (sLine.Length + iCharsPerLine - 1) / iCharsPerLine);
			return iLines * _LineHeight() + padding.vertical;
		}

		// minWidth: the longest word; maxWidth: the whole content on unwrapped lines.
		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			int iLongestWord = 0;
			foreach (string sWord in _Text(content).Split(new char[] { ' ', '\n', '\t' }))
				iLongestWord = Math.Max(iLongestWord, sWord.Length);
			minWidth = iLongestWord * _CharWidth() + padding.horizontal;
			maxWidth = CalcSize(content).x;
		}

		private static string _Text(GUIContent content)
		{
			return (content == null || content.text == null) ? string.Empty : content.text;
		}

		private static string[] _Lines(GUIContent content)
		{
			return _Text(content).Replace("\r", string.Empty).Split('\n');
		}

		private float _CharWidth()
		{
			return ((fontSize > 0) ? fontSize : DEFAULT_FONT_SIZE) * 0.55f;
		}

		private float _LineHeight()
		{
			return ((fontSize > 0) ? fontSize : DEFAULT_FONT_SIZE) * 1.2f;
		}
	}
}
