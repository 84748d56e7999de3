// Stand-in for the Unity engine: Random (seedable so runs repeat).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// Reseeds the generator; the host and tests call this so runs repeat.
		public static void InitState(int seed)
		{
			rng = new System.Random(seed);
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (float)(rng.Next(0, 0x1000001) / (double)0x1000000); }
		}

		// A float between min and max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int from min (included) to max (excluded); min when the range is empty.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return rng.Next(min, max);
		}
	}
}
