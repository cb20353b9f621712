// Part of the stand-in for the Unity engine: a finger on the touch screen, as Input.GetTouch reports it.
// The host builds these and hands them over with Input.SetTouches.
namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		// Screen pixels, origin at the bottom left (as Unity's touches).
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
}
