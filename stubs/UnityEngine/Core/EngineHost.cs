// Stand-in for the Unity engine: the host's handle on the engine (scenes, frames, input, placeholders, reset).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action setup) => SceneManager.setups[name] = setup;
		public static void Frame() => PlayerLoop.Frame();
		public static void Run(float seconds) { for (int i = 0, n = (int)Math.Round(seconds * 60.0); i < n; i++) Frame(); }

		public static void SetKey(KeyCode key, bool down) { if (down) Input.fedKeys.Add(key); else Input.fedKeys.Remove(key); }

		// Everything goes: objects (DontDestroyOnLoad ones too), scenes, time, input, PlayerPrefs cache, loaded resources.
		public static void Reset()
		{
			PlayerLoop.Reset();
			Coroutines.Reset(); Invokes.Reset(); Physics.Reset();
			SceneManager.Reset(); Resources.Reset(); PlayerPrefs.Reset();
			Time.Reset(); Input.Reset();
			QuitRequested = false;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static bool EngineContent(Type t) => typeof(Object).IsAssignableFrom(t) && t.Assembly == engine && ((t.Namespace ?? "").StartsWith("UnityEngine") || (t.Namespace ?? "").StartsWith("TMPro"));
		// Unity's serializer never leaves a field of a [Serializable] class (UnityEvent, RectOffset...) null.
		static bool Serialized(Type t) => t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type> { { typeof(Collider), typeof(BoxCollider) } };

		// Blank placeholders for the empty engine-content fields of the game's components in the tree (see the brief in README).
		public static void FillPlaceholders(GameObject root)
		{
			foreach (var g in root.Tree(true).ToList())
				foreach (var c in g.comps.ToList())
				{
					if (c.GetType().Assembly == engine) continue;
					for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
						foreach (var f in t.GetFields(Fields))
						{
							if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
							var ft = f.FieldType;
							var elem = Cloner.ElementType(ft);
							if (elem != null)
							{
								if (EngineContent(elem) && f.GetValue(c) == null) f.SetValue(c, ft.IsArray ? Array.CreateInstance(elem, 0) : Activator.CreateInstance(ft));
								continue;
							}
							if (Serialized(ft) && f.GetValue(c) == null) { f.SetValue(c, Activator.CreateInstance(ft, true)); continue; }
							if (!EngineContent(ft) || !Object.IsNull(f.GetValue(c) as Object)) continue;
							var v = Placeholder(ft, f.Name, g);
							if (v != null) f.SetValue(c, v);
						}
				}
		}

		static Object Placeholder(Type type, string name, GameObject owner)
		{
			if (concrete.TryGetValue(type, out var ct)) type = ct;
			if (type.IsAbstract) type = engine.GetTypes().Where(x => type.IsAssignableFrom(x) && !x.IsAbstract).OrderBy(x => x.FullName).FirstOrDefault();
			if (type == null) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var ns = type.Namespace ?? "";
				bool ui = owner.transform is RectTransform || type == typeof(RectTransform) || ns.StartsWith("UnityEngine.UI") || ns.StartsWith("TMPro") || ns.StartsWith("UnityEngine.EventSystems") || type.Name.StartsWith("Canvas");
				var child = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				child.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject)) return child;
				return typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
			}
			var asset = (Object)Cloner.New(type);
			asset.name = name;
			return asset;
		}
	}
}
