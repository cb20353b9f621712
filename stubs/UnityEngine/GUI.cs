// Part of the stand-in for the Unity engine: immediate-mode GUI (IMGUI), headless. Nothing is drawn.
// Controls answer the input that the host queued through Input:
// - Clicks: a click queued with Input.QueueClick (a screen point, top-left origin) is applied at the start
//   of a frame and seen by that frame's OnGUI pass. The point is taken into GUI space by the inverse of
//   GUI.matrix, then into the current group (BeginGroup/Window) by subtracting the group offsets; groups
//   clip, so a point outside an enclosing group hits nothing in it. The first Button/Toggle/text field
//   (in call order) whose rect holds the point takes the click; it is then consumed. Unused clicks are
//   dropped at the end of the pass.
// - Text (the text-field rule): a text queued with Input.QueueText replaces the whole value of the focused
//   text field (TextField/PasswordField/TextArea), cut to its maxLength. A text field gets the focus when a
//   click hits it (so a click and a text queued for the same frame type into the clicked field) and keeps it
//   until another text field is clicked; the focused field is known by its rect on the screen. While a
//   click of the frame is not taken yet, no field but the clicked one takes the text (a click that ends on
//   no text field leaves it to the focused field in the next frame). While no field has the focus, or the
//   focused field is not drawn, the text waits.
// Windows run their function at once, inside the window's rect as a group. Layout (GUILayout) is not
// computed. GUI.matrix/color/skin are kept until set again (Unity resets them for each OnGUI call); GUI.depth is
// 0 when each behaviour's OnGUI begins, and the frame driver calls OnGUI in the order of the depths last set
// (lowest first), so the GUI on top takes a click first. The texts of the labels, boxes and buttons that the
// last pass drew are kept for the host to print (EngineHost.GUITexts).
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		// Set by Input.BeginFrame.
		internal static bool s_bHasClick = false;
		internal static Vector2 s_vClick = Vector2.zero;
		internal static string s_sTypedText = null;

		private static bool s_bHasFocus = false;
		private static Rect s_rFocus;
		// The groups open now, as rects in GUI space (outermost first).
		private static readonly List<Rect> s_lstGroups = new List<Rect>();
		private static GUISkin s_pSkin = null;
		internal static readonly List<string> s_lstTexts = new List<string>();

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		// A blank default skin when none is set.
		public static GUISkin skin
		{
			get
			{
				if (s_pSkin == null)
					s_pSkin = new GUISkin();
				return s_pSkin;
			}
			set { s_pSkin = value; }
		}

		// ---- frame hooks (called by the frame driver around the OnGUI phase) ----

		// Forgets what the last session left (EngineHost.Reset): the text, the focus and the settings.
		internal static void Reset()
		{
			s_bHasClick = false;
			s_sTypedText = null;
			s_bHasFocus = false;
			s_pSkin = null;
			matrix = Matrix4x4.identity;
			color = Color.white;
			depth = 0;
		}

		internal static void BeginOnGUIFrame()
		{
			s_lstGroups.Clear();
			s_lstTexts.Clear();
			Event pEvent = new Event();
			pEvent.type = s_bHasClick ? EventType.MouseDown : EventType.Repaint;
			Vector3 vMouse = Input.mousePosition;
			pEvent.mousePosition = new Vector2(vMouse.x, Screen.height - vMouse.y);
			Event.current = pEvent;
		}

		internal static void EndOnGUIFrame()
		{
			s_bHasClick = false;
			s_lstGroups.Clear();
			Event.current = null;
		}

		// ---- controls ----

		public static bool Button(Rect position, string text) { _Drawn(text); return _Press(position); }
		public static bool Button(Rect position, string text, GUIStyle style) { _Drawn(text); return _Press(position); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return _Press(position); }

		public static bool Toggle(Rect position, bool value, string text) { return _Press(position) ? !value : value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return _Press(position) ? !value : value; }

		public static string TextField(Rect position, string text) { return _Text(position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return _Text(position, text, maxLength); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return _Text(position, text, maxLength); }
		public static string PasswordField(Rect position, string password, char maskChar) { return _Text(position, password, -1); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return _Text(position, password, maxLength); }
		public static string TextArea(Rect position, string text) { return _Text(position, text, -1); }

		public static void Label(Rect position, string text) { _Drawn(text); }
		public static void Label(Rect position, string text, GUIStyle style) { _Drawn(text); }
		public static void Label(Rect position, Texture image, GUIStyle style) { }

		public static void Box(Rect position, string text) { _Drawn(text); }
		public static void Box(Rect position, string text, GUIStyle style) { _Drawn(text); }

		static void _Drawn(string text)
		{
			if (!string.IsNullOrEmpty(text))
				s_lstTexts.Add(text);
		}

		public static void DrawTexture(Rect position, Texture image) { }

		public static void BeginGroup(Rect position)
		{
			Vector2 vOffset = _GroupOffset();
			s_lstGroups.Add(new Rect(vOffset.x + position.x, vOffset.y + position.y, position.width, position.height));
		}

		public static void EndGroup()
		{
			if (s_lstGroups.Count > 0)
				s_lstGroups.RemoveAt(s_lstGroups.Count - 1);
		}

		// Runs the window function at once, with the window's rect as a group; the window does not move.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			BeginGroup(clientRect);
			if (func != null)
				func(id);
			EndGroup();
			return clientRect;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			return Window(id, clientRect, func, text);
		}

		// Nothing is dragged headless.
		public static void DragWindow()
		{
		}

		// ---- hit testing ----

		private static Vector2 _GroupOffset()
		{
			if (s_lstGroups.Count == 0)
				return Vector2.zero;
			Rect rGroup = s_lstGroups[s_lstGroups.Count - 1];
			return new Vector2(rGroup.x, rGroup.y);
		}

		// A screen point (top-left origin) in the coordinates of the current group.
		internal static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
		{
			Vector3 vPoint = matrix.inverse.MultiplyPoint3x4(new Vector3(screenPoint.x, screenPoint.y, 0f));
			Vector2 vOffset = _GroupOffset();
			return new Vector2(vPoint.x - vOffset.x, vPoint.y - vOffset.y);
		}

		private static bool _ClickHits(Rect position)
		{
			if (!s_bHasClick)
				return false;
			Vector3 vPoint = matrix.inverse.MultiplyPoint3x4(new Vector3(s_vClick.x, s_vClick.y, 0f));
			foreach (Rect rGroup in s_lstGroups)
			{
				if (!rGroup.Contains(new Vector2(vPoint.x, vPoint.y)))
					return false;
			}
			return position.Contains(ScreenToGUIPoint(s_vClick));
		}

		// True (and the click consumed) when this frame's click hits the rect.
		private static bool _Press(Rect position)
		{
			if (!_ClickHits(position))
				return false;
			s_bHasClick = false;
			return true;
		}

		// The rect on the screen (top-left origin) of a rect of the current group.
		private static Rect _ScreenRect(Rect position)
		{
			Vector2 vOffset = _GroupOffset();
			Vector3 vMin = matrix.MultiplyPoint3x4(new Vector3(vOffset.x + position.x, vOffset.y + position.y, 0f));
			Vector3 vMax = matrix.MultiplyPoint3x4(new Vector3(vOffset.x + position.x + position.width, vOffset.y + position.y + position.height, 0f));
			return new Rect(vMin.x, vMin.y, vMax.x - vMin.x, vMax.y - vMin.y);
		}

		private static bool _SameRect(Rect a, Rect b)
		{
			return Mathf.Abs(a.x - b.x) < 0.01f && Mathf.Abs(a.y - b.y) < 0.01f
				&& Mathf.Abs(a.width - b.width) < 0.01f && Mathf.Abs(a.height - b.height) < 0.01f;
		}

		// See the text-field rule at the top of this file.
		private static string _Text(Rect position, string text, int maxLength)
		{
			Rect rScreen = _ScreenRect(position);
			bool bClickWaits = s_bHasClick;
			if (_Press(position))
			{
				s_bHasFocus = true;
				s_rFocus = rScreen;
				bClickWaits = false;
			}
			// While a click of this frame has not been taken yet it may still focus a later field.
			if (s_sTypedText != null && !bClickWaits && s_bHasFocus && _SameRect(rScreen, s_rFocus))
			{
				text = s_sTypedText;
				s_sTypedText = null;
				if (maxLength >= 0 && text.Length > maxLength)
					text = text.Substring(0, maxLength);
			}
			return text;
		}
	}
}
