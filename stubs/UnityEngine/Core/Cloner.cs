// Stand-in for the Unity engine: Instantiate's copy (a GameObject tree with its internal references remapped, copied as Unity serialization would).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly object Skip = new object();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.Copy();
				CopyFields(original, copy, new Dictionary<object, object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			PlayerLoop.defer++;
			GameObject root;
			try
			{
				root = Build(srcGo, map, made);
				root.name = srcGo.name + "(Clone)";
				foreach (var kv in map.ToList())
					if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map, 0);
				var st = srcGo.transform;
				if (pos.HasValue) { root.transform.SetParent(parent, false); root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
				else if (parent != null && !worldSpace) root.transform.SetParent(parent, false);
				else { root.transform.SetParent(parent, false); root.transform.position = st.position; root.transform.rotation = st.rotation; }
			}
			finally { PlayerLoop.defer--; }
			PlayerLoop.WakeAll(made);  // Awake/OnEnable before Instantiate returns, as in Unity (even inside a scene setup)
			return original is GameObject ? root : (Object)map[original];
		}

		// Objects and components first, without Awake; the fields are copied once every counterpart exists.
		static GameObject Build(GameObject src, Dictionary<object, object> map, List<GameObject> made)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeFlag = src.activeFlag;
			made.Add(go);
			map[src] = go;
			if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			map[src.transform] = go.transform;
			CopyFields(src.transform, go.transform, map, 0, typeof(Component));
			foreach (var c in src.comps.Skip(1).ToList())
			{
				var nc = go.AddComponent(c.GetType());
				map[c] = nc;
				if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
			}
			foreach (var child in src.transform.children.ToList())
			{
				var cgo = Build(child.go, map, made);
				cgo.transform.parentT = go.transform;
				go.transform.children.Add(cgo.transform);
			}
			return go;
		}

		static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

		// Engine classes keep all their state; the game's classes only their serialized fields (public or [SerializeField]).
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, Type stopAt = null)
		{
			for (var t = src.GetType(); t != null && t != typeof(object) && t != stopAt && !IsCore(t); t = t.BaseType)
			{
				bool engineSide = t.Assembly == engine;
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || (t == typeof(Transform) && (f.Name == "parentT" || f.Name == "children"))) continue;
					if (!engineSide && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					var v = CopyValue(f.GetValue(src), map, depth, engineSide);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static bool IsDelegate(Type t) => typeof(Delegate).IsAssignableFrom(t);
		// T of a T[] or List<T> (what Unity serializes as a list); else null.
		internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		static bool PlainClass(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !IsDelegate(t) && !typeof(Object).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
		static bool Serializable(Type t)
		{
			// Any struct passes here and is copied whole, every field included; Unity serializes
			// only its own value types and structs marked [Serializable], with just their
			// serializable fields.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			var e = ElementType(t);
			if (e != null) return ElementType(e) == null && Serializable(e);
			return PlainClass(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth, bool engineSide)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			// Structs are not walked, so a struct holding a reference to an object of the cloned
			// tree still points at the source's object, where Unity would remap it to the copy's
			// counterpart.
			if (t.IsValueType || v is string) return v;
			// A UnityEvent's listeners on an object's method (what the inspector wires) go to the copy's counterpart.
			if (v is List<Delegate> calls) return calls.Where(d => d.Target is Object).Select(d => Delegate.CreateDelegate(d.GetType(), CopyValue(d.Target, map, depth, engineSide), d.Method)).ToList();
			if (v is Delegate || (ElementType(t) != null && IsDelegate(ElementType(t)))) return Skip;
			if (depth > 10) return null;
			if (v is Array arr)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, engineSide), i);
				return na;
			}
			if (v is IList list && t.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in list) nl.Add(CopyValue(x, map, depth + 1, engineSide));
				return nl;
			}
			if (v is IDictionary dict && engineSide)
			{
				var nd = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry de in dict) nd[de.Key] = CopyValue(de.Value, map, depth + 1, engineSide);
				return nd;
			}
			if (PlainClass(t))
			{
				var n = New(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return engineSide ? v : Skip;
		}

		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}
	}
}
