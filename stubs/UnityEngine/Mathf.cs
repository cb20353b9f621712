// Part of the stand-in for the Unity engine: Mathf, float maths helpers with Unity's rounding and clamping rules.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float maths helpers after Unity's Mathf: each wraps System.Math with a cast or makes a plain
	/// comparison, and Clamp, Lerp and Approximately use the same formulas as Unity.
	/// </summary>
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		// Unity rounds halves to the even number (banker's rounding), as .NET's default does.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		public static bool IsPowerOfTwo(int value)
		{
			return value > 0 && (value & (value - 1)) == 0;
		}

		public static int NextPowerOfTwo(int value)
		{
			int iPower = 1;
			while (iPower < value)
				iPower <<= 1;
			return iPower;
		}
	}
}
