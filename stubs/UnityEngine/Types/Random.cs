// Stand-in for the Unity engine: Random (a seeded System.Random, so runs repeat) and the Space enum.
namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public static class Random
	{
		static System.Random rng = new System.Random(0);

		public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
		}
	}
}
