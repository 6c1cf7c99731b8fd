// Stand-in for the Unity engine: Input (keys as fed by the host through EngineHost; no mouse and no touches).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Return = 13, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		// fed: what the host set; now/prev: the keys seen in this frame and the one before (Down/Up come from the change).
		internal static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();

		internal static void BeginFrame()
		{
			prevKeys = keys; keys = new HashSet<KeyCode>(fedKeys);
		}
		internal static void Reset()
		{
			fedKeys.Clear(); keys.Clear(); prevKeys.Clear();
		}

		public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !prevKeys.Contains(key);
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
	}
}
