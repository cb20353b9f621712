// Part of the stand-in for the Unity engine: GL, immediate-mode drawing. Nothing is drawn here.
namespace UnityEngine
{
	public static class GL
	{
		public const int LINES = 1;
		public const int QUADS = 7;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Color(Color c)
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}
	}
}
