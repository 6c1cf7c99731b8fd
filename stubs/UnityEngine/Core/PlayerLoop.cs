// Stand-in for the Unity engine: the player loop (object registry, lifecycle messages, frames, destroys).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
		internal static List<GameObject> created;  // objects made while a scene setup or prefab build runs
		internal static int defer;                 // >0: Awake/OnEnable wait (scene setup, prefab build, cloning)
		internal static bool inFrame, quitPending;
		static GameObject prefabHolder;

		internal static void Register(GameObject go) { objects.Add(go); created?.Add(go); }
		internal static bool IsPrefab(GameObject go) => prefabHolder != null && go.transform.root == prefabHolder.transform;
		// Scene objects: alive and not a prefab asset.
		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && !IsPrefab(g)).ToList();
		internal static Transform PrefabHolder
		{
			get
			{
				if (prefabHolder == null) { prefabHolder = new GameObject("Resources (prefabs)"); prefabHolder.activeFlag = false; prefabHolder.dontDestroy = true; }
				return prefabHolder.transform;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var g in Live())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Object NewScriptable(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.destroyed) return null;
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in rc.types)
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			if (type == typeof(RectTransform))
			{
				if (go.transform is RectTransform rt0) return rt0;
				return ReplaceTransform(go);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.comps.Add(c);
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (defer == 0 && go.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		static RectTransform ReplaceTransform(GameObject go)
		{
			var old = go.transform;
			var rt = new RectTransform { go = go };
			rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
			rt.parentT = old.parentT;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			foreach (var ch in old.children) { ch.parentT = rt; rt.children.Add(ch); }
			old.destroyed = true;
			go.comps[0] = rt;
			return rt;
		}

		// Awake (once) and OnEnable for a behaviour whose object is active.
		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
			if (!mb.destroyed && mb.enabled && !mb.onEnableDone && mb.gameObject.activeInHierarchy) { mb.onEnableDone = true; Messages.Call(mb, "OnEnable"); }
		}
		static void Sleep(MonoBehaviour mb)
		{
			if (mb.onEnableDone) { mb.onEnableDone = false; Messages.Call(mb, "OnDisable"); }
		}
		// Wakes every behaviour of the active objects that has not had Awake yet (after a deferred build).
		internal static void WakeAll(IEnumerable<GameObject> gos)
		{
			foreach (var g in gos.ToList())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList()) if (!mb.destroyed) Wake(mb);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (var g in go.Tree(true).ToList())
			{
				// Objects of a running scene setup wake when it ends.
				if (nowActive && (!g.activeInHierarchy || (defer > 0 && created != null && created.Contains(g)))) continue;
				foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList())
				{
					if (mb.destroyed) continue;
					if (nowActive) Wake(mb);
					else { Sleep(mb); Coroutines.StopAll(mb); }
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.go == null || !mb.awoken || !mb.go.activeInHierarchy) return;
			if (mb.enabled) Wake(mb); else Sleep(mb);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			// Outside a frame, a zero delay destroys the object at once, while Unity's Destroy
			// always waits until the end of the current frame; inside a frame the object is queued
			// and goes only after LateUpdate and the coroutine steps.
			if (!inFrame && t <= 0f) { DestroyNow(obj); return; }
			destroyQueue.Add((obj, Time.timeD + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.go);
				foreach (var c in go.comps.ToArray().Reverse()) if (!(c is Transform)) DestroyComponent(c);
				go.transform.parentT?.children.Remove(go.transform);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform tr) DestroyNow(tr.go);
			else if (obj is Component c) { DestroyComponent(c); c.go.comps.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				Sleep(mb);
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
				behaviours.Remove(mb);
			}
			Physics.Forget(c);
			c.destroyed = true;
		}

		static IEnumerable<MonoBehaviour> Running() => behaviours.ToArray().Where(b => !b.destroyed && b.enabled && b.awoken && b.go.activeInHierarchy);

		static void CallAll(string message)
		{
			foreach (var mb in Running())
				if (mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy) Messages.Call(mb, message);
		}

		internal static void Frame()
		{
			inFrame = true;
			try
			{
				Time.Advance();
				Input.BeginFrame();
				// Start before the first Update; objects made by a Start get theirs in the same pass.
				for (bool any = true; any;)
				{
					any = false;
					foreach (var mb in Running())
						if (!mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy) { mb.started = true; any = true; Messages.Call(mb, "Start"); }
				}
				// FixedUpdate runs exactly once per frame here, followed by one physics step,
				// while Unity runs it zero or more times per frame on its fixed timestep.
				CallAll("FixedUpdate");
				Physics.Step();
				CallAll("Update");
				Coroutines.Step(false);
				Invokes.Step();
				CallAll("LateUpdate");
				Coroutines.Step(true);
				SceneManager.FrameEnd();
				foreach (var d in destroyQueue.ToList())
					if (d.due <= Time.timeD + 1e-9) { destroyQueue.Remove(d); DestroyNow(d.obj); }
				if (quitPending) DoQuit();
			}
			finally { inFrame = false; }
		}

		internal static void DoQuit()
		{
			quitPending = false;
			foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.awoken) Messages.Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		internal static void Reset()
		{
			foreach (var g in objects.ToList()) if (g.transform.parentT == null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear();
			created = null; defer = 0; inFrame = false; quitPending = false; prefabHolder = null;
		}
	}
}
