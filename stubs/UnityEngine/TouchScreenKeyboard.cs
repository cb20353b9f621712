// Part of the stand-in for the Unity engine: the on-screen keyboard of a phone. Headless there is
// none, so it is never visible and covers no area.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
		public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }
	}
}
