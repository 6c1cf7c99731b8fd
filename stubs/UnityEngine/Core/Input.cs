// Stand-in for the Unity engine: Input (keys, mouse and touches as fed by the host through EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// fed: what the host set; now/prev: the state seen in this frame and the one before (Down/Up come from the change).
		internal static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		internal static readonly bool[] fedButtons = new bool[3];
		static bool[] buttons = new bool[3], prevButtons = new bool[3];
		internal static Vector3 fedMouse;
		internal static Touch[] fedTouches = new Touch[0];
		static Touch[] frameTouches = new Touch[0];
		static Vector3 mouse;

		internal static void BeginFrame()
		{
			prevKeys = keys; keys = new HashSet<KeyCode>(fedKeys);
			prevButtons = buttons; buttons = (bool[])fedButtons.Clone();
			mouse = fedMouse;
			frameTouches = fedTouches;
		}
		internal static void Reset()
		{
			fedKeys.Clear(); keys.Clear(); prevKeys.Clear();
			for (int i = 0; i < 3; i++) fedButtons[i] = buttons[i] = prevButtons[i] = false;
			fedMouse = mouse = Vector3.zero;
			fedTouches = frameTouches = new Touch[0];
		}

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !prevKeys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && prevKeys.Contains(key);
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && buttons[button];
		public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !prevButtons[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !buttons[button] && prevButtons[button];
		public static Vector3 mousePosition => mouse;
		public static int touchCount => frameTouches.Length;
		public static Touch[] touches => (Touch[])frameTouches.Clone();
		public static Touch GetTouch(int index) => frameTouches[index];
	}
}
