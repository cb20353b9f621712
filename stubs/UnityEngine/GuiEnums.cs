// Part of the stand-in for the Unity engine: the enums and constants of IMGUI, input, screen and movie
// playback that the game's scripts use (Unity's names and values).
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	// Values for Screen.sleepTimeout.
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// The keys the code and the default input axes/buttons use; values as in Unity.
	public enum KeyCode
	{
		None = 0,
		Space = 32,
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F5 = 286,
		F9 = 290,
		F10 = 291,
		F12 = 293,
		LeftControl = 306,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324
	}
}
