// Stand-in for the Unity engine: GameObject (name, tag, layer, active state, components, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeFlag = true, dontDestroy;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			var t = new Transform();
			t.go = this;
			comps.Add(t);
			PlayerLoop.Register(this);
			foreach (var c in components) AddComponent(c);
		}

		public Transform transform => (Transform)comps[0];
		public GameObject gameObject => this;
		public bool activeSelf => activeFlag;
		public bool activeInHierarchy
		{
			get
			{
				for (var t = transform; t != null; t = t.parent) if (!t.go.activeFlag) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) PlayerLoop.ActiveChanged(this, !was);
		}
		/// <summary>
		/// Compares strings only; Unity also logs an error when the tag is not defined in its tag
		/// list.
		/// </summary>
		public bool CompareTag(string tag) => this.tag == tag;

		public Component AddComponent(Type type) => PlayerLoop.AddComponent(this, type);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c));
		public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default(T); }
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

		// Depth first over the tree; inactive objects count only when includeInactive.
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in transform.children.ToArray())
				foreach (var g in child.go.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
		IEnumerable<GameObject> Ancestors() { for (var t = transform; t != null; t = t.parent) yield return t.go; }
		/// <summary>
		/// Every ancestor is searched, active or not, while Unity's overload without
		/// includeInactive returns components only from active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() => Ancestors().SelectMany(g => g.comps.OfType<T>()).FirstOrDefault();
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				bool rootOnly = name.StartsWith("/");
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var g in PlayerLoop.Live())
				{
					if (g.name != parts[0] || !g.activeInHierarchy || (rootOnly && g.transform.parent != null)) continue;
					var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return PlayerLoop.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) => PlayerLoop.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}
}
