// Stand-in for UnityEngine's Random (engine not available here).
using System;

namespace UnityEngine
{
	// One shared generator; InitState reseeds it.
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return generator.Next(0, 16777217) / 16777216f; }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min up to but not including max; min when they are equal.
		public static int Range(int min, int max)
		{
			if (min < max)
				return min + generator.Next(max - min);
			if (min > max)
				return min - generator.Next(min - max);
			return min;
		}

		// A point inside the circle of radius 1, evenly spread.
		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = generator.NextDouble() * 2.0 * Math.PI;
				double radius = Math.Sqrt(generator.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}
	}
}
