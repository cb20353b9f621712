using UnityEngine;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Small HTML-like markup drawn with IMGUI, left to right with line wrapping inside a rect:
/// &lt;font face color&gt;...&lt;/font&gt; (face is a font name under Resources/Font, color "#RRGGBB"),
/// &lt;img width height align src/&gt; (src under Resources, align top, middle or bottom),
/// &lt;space/&gt;, &lt;br/&gt; and &lt;uicontent id/&gt; (the UI content text of that id). Other
/// elements only group their children.
/// </summary>
public static class CUIHtml
{
	private class CItem
	{
		public string	m_sText;
		public Texture	m_Texture;
		public GUIStyle	m_Style;
		public float	m_fWidth;
		public float	m_fHeight;
		public string	m_sAlign;
	}

	private class CLine
	{
		public List<CItem>	m_listItem	= new List<CItem>();
		public float		m_fWidth;
		public float		m_fHeight;
	}

	private static string	m_sLastHTML		= null;
	private static XmlNode	m_LastNode		= null;
	private static float	m_fSpaceWidth	= 10f;

	private static Dictionary<string, GUIStyle>	m_mapStyle		= new Dictionary<string, GUIStyle>();
	private static Dictionary<string, Texture>	m_mapTexture	= new Dictionary<string, Texture>();

	public static void DrawHTML(string sHTML, Rect rect, Vector2 vOffset)
	{
		if(string.IsNullOrEmpty(sHTML))
			return;

		// The same string comes every frame, so it is parsed only when it changes.
		if(sHTML != m_sLastHTML)
		{
			m_LastNode = _Parse(sHTML);
			m_sLastHTML = sHTML;
		}
		DrawHTML(m_LastNode, rect, vOffset);
	}

	public static void DrawHTML(XmlNode node, Rect rect, Vector2 vOffset)
	{
		if(node == null)
			return;

		List<CLine> listLine = new List<CLine>();
		listLine.Add(new CLine());
		_Layout(node, string.Empty, string.Empty, rect.width, listLine);

		float y = rect.y + vOffset.y;
		foreach(CLine line in listLine)
		{
			float x = rect.x + vOffset.x;
			foreach(CItem item in line.m_listItem)
			{
				// Items of one line share its height: bottom aligned unless the item asks otherwise.
				float fItemY = y + line.m_fHeight - item.m_fHeight;
				if(item.m_sAlign == "middle")
					fItemY = y + (line.m_fHeight - item.m_fHeight) * 0.5f;
				else if(item.m_sAlign == "top")
					fItemY = y;

				Rect r = new Rect(x, fItemY, item.m_fWidth, item.m_fHeight);
				if(item.m_Texture != null)
					GUI.DrawTexture(r, item.m_Texture);
				else if(item.m_sText != null)
					CUICommon.DrawLabel(r, item.m_sText, item.m_Style);
				x += item.m_fWidth;
			}
			y += line.m_fHeight;
		}
	}

	/// <summary>
	/// Gives the markup inside node as a string, with each &lt;uicontent id/&gt; replaced by its
	/// text in the current language. Null gives an empty string.
	/// </summary>
	public static string PrintHTML(XmlNode node)
	{
		if(node == null)
			return string.Empty;

		XmlNode copy = node.CloneNode(true);
		XmlNodeList list = (copy as XmlElement) != null ? ((XmlElement)copy).GetElementsByTagName("uicontent") : null;
		if(list != null)
		{
			List<XmlNode> listContent = new List<XmlNode>();
			foreach(XmlNode n in list)
				listContent.Add(n);
			foreach(XmlNode n in listContent)
			{
				XmlNode text = copy.OwnerDocument.CreateTextNode(_UIContent(n));
				n.ParentNode.ReplaceChild(text, n);
			}
		}
		return copy.InnerXml;
	}

	/// <summary>
	/// "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out); anything else gives white.
	/// </summary>
	public static Color ColorFromHtml(string sColor)
	{
		if(string.IsNullOrEmpty(sColor))
			return Color.white;

		string s = sColor.Trim().TrimStart('#');
		if(s.Length != 6 && s.Length != 8)
			return Color.white;

		float[] c = new float[4] { 1f, 1f, 1f, 1f };
		for(int i = 0; i < s.Length / 2; ++i)
		{
			int v;
			if(!int.TryParse(s.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out v))
				return Color.white;
			c[i] = v / 255f;
		}
		return new Color(c[0], c[1], c[2], c[3]);
	}

	private static XmlNode _Parse(string sHTML)
	{
		// Spaces between elements are kept, e.g. between two font runs.
		XmlDocument doc = new XmlDocument();
		doc.PreserveWhitespace = true;
		try
		{
			doc.LoadXml("<html>" + sHTML + "</html>");
		}
		catch(XmlException)
		{
			// Text that is not well formed is shown as it is.
			doc = new XmlDocument();
			XmlElement root = doc.CreateElement("html");
			root.AppendChild(doc.CreateTextNode(sHTML));
			doc.AppendChild(root);
		}
		return doc.DocumentElement;
	}

	private static string _UIContent(XmlNode node)
	{
		int iID;
		XmlAttribute attr = node.Attributes != null ? node.Attributes["id"] : null;
		if(attr == null || !int.TryParse(attr.Value.Trim(), out iID))
			return string.Empty;
		return CommonData.UIContent(iID);
	}

	private static string _Attribute(XmlNode node, string sName)
	{
		XmlAttribute attr = node.Attributes != null ? node.Attributes[sName] : null;
		return attr != null ? attr.Value : string.Empty;
	}

