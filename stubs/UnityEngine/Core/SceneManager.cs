// Stand-in for the Unity engine: scenes (UnityEngine.SceneManagement), built by setups that the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> setups = new Dictionary<string, Action>();
		static readonly List<(AsyncOperation op, string name, int frame)> asyncLoads = new List<(AsyncOperation, string, int)>();
		static string active = "", pending;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => new Scene(active);

		// Inside a frame the load happens at the frame's end, outside it at once.
		public static void LoadScene(string sceneName)
		{
			if (PlayerLoop.inFrame) pending = sceneName; else Load(sceneName);
		}
		// Completes on a later frame once allowSceneActivation is true (progress stops at 0.9 before).
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			asyncLoads.Add((op, sceneName, Time.frameCount));
			return op;
		}

		internal static void FrameEnd()
		{
			foreach (var a in asyncLoads.ToList())
			{
				if (a.frame >= Time.frameCount) continue;
				a.op.progress = 0.9f;
				if (!a.op.allowSceneActivation) continue;
				asyncLoads.Remove(a);
				Load(a.name);
				a.op.progress = 1f;
				a.op.isDone = true;
			}
			if (pending != null) { var n = pending; pending = null; Load(n); }
		}

		static void Load(string sceneName)
		{
			if (!setups.TryGetValue(sceneName, out var setup)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered."); return; }
			foreach (var g in PlayerLoop.objects.ToList())
				if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) PlayerLoop.DestroyNow(g);
			active = sceneName;
			Time.levelStart = Time.timeD;
			// Like a scene file: objects get their fields first (setup, placeholders), then Awake/OnEnable.
			var made = PlayerLoop.created = new List<GameObject>();
			PlayerLoop.defer++;
			try
			{
				try { setup(); } catch (Exception ex) { Debug.LogException(ex); }
				foreach (var root in made.Where(g => !g.destroyed && !PlayerLoop.IsPrefab(g)).Select(g => g.transform.root.gameObject).Distinct().ToList())
					EngineHost.FillPlaceholders(root);
			}
			finally { PlayerLoop.defer--; PlayerLoop.created = null; }
			PlayerLoop.WakeAll(made);
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Reset() { setups.Clear(); asyncLoads.Clear(); active = ""; pending = null; sceneLoaded = null; }
	}
}
