// Stand-in for the Unity engine: Screen, QualitySettings, RenderSettings, Caching and Gizmos (a fixed 1920x1080 landscape device).
namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's screen, quality, fog, cache and gizmo settings as plain static state, with
	/// no effect on rendering.
	/// </summary>
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static float dpi { get; internal set; } = 320f;
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static string[] names => new[] { "Low", "Medium", "High" };
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static int antiAliasing { get; set; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public static class Caching
	{
		/// <summary>
		/// Always returns true without clearing anything, unlike Unity, which deletes its cached
		/// asset bundles.
		/// </summary>
		public static bool ClearCache() => true;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
