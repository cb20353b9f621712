// Part of the stand-in for the Unity engine: automatic-layout IMGUI. Headless no layout is computed, so
// these controls have no place on the screen: buttons are never hit and text areas keep their text.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public class GUILayout
	{
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Space(float pixels) { }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
	}
}
