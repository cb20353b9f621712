// Part of the stand-in for the Unity engine: the screen, a fixed size set by the host.
namespace UnityEngine
{
	public sealed class Screen
	{
		private static int s_iWidth = 960;
		private static int s_iHeight = 640;

		public static int width { get { return s_iWidth; } }
		public static int height { get { return s_iHeight; } }

		// Only kept; there is no device to keep awake.
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_iWidth = width;
			s_iHeight = height;
		}
	}
}
