// Stand-in for the Unity engine: MonoBehaviour.Invoke/InvokeRepeating timers (scaled game time).
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Invokes
	{
		class Entry { public MonoBehaviour owner; public string name; public double due; public float rate; }
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			if (Messages.Find(owner.GetType(), name) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
			entries.Add(new Entry { owner = owner, name = name, due = Time.timeD + time, rate = rate });
		}
		internal static void Cancel(MonoBehaviour owner, string name) => entries.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name));

		internal static void Step()
		{
			foreach (var e in entries.ToArray())
			{
				if (!entries.Contains(e)) continue;
				if (e.owner.destroyed) { entries.Remove(e); continue; }
				if (Time.timeD < e.due - 1e-9 || !e.owner.gameObject.activeInHierarchy) continue;
				if (e.rate > 0f) e.due += e.rate; else entries.Remove(e);
				Messages.Call(e.owner, e.name);
			}
		}
		internal static void Reset() => entries.Clear();
	}
}
