// Part of the stand-in for the Unity engine: the IMGUI event. Headless there is one OnGUI pass per frame;
// Event.current is set only during it (null outside OnGUI, as in Unity): a MouseDown at the clicked
// point in a frame where the host's click is applied, otherwise a Repaint.
namespace UnityEngine
{
	public sealed class Event
	{
		// Set by GUI.BeginOnGUIFrame, cleared by GUI.EndOnGUIFrame.
		public static Event current { get; internal set; }

		public EventType type { get; set; }
		// The mouse on the screen, top-left origin (GUI.matrix and groups are not applied).
		public Vector2 mousePosition { get; set; }
		public Vector2 delta { get; set; }

		public bool isMouse
		{
			get
			{
				return type == EventType.MouseDown || type == EventType.MouseUp
					|| type == EventType.MouseMove || type == EventType.MouseDrag;
			}
		}
	}
}
