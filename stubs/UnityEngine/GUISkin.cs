// Part of the stand-in for the Unity engine: a set of IMGUI styles. The skin assets of the game are not
// here (Resources.Load gives a blank skin), so GetStyle and FindStyle hand out a blank style for a name the
// skin does not hold yet and keep it in customStyles, so the code can set it up and use it as with the
// real skin.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : ScriptableObject
	{
		public Font font { get; set; }
		public GUIStyle box { get; set; } = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label", wordWrap = true };
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName)
		{
			return FindStyle(styleName);
		}

		// Style names are matched without regard to case, as in Unity.
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle pStyle in _BuiltIn())
			{
				if (string.Equals(pStyle.name, styleName, System.StringComparison.OrdinalIgnoreCase))
					return pStyle;
			}
			foreach (GUIStyle pStyle in customStyles)
			{
				if (pStyle != null && string.Equals(pStyle.name, styleName, System.StringComparison.OrdinalIgnoreCase))
					return pStyle;
			}

			GUIStyle pNew = new GUIStyle { name = styleName };
			List<GUIStyle> lstStyles = new List<GUIStyle>(customStyles);
			lstStyles.Add(pNew);
			customStyles = lstStyles.ToArray();
			return pNew;
		}

		private GUIStyle[] _BuiltIn()
		{
			return new GUIStyle[] { box, button, label };
		}
	}
}
