// Stand-in for the Unity engine: UI Selectable, Button, InputField, ScrollRect with Navigation and ColorBlock (state only, no drawing).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }
		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }
		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = Color.white, highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
			pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f), disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
			colorMultiplier = 1f, fadeDuration = 0.1f
		};
	}

	public class Selectable : UIBehaviour, IMoveHandler, ISelectHandler, IDeselectHandler
	{
		public static List<Selectable> allSelectables { get; } = new List<Selectable>();

		protected Selectable() { }
		public bool interactable { get; set; } = true;
		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		// Interactable unless a CanvasGroup above says otherwise (up to one that ignores its parents).
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (var t = transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled && !g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}

		// The best enabled, interactable selectable whose position lies in the given direction.
		public Selectable FindSelectable(Vector3 dir)
		{
			// Unity measures from the point on this control's rectangle edge that faces dir to the
			// centre of each candidate's rectangle. Here both ends are transform positions
			// (pivots), so controls with off-centre pivots or large rectangles can get a different
			// neighbour than in Unity.
			dir = dir.normalized;
			Vector3 pos = transform.position;
			float best = float.NegativeInfinity; Selectable found = null;
			foreach (var sel in allSelectables)
			{
				if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
				var v = sel.transform.position - pos;
				float dot = Vector3.Dot(dir, v);
				if (dot <= 0) continue;
				float score = dot / v.sqrMagnitude;
				if (score > best) { best = score; found = sel; }
			}
			return found;
		}
		public virtual Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnLeft : (navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
		public virtual Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnRight : (navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
		public virtual Selectable FindSelectableOnUp() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnUp : (navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
		public virtual Selectable FindSelectableOnDown() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnDown : (navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;

		public virtual void OnMove(AxisEventData eventData)
		{
			Selectable next = null;
			switch (eventData.moveDir)
			{
				case MoveDirection.Left: next = FindSelectableOnLeft(); break;
				case MoveDirection.Right: next = FindSelectableOnRight(); break;
				case MoveDirection.Up: next = FindSelectableOnUp(); break;
				case MoveDirection.Down: next = FindSelectableOnDown(); break;
			}
			if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
		}
		/// <summary>
		/// These are empty here; in Unity, selecting and deselecting also switch the control's
		/// selection state and run its colour transition.
		/// </summary>
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }

		protected override void OnEnable() { if (!allSelectables.Contains(this)) allSelectables.Add(this); }
		protected override void OnDisable() { allSelectables.Remove(this); }
	}

	/// <summary>
	/// Only a submit event presses this button here, whereas Unity's Button also handles pointer
	/// clicks.
	/// </summary>
	public class Button : Selectable, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		protected Button() { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		protected InputField() { }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		string t = "";
		public string text
		{
			get { return t; }
			// The value is kept as given, apart from null becoming empty. Unity's setter also
			// strips line breaks in single-line fields and applies characterLimit and character
			// validation before raising onValueChanged.
			set { value = value ?? ""; if (t == value) return; t = value; onValueChanged.Invoke(t); }
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		protected ScrollRect() { }
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		// The normalized position is where the content stands in the view (viewport or this rectangle),
		// per axis: 0 shows its start, 1 its end; setting it moves the content.
		public Vector2 normalizedPosition
		{
			get { return new Vector2(Normalized(0), Normalized(1)); }
			set { Normalize(0, value.x); Normalize(1, value.y); }
		}
		Rect View => (viewport != null ? viewport : (RectTransform)transform).rect;
		float Normalized(int axis)
		{
			if (content == null) return 0f;
			Rect view = View, c = content.rect;
			float hidden = c.size[axis] - view.size[axis], min = content.localPosition[axis] + c.min[axis];
			return hidden <= 0f ? (view.min[axis] > min ? 1f : 0f) : (view.min[axis] - min) / hidden;
		}
		void Normalize(int axis, float value)
		{
			if (content == null) return;
			Rect view = View, c = content.rect;
			Vector3 p = content.localPosition;
			p[axis] = view.min[axis] - value * (c.size[axis] - view.size[axis]) - c.min[axis];
			// Unity also sets the scroll velocity on this axis to zero when it moves the content;
			// here velocity keeps its value.
			content.localPosition = p;
		}
		public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition = new Vector2(value, normalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition = new Vector2(normalizedPosition.x, value); } }

		// A scroll view always has its Viewport and Content children in a scene: a blank one gets them here.
		protected override void Awake()
		{
			if (viewport == null && content == null) viewport = NewChild("Viewport", transform);
			if (content == null) content = NewChild("Content", viewport != null ? (Transform)viewport : transform);
		}
		static RectTransform NewChild(string name, Transform parent)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return (RectTransform)go.transform;
		}
	}
}
