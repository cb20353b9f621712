// Part of the stand-in for the Unity engine: Time. Game time advances by a fixed step of 1/30 s per frame
// (scaled by timeScale); realtimeSinceStartup is the real (wall-clock) time since EngineHost.Init, so web
// time-outs measured with it behave as on a device.
using System.Diagnostics;

namespace UnityEngine
{
	public sealed class Time
	{
		internal const float kFrameStep = 1f / 30f;

		static Stopwatch s_realTime = Stopwatch.StartNew();

		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = kFrameStep;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return (float)s_realTime.Elapsed.TotalSeconds; }
		}

		internal static void Reset()
		{
			time = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			deltaTime = kFrameStep;
			s_realTime.Restart();
		}

		internal static void BeginFrame()
		{
			deltaTime = kFrameStep * timeScale;
		}

		internal static void EndFrame()
		{
			time += deltaTime;
			frameCount++;
		}
	}
}
