// Stand-in for the Unity engine: Resources, read from <AppContext.BaseDirectory>/Resources/<name>.json (copied from src/Resources).
//
// Load<TextAsset>(name): the file's text. Load<T : ScriptableObject>(name): the file is one object of T's fields (shape as below).
// Anything else: the file is a prefab, built once per name as an inactive asset (no Awake/Update; Instantiate gives a live copy):
//   { "ComponentType": { "field": value, ... }, ...,
//     "active": true, "tag": "Untagged", "layer": 0,          (optional; these are the defaults)
//     "children": { "ChildName": { ...same shape... }, ... } }
// ComponentType is a class name, short or full, from any loaded assembly (the game's class wins on a short-name clash).
// "Transform" / "RectTransform" set the transform's properties (RectTransform makes it a UI rectangle).
// A key names a field (any access level, base classes too) or else a settable property. Values:
//   numbers, strings, booleans; enums by name or number; arrays for T[] and List<T>;
//   Vector2/3/4, Quaternion, Color, Rect... as [x, y, z(, w)] (a constructor of that many numbers) or {"x": .., "y": ..};
//   [Serializable] classes as objects of their fields;
//   ScriptableObject fields inline: {"$type": "LevelDefinition", "$id": "lvl1", ...fields} ($type may be left out when the
//   field's type is concrete; $id becomes the asset's name), {"$ref": "lvl1"} for the same object again (ids scoped to
//   one file), or "name" for the ScriptableObject file Resources/name.json;
//   GameObject/Component fields: "./Child/Path" (that object of this prefab; "." is the root) or "Name" (the Resources
//   prefab of that name); other engine assets (Sprite, AudioClip, Material...): "name" gives a blank one of that name.
// Engine-content fields left empty get blank placeholders (EngineHost.FillPlaceholders). A missing file answers null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<(string, Type), Type> types = new Dictionary<(string, Type), Type>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			var type = systemTypeInstance ?? typeof(Object);
			Type kind = typeof(TextAsset).IsAssignableFrom(type) ? typeof(TextAsset)
				: typeof(ScriptableObject).IsAssignableFrom(type) ? type
				: type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object) ? typeof(GameObject) : null;
			if (kind == null) return null;
			if (!cache.TryGetValue((path, kind), out var asset) || asset == null)
			{
				var text = File.ReadAllText(file);
				if (kind == typeof(TextAsset)) asset = new TextAsset(text) { name = Path.GetFileName(path) };
				else
				{
					JToken json;
					try { json = JToken.Parse(text); } catch (Newtonsoft.Json.JsonException) { json = null; }
					if (!(json is JObject jo)) asset = type == typeof(Object) ? new TextAsset(text) { name = Path.GetFileName(path) } : null;
					else asset = kind == typeof(GameObject) ? BuildPrefab(jo, Path.GetFileName(path)) : (Object)new Builder(null).Scriptable(jo, kind, Path.GetFileName(path));
				}
				cache[(path, kind)] = asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
		internal static void Reset() => cache.Clear();

		static GameObject BuildPrefab(JObject jo, string name)
		{
			var holder = PlayerLoop.PrefabHolder;
			var b = new Builder(null);
			var root = b.Node(jo, name, holder);
			b.root = root;
			b.Apply();
			EngineHost.FillPlaceholders(root);
			return root;
		}

		// A type by short or full name (the game's classes first), optionally derived from a base.
		internal static Type FindType(string name, Type baseType = null)
		{
			if (types.TryGetValue((name, baseType), out var t)) return t;
			var all = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft") && !a.FullName.StartsWith("Newtonsoft"))
				.OrderBy(a => a == typeof(Object).Assembly ? 1 : 0)
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.Where(x => baseType == null || baseType.IsAssignableFrom(x)).ToList();
			t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
			return types[(name, baseType)] = t;
		}

		class Builder
		{
			internal GameObject root;
			readonly Dictionary<string, object> ids = new Dictionary<string, object>();
			readonly List<(object target, JObject data)> fills = new List<(object, JObject)>();
			internal Builder(GameObject root) { this.root = root; }

			internal GameObject Node(JObject jo, string name, Transform parent)
			{
				var go = new GameObject(name);
				go.transform.SetParent(parent, false);
				if (jo["RectTransform"] != null) go.AddComponent(typeof(RectTransform));
				foreach (var p in jo.Properties())
				{
					switch (p.Name)
					{
						case "children": continue;
						case "active": go.activeFlag = (bool)p.Value; continue;
						case "tag": go.tag = (string)p.Value; continue;
						case "layer": go.layer = (int)p.Value; continue;
					}
					var type = p.Name == "Transform" || p.Name == "RectTransform" ? typeof(Transform) : FindType(p.Name, typeof(Component));
					if (type == null) { Debug.LogWarning("Resources: no component type " + p.Name + " (in " + name + ")"); continue; }
					var c = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
					if (p.Value is JObject data) fills.Add((c, data));
				}
				if (jo["children"] is JObject children)
					foreach (var ch in children.Properties()) Node((JObject)ch.Value, ch.Name, go.transform);
				return go;
			}

			internal void Apply() { foreach (var f in fills) Fill(f.target, f.data); }

			internal ScriptableObject Scriptable(JObject jo, Type type, string name)
			{
				if (jo["$ref"] != null) return ids.TryGetValue((string)jo["$ref"], out var r) ? (ScriptableObject)r : null;
				if (jo["$type"] != null) type = FindType((string)jo["$type"], typeof(ScriptableObject)) ?? type;
				if (type.IsAbstract) { Debug.LogWarning("Resources: abstract " + type.Name + " needs a $type"); return null; }
				var so = (ScriptableObject)Cloner.New(type);
				so.name = (string)jo["$id"] ?? name ?? "";
				if (jo["$id"] != null) ids[(string)jo["$id"]] = so;
				Fill(so, jo);
				Messages.Call(so, "Awake");
				Messages.Call(so, "OnEnable");
				return so;
			}

			void Fill(object target, JObject jo)
			{
				foreach (var p in jo.Properties())
				{
					if (p.Name.StartsWith("$")) continue;
					FieldInfo field = null; PropertyInfo prop = null;
					for (var t = target.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(p.Name, Members);
					for (var t = target.GetType(); t != null && field == null && prop == null; t = t.BaseType) { prop = t.GetProperty(p.Name, Members); if (prop != null && !prop.CanWrite) prop = null; }
					if (field == null && prop == null) { Debug.LogWarning("Resources: " + target.GetType().Name + " has no field " + p.Name); continue; }
					var type = field?.FieldType ?? prop.PropertyType;
					try
					{
						var v = Convert(p.Value, type);
						if (field != null) field.SetValue(target, v); else prop.SetValue(target, v);
					}
					catch (Exception ex) when (!(ex is OutOfMemoryException)) { Debug.LogWarning("Resources: " + target.GetType().Name + "." + p.Name + ": " + ex.Message); }
				}
			}

			object Convert(JToken tok, Type type)
			{
				if (tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
				if (type == typeof(string)) return tok.Type == JTokenType.String ? (string)tok : tok.ToString(Newtonsoft.Json.Formatting.None);
				if (type.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok) : Enum.ToObject(type, (long)tok);
				if (type.IsPrimitive || type == typeof(decimal)) return tok.ToObject(type);
				if (typeof(ScriptableObject).IsAssignableFrom(type))
					return tok is JObject so ? Scriptable(so, type, null) : Load((string)tok, type);
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					var s = (string)tok;
					GameObject go;
					if (s == "." || s.StartsWith("./")) go = s == "." ? root : root.transform.Find(s.Substring(2))?.gameObject;
					else go = Load(s, typeof(GameObject)) as GameObject;
					if (go == null) { Debug.LogWarning("Resources: no object " + s); return null; }
					return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)go.GetComponent(type);
				}
				if (typeof(Object).IsAssignableFrom(type))
				{
					var asset = (Object)Cloner.New(type);
					if (tok is JObject ao) Fill(asset, ao); else asset.name = (string)tok;
					return asset;
				}
				var elem = Cloner.ElementType(type);
				if (elem != null && tok is JArray ja)
				{
					var items = ja.Select(x => Convert(x, elem)).ToList();
					if (type.IsArray) { var a = Array.CreateInstance(elem, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
					var l = (IList)Activator.CreateInstance(type);
					foreach (var x in items) l.Add(x);
					return l;
				}
				if (type.IsValueType && tok is JArray nums)
				{
					var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == nums.Count && c.GetParameters().All(pp => pp.ParameterType.IsPrimitive));
					if (ctor != null) return ctor.Invoke(ctor.GetParameters().Select((pp, i) => nums[i].ToObject(pp.ParameterType)).ToArray());
				}
				if (tok is JObject obj && (type.IsValueType || type.IsClass))
				{
					var target = type.IsValueType ? Activator.CreateInstance(type) : Cloner.New(type);
					Fill(target, obj);
					return target;
				}
				return tok.ToObject(type);
			}
		}
	}
}
