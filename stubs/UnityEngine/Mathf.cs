// Stand-in for the Unity engine: Mathf (float math helpers).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) { return Math.Abs(f); }
		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp(float value, float min, float max) { if (value < min) return min; if (value > max) return max; return value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta) return target;
			return current + Math.Sign(target - current) * maxDelta;
		}
		/// <summary>
		/// Only the int overload of Max and the float overload of Min exist here; Unity offers both
		/// types, plus params-array forms.
		/// </summary>
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
	}
}
