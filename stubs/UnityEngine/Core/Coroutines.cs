// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double until;
		public WaitForSecondsRealtime(float time) { until = Time.unscaledD + time; }
		public override bool keepWaiting => Time.unscaledD < until - 1e-9;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int readyFrame;
		internal double resumeAt;
		internal bool done;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method = null)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);  // runs at once up to its first yield, as in Unity
			return co;
		}

		// Moves the coroutine on until it yields something to wait for, or ends.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
				co.wait = cur;
				co.readyFrame = Time.frameCount + 1;
				if (cur is WaitForSeconds w) co.resumeAt = Time.timeD + w.seconds;
				if (cur is WaitForEndOfFrame) co.readyFrame = PlayerLoop.inFrame ? Time.frameCount : Time.frameCount + 1;
				return;
			}
		}

		static void Finish(Coroutine co) { co.done = true; running.Remove(co); }

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.wait;
			if (Time.frameCount < co.readyFrame) return false;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (w)
			{
				case null: return true;
				case WaitForSeconds _: return Time.timeD >= co.resumeAt - 1e-9;
				case Coroutine c: return c.done;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case AsyncOperation op: return op.isDone;
			}
			// Any other object with keepWaiting or isDone (WWW-like) is polled; anything else waits one frame.
			var t = w.GetType();
			// Unity does not poll by reflection: a yielded object of a type it does not know only
			// waits one frame.
			var kw = t.GetProperty("keepWaiting", BindingFlags.Public | BindingFlags.Instance);
			if (kw != null && kw.PropertyType == typeof(bool)) return !(bool)kw.GetValue(w);
			var id = t.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
			if (id != null && id.PropertyType == typeof(bool)) return (bool)id.GetValue(w);
			return true;
		}

		internal static void Step(bool endOfFrame)
		{
			foreach (var co in running.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				bool ready;
				try { ready = Ready(co, endOfFrame); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); continue; }
				if (ready) Advance(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, object key)
		{
			foreach (var co in running.ToArray())
				if (co.owner == (object)owner && (key == null || co == key || co.routine == key || (key is string s && co.method == s))) Finish(co);
		}
		internal static void StopAll(MonoBehaviour owner) => Stop(owner, null);
		internal static void Reset() => running.Clear();
	}
}
