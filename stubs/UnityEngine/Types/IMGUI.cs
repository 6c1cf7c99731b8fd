// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin); draws nothing, controls return the value given.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle[] customStyles { get; set; } = { new GUIStyle() };
	}

	public static class GUI
	{
		static GUISkin s;
		public static GUISkin skin { get { return s ?? (s = ScriptableObject.CreateInstance<GUISkin>()); } set { s = value; } }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Toggle(Rect position, bool value, string text) => value;
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Label(string text) { }
		public static void Label(string text, GUIStyle style) { }
		public static bool Toggle(bool value, string text) => value;
		public static int Toolbar(int selected, string[] texts) => selected;
		public static float HorizontalSlider(float value, float leftValue, float rightValue) => value;
	}
}
