// Part of the stand-in for the Unity engine: the old screen-space GUI components (GUITexture, GUIText). Nothing
// is drawn; they keep their values.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		public GUIElement()
		{
		}
	}

	public class GUITexture : GUIElement
	{
		public GUITexture()
		{
		}

		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
	}

	public class GUIText : GUIElement
	{
		public GUIText()
		{
		}

		public string text { get; set; } = "";
	}
}
