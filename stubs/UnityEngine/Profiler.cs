// Part of the stand-in for the Unity engine: Profiler memory figures. There is no native memory here, so an
// object's runtime size is 0; the heap size is the managed heap in use.
using System;

namespace UnityEngine
{
	public static class Profiler
	{
		public static uint usedHeapSize
		{
			get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
		}

		public static int GetRuntimeMemorySize(Object o)
		{
			return 0;
		}
	}
}
