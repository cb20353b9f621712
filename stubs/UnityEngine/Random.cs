// Part of the stand-in for the Unity engine: Random, the engine's global random number source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_pRandom = new System.Random();

		// 0..1 inclusive.
		public static float value
		{
			get { return (float)(s_pRandom.Next(0, 16777217) / 16777216.0); }
		}

		// min..max, both inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1 (max exclusive); returns min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_pRandom.Next(min, max);
		}

		// A uniformly spread direction: a point picked inside the unit ball, made unit length.
		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1E-06f);
				return v.normalized;
			}
		}
	}
}
