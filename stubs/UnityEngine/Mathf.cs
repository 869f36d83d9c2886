// Stand-in for Unity 4's Mathf and Random (the members the game uses; Random is seeded, so runs repeat).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		internal const float PI = (float)Math.PI;
		internal const float Deg2Rad = PI / 180f;
		internal const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }

		internal static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static float Repeat(float t, float length)
		{
			// Unlike Unity, the result is not clamped to [0, length].
			return t - (float)Math.Floor(t / length) * length;
		}

		// Shortest difference between two angles in degrees, in (-180, 180].
		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			if (d > 180f) d -= 360f;
			return d;
		}

		public static float MoveTowardsAngle(float current, float target, float maxDelta)
		{
			// Within reach this returns the unwrapped angle: current 350, target 10 gives 370
			// here, 10 in Unity.
			target = current + DeltaAngle(current, target);
			if (Math.Abs(target - current) <= maxDelta) return target;
			return current + Sign(target - current) * maxDelta;
		}
	}

	public static class Random
	{
		internal const int Seed = 12345;
		/// <summary>
		/// Fixed seed, unlike Unity's per-launch seed: runs repeat.
		/// </summary>
		static System.Random _rnd = new System.Random(Seed);

		internal static void Reseed() { _rnd = new System.Random(Seed); }

		// Between min and max, both inclusive.
		public static float Range(float min, float max)
		{
			return min + (float)_rnd.NextDouble() * (max - min);
		}

		// Between min (inclusive) and max (exclusive); min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return _rnd.Next(min, max);
		}

		public static float value { get { return (float)_rnd.NextDouble(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					float x = Range(-1f, 1f), y = Range(-1f, 1f);
					if (x * x + y * y <= 1f) return new Vector2(x, y);
				}
			}
		}
	}
}
