// Part of the stand-in for the Unity engine: IMGUI helpers.
namespace UnityEngine
{
	public class GUIUtility
	{
		// A screen point (top-left origin) in the coordinates of the current GUI group: the inverse of
		// GUI.matrix, then the offsets of the open groups.
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
		{
			return GUI.ScreenToGUIPoint(screenPoint);
		}
	}
}
