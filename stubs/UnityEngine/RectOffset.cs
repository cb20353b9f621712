// Part of the stand-in for the Unity engine: the padding of a GUIStyle.
namespace UnityEngine
{
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
