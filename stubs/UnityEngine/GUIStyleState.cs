// Part of the stand-in for the Unity engine: how a GUIStyle looks in one state (normal, hover, ...).
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;

		internal GUIStyleState Copy()
		{
			GUIStyleState pCopy = new GUIStyleState();
			pCopy.background = background;
			pCopy.textColor = textColor;
			return pCopy;
		}
	}
}