	private static float _AttributeFloat(XmlNode node, string sName, float fDefault)
	{
		float f;
		if(float.TryParse(_Attribute(node, sName), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
			return f;
		return fDefault;
	}

	/// <summary>
	/// A font element keeps the face or colour of the enclosing one that it does not set itself.
	/// </summary>
	private static void _Layout(XmlNode node, string sFace, string sColor, float fWidth, List<CLine> listLine)
	{
		GUIStyle style = _GetStyle(sFace, sColor);
		foreach(XmlNode child in node.ChildNodes)
		{
			if(child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA || child.NodeType == XmlNodeType.Whitespace || child.NodeType == XmlNodeType.SignificantWhitespace)
			{
				_AddText(child.Value, style, fWidth, listLine);
				continue;
			}
			if(child.NodeType != XmlNodeType.Element)
				continue;

			switch(child.Name.ToLower())
			{
			case "br":
				_NewLine(style, listLine);
				break;
			case "space":
				_AddItem(new CItem() { m_fWidth = m_fSpaceWidth, m_fHeight = 0f }, fWidth, listLine);
				break;
			case "img":
			{
				Texture tex = _GetTexture(_Attribute(child, "src"));
				CItem item = new CItem();
				item.m_Texture = tex;
				item.m_fWidth = _AttributeFloat(child, "width", tex != null ? tex.width : 0f);
				item.m_fHeight = _AttributeFloat(child, "height", tex != null ? tex.height : 0f);
				item.m_sAlign = _Attribute(child, "align").ToLower();
				_AddItem(item, fWidth, listLine);
				break;
			}
			case "font":
			{
				string sChildFace = _Attribute(child, "face");
				string sChildColor = _Attribute(child, "color");
				_Layout(child, sChildFace.Length > 0 ? sChildFace : sFace, sChildColor.Length > 0 ? sChildColor : sColor, fWidth, listLine);
				break;
			}
			case "uicontent":
				_AddText(_UIContent(child), style, fWidth, listLine);
				break;
			default:
				_Layout(child, sFace, sColor, fWidth, listLine);
				break;
			}
		}
	}

	/// <summary>
	/// Splits text into words (each CJK character is a word of its own, runs of white space are one
	/// space) and wraps at the rect's width.
	/// </summary>
	private static void _AddText(string sText, GUIStyle style, float fWidth, List<CLine> listLine)
	{
		if(string.IsNullOrEmpty(sText))
			return;

		StringBuilder word = new StringBuilder();
		for(int i = 0; i <= sText.Length; ++i)
		{
			char c = (i < sText.Length) ? sText[i] : ' ';
			bool bSpace = char.IsWhiteSpace(c);
			bool bWide = c >= 0x2E80;
			if((bSpace || bWide) && word.Length > 0)
			{
				_AddWord(word.ToString(), style, fWidth, listLine);
				word.Length = 0;
			}
			if(i == sText.Length)
				break;
			if(bSpace)
			{
				CLine line = listLine[listLine.Count - 1];
				// A space is kept once between words and never starts a line.
				if(line.m_listItem.Count > 0 && line.m_listItem[line.m_listItem.Count - 1].m_sText != " ")
					_AddWord(" ", style, fWidth, listLine);
			}
			else if(bWide)
				_AddWord(c.ToString(), style, fWidth, listLine);
			else
				word.Append(c);
		}
	}

	private static void _AddWord(string sWord, GUIStyle style, float fWidth, List<CLine> listLine)
	{
		Vector2 size = style.CalcSize(new GUIContent(sWord));
		CItem item = new CItem();
		item.m_sText = sWord;
		item.m_Style = style;
		item.m_fWidth = size.x;
		item.m_fHeight = size.y;
		_AddItem(item, fWidth, listLine);
	}

	private static void _AddItem(CItem item, float fWidth, List<CLine> listLine)
	{
		CLine line = listLine[listLine.Count - 1];
		if(line.m_listItem.Count > 0 && line.m_fWidth + item.m_fWidth > fWidth)
		{
			if(item.m_sText == " ")
				return;
			line = new CLine();
			listLine.Add(line);
		}
		line.m_listItem.Add(item);
		line.m_fWidth += item.m_fWidth;
		line.m_fHeight = Mathf.Max(line.m_fHeight, item.m_fHeight);
	}

	private static void _NewLine(GUIStyle style, List<CLine> listLine)
	{
		CLine line = listLine[listLine.Count - 1];
		// An empty line still takes one line of text height.
		if(line.m_fHeight <= 0f)
			line.m_fHeight = style.CalcSize(new GUIContent(" ")).y;
		listLine.Add(new CLine());
	}

	private static GUIStyle _GetStyle(string sFace, string sColor)
	{
		string sKey = sFace + "|" + sColor + "|" + MutiLanguage.GetCurLanguage();
		GUIStyle style;
		if(m_mapStyle.TryGetValue(sKey, out style))
			return style;

		style = new GUIStyle(GUI.skin.label);
		style.wordWrap = false;
		if(sFace.Length > 0)
		{
			Font font = CUICommon.GetFont(sFace);
			CUICommon.ReplaceFont(ref font, MutiLanguage.GetCurLanguage(), "ENG");
			if(font != null)
				style.font = font;
		}
		if(sColor.Length > 0)
			style.normal.textColor = ColorFromHtml(sColor);

		m_mapStyle.Add(sKey, style);
		return style;
	}

	private static Texture _GetTexture(string sPath)
	{
		if(string.IsNullOrEmpty(sPath))
			return null;

		Texture tex;
		if(!m_mapTexture.TryGetValue(sPath, out tex) || tex == null)
		{
			tex = Resources.Load(sPath, typeof(Texture)) as Texture;
			m_mapTexture[sPath] = tex;
		}
		return tex;
	}
}
