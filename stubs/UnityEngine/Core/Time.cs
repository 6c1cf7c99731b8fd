// Stand-in for the Unity engine: Time (a fixed 1/60 s step per frame; no wall clock, so runs repeat exactly).
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 60f;
		internal static double timeD, unscaledD, levelStart;
		static float scale = 1f;

		public static float time => (float)timeD;
		public static float realtimeSinceStartup => (float)unscaledD;
		public static float timeSinceLevelLoad => (float)(timeD - levelStart);
		public static float deltaTime => Step * scale;
		public static float unscaledDeltaTime => Step;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
		public static int frameCount { get; private set; }

		internal static void Advance() { frameCount++; timeD += scale / 60.0; unscaledD += 1.0 / 60.0; }
		internal static void Reset() { timeD = unscaledD = levelStart = 0; scale = 1f; frameCount = 0; fixedDeltaTime = 0.02f; }
	}
}
