// Part of the stand-in for the Unity engine: keyboard, mouse and touch input. Nothing is read from a
// device; the host queues clicks, key states, text and touches, and Input.BeginFrame (called by the frame
// driver at the start of each frame) makes them the state of that frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		// What the host queued, applied at the next BeginFrame.
		private static readonly Queue<Vector2> s_queClicks = new Queue<Vector2>();
		private static readonly Dictionary<KeyCode, bool> s_mapPendingKeys = new Dictionary<KeyCode, bool>();
		private static Touch[] s_aPendingTouches = null;
		private static string s_sPendingText = null;

		// The state of the current frame.
		private static readonly HashSet<KeyCode> s_setHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_setDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_setUp = new HashSet<KeyCode>();
		private static Vector3 s_vMousePosition = Vector3.zero;
		private static bool s_bReleaseMouse = false;
		private static Touch[] s_aTouches = new Touch[0];

		// ---- host API ----

		// A left click at a screen point with a top-left origin (as IMGUI rects). At the next frame it moves
		// the mouse there and presses button 0 (GetMouseButtonDown, and the GUI.Button holding the point in
		// that frame's OnGUI pass returns true); the button is released the frame after. Queued clicks are
		// applied one at a time, so each takes two frames.
		public static void QueueClick(Vector2 screenPointTopLeftOrigin)
		{
			s_queClicks.Enqueue(screenPointTopLeftOrigin);
		}

		// Holds a key down (true) or lets it go (false) from the next frame on; GetKeyDown/GetKeyUp report
		// the change in that frame.
		public static void SetKey(KeyCode key, bool down)
		{
			s_mapPendingKeys[key] = down;
		}

		// Text typed by the host; GUI.TextField/PasswordField/TextArea hand it out (see the rule in GUI.cs).
		public static void QueueText(string text)
		{
			s_sPendingText = text;
		}

		// Moves the mouse; a screen point with Unity's bottom-left origin.
		public static void SetMousePosition(Vector3 position)
		{
			s_vMousePosition = position;
		}

		// The touches reported during the next frame only (Unity reports touches per frame: a drag is a
		// Began frame, Moved frames, then an Ended frame). Positions have the bottom-left origin.
		public static void SetTouches(Touch[] touches)
		{
			s_aPendingTouches = touches;
		}

		// ---- frame hooks (called by the frame driver) ----

		// Forgets every queued and held input (EngineHost.Reset).
		internal static void Reset()
		{
			s_queClicks.Clear();
			s_mapPendingKeys.Clear();
			s_aPendingTouches = null;
			s_sPendingText = null;
			s_setHeld.Clear();
			s_setDown.Clear();
			s_setUp.Clear();
			s_vMousePosition = Vector3.zero;
			s_bReleaseMouse = false;
			s_aTouches = new Touch[0];
			GUI.Reset();
		}

		internal static void BeginFrame()
		{
			s_setDown.Clear();
			s_setUp.Clear();
			foreach (KeyValuePair<KeyCode, bool> pair in s_mapPendingKeys)
			{
				if (pair.Value && s_setHeld.Add(pair.Key))
					s_setDown.Add(pair.Key);
				else if (!pair.Value && s_setHeld.Remove(pair.Key))
					s_setUp.Add(pair.Key);
			}
			s_mapPendingKeys.Clear();

			GUI.s_bHasClick = false;
			if (s_bReleaseMouse)
			{
				s_setHeld.Remove(KeyCode.Mouse0);
				s_setUp.Add(KeyCode.Mouse0);
				s_bReleaseMouse = false;
			}
			else if (s_queClicks.Count > 0)
			{
				Vector2 vClick = s_queClicks.Dequeue();
				s_vMousePosition = new Vector3(vClick.x, Screen.height - vClick.y, 0f);
				s_setHeld.Add(KeyCode.Mouse0);
				s_setDown.Add(KeyCode.Mouse0);
				s_bReleaseMouse = true;
				GUI.s_bHasClick = true;
				GUI.s_vClick = vClick;
			}

			s_aTouches = (s_aPendingTouches != null) ? s_aPendingTouches : new Touch[0];
			s_aPendingTouches = null;

			if (s_sPendingText != null)
			{
				GUI.s_sTypedText = s_sPendingText;
				s_sPendingText = null;
			}
		}

		// ---- Unity API ----

		public static bool GetKey(KeyCode key) { return s_setHeld.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_setUp.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return s_setDown.Contains(KeyCode.Mouse0 + button); }

		public static Vector3 mousePosition { get { return s_vMousePosition; } }

		public static int touchCount { get { return s_aTouches.Length; } }

		public static Touch GetTouch(int index) { return s_aTouches[index]; }

		// The virtual buttons of Unity's default input settings; any other name (the project's own
		// buttons, whose keys are set in the editor) is never pressed.
		public static bool GetButton(string buttonName)
		{
			switch (buttonName)
			{
				case "Jump": return GetKey(KeyCode.Space);
				case "Fire1": return GetKey(KeyCode.LeftControl) || GetKey(KeyCode.Mouse0);
				case "Fire2": return GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.Mouse1);
				default: return false;
			}
		}

		// The axes of Unity's default input settings, from the arrow and WASD keys (no smoothing); any other
		// axis is 0.
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return _KeyAxis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
				case "Vertical": return _KeyAxis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
				default: return 0f;
			}
		}

		private static float _KeyAxis(KeyCode negative, KeyCode altNegative, KeyCode positive, KeyCode altPositive)
		{
			float fValue = 0f;
			if (GetKey(negative) || GetKey(altNegative))
				fValue -= 1f;
			if (GetKey(positive) || GetKey(altPositive))
				fValue += 1f;
			return fValue;
		}
	}
}
