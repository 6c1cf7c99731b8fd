// Stand-in for Rewired (input manager): Player, whose named actions (axes and buttons) the host sets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		readonly Dictionary<string, float> host = new Dictionary<string, float>();
		readonly HashSet<string> pressed = new HashSet<string>();
		Dictionary<string, float> now = new Dictionary<string, float>(), before = new Dictionary<string, float>();
		int frame = -1;

		public ControllerHelper controllers { get; } = new ControllerHelper();

		// Host side. A press and release between two frames still shows as one frame held.
		public void SetAxis(string name, float value) { host[name] = value; }
		public void SetButton(string name, bool down)
		{
			if (down) pressed.Add(name);
			host[name] = down ? 1f : 0f;
		}

		// The values of a frame are taken on its first query; Down/Up compare them with the previous frame's.
		void Sync()
		{
			if (frame == Time.frameCount) return;
			frame = Time.frameCount;
			before = now;
			now = new Dictionary<string, float>(host);
			foreach (var name in pressed) if (Get(now, name) <= 0f) now[name] = 1f;
			pressed.Clear();
		}
		static float Get(Dictionary<string, float> d, string name) { float v; return name != null && d.TryGetValue(name, out v) ? v : 0f; }
		float Now(string name) { Sync(); return Get(now, name); }
		float Before(string name) { Sync(); return Get(before, name); }
		static string Name(int actionId) { string n; return ReInput.actionNames.TryGetValue(actionId, out n) ? n : null; }

		public float GetAxis(string actionName) => Now(actionName);
		public bool GetButton(string actionName) => Now(actionName) > 0f;
		public bool GetButtonDown(string actionName) => Now(actionName) > 0f && Before(actionName) <= 0f;
		public bool GetButtonUp(string actionName) => Now(actionName) <= 0f && Before(actionName) > 0f;
		public bool GetButtonDown(int actionId) => GetButtonDown(Name(actionId));
		public bool GetNegativeButton(string actionName) => Now(actionName) < 0f;
		public bool GetNegativeButtonDown(string actionName) => Now(actionName) < 0f && Before(actionName) >= 0f;
		public bool GetNegativeButtonUp(string actionName) => Now(actionName) >= 0f && Before(actionName) < 0f;
		public bool GetAnyButtonDown() { Sync(); return now.Any(p => p.Value > 0f && Get(before, p.Key) <= 0f); }

		public sealed class ControllerHelper
		{
			public int joystickCount => ReInput.controllers.joystickCount;
			public MapHelper maps { get; } = new MapHelper();
		}

		// The host's values are not tied to a device, so the maps have nothing to switch.
		public sealed class MapHelper
		{
			public void SetAllMapsEnabled(bool state, ControllerType controllerType) { }
			public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId, int layoutId) { }
			public void SetMapsEnabled(bool state, string categoryName) { }
		}
	}
}
