// Part of the stand-in for the Unity engine: the text that an IMGUI control shows.
namespace UnityEngine
{
	public class GUIContent
	{
		public string text { get; set; }

		public GUIContent()
		{
			text = string.Empty;
		}

		public GUIContent(string text)
		{
			this.text = text;
		}
	}
}
