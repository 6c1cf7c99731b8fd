// Stand-in for the Unity engine: RectTransform (UI layout rectangle, simplified: no layout driving).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);

		internal RectTransform() { }

		// The parent's rectangle; a root rectangle stretches over the screen.
		Rect ParentRect => parentT is RectTransform p ? p.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
		Vector2 AnchorRef
		{
			get
			{
				var pr = ParentRect;
				return new Vector2(pr.x + pr.width * Mathf.Lerp(aMin.x, aMax.x, piv.x), pr.y + pr.height * Mathf.Lerp(aMin.y, aMax.y, piv.y));
			}
		}
		// A root canvas covers the screen.
		public Rect rect
		{
			get
			{
				// Any root object with a Canvas gets the screen rectangle here, whatever its
				// render mode, while in Unity a World Space canvas keeps its own size.
				if (!(parentT is RectTransform) && go != null && go.GetComponent<Canvas>() != null) return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
				var pr = ParentRect;
				float w = size.x + pr.width * (aMax.x - aMin.x), h = size.y + pr.height * (aMax.y - aMin.y);
				return new Rect(-piv.x * w, -piv.y * h, w, h);
			}
		}
		public Vector2 anchoredPosition
		{
			get { var lp = localPosition; var r = AnchorRef; return new Vector2(lp.x - r.x, lp.y - r.y); }
			set { var r = AnchorRef; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
		}
		// Changing anchors, pivot or size keeps anchoredPosition, as in Unity.
		void Keep(System.Action change) { var ap = anchoredPosition; change(); anchoredPosition = ap; }
		public Vector2 anchorMin { get { return aMin; } set { Keep(() => aMin = value); } }
		public Vector2 anchorMax { get { return aMax; } set { Keep(() => aMax = value); } }
		public Vector2 pivot { get { return piv; } set { Keep(() => piv = value); } }
		public Vector2 sizeDelta { get { return size; } set { Keep(() => size = value); } }
		public Vector2 offsetMin
		{
			get { var a = anchoredPosition; return new Vector2(a.x - size.x * piv.x, a.y - size.y * piv.y); }
			set
			{
				var o = offsetMin; float dx = value.x - o.x, dy = value.y - o.y;
				var a = anchoredPosition;
				sizeDelta = new Vector2(size.x - dx, size.y - dy);
				anchoredPosition = new Vector2(a.x + dx * (1 - piv.x), a.y + dy * (1 - piv.y));
			}
		}
		public Vector2 offsetMax
		{
			get { var a = anchoredPosition; return new Vector2(a.x + size.x * (1 - piv.x), a.y + size.y * (1 - piv.y)); }
			set
			{
				var o = offsetMax; float dx = value.x - o.x, dy = value.y - o.y;
				var a = anchoredPosition;
				sizeDelta = new Vector2(size.x + dx, size.y + dy);
				anchoredPosition = new Vector2(a.x + dx * piv.x, a.y + dy * piv.y);
			}
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float s)
		{
			var pr = ParentRect;
			if (axis == Axis.Horizontal) sizeDelta = new Vector2(s - pr.width * (aMax.x - aMin.x), size.y);
			else sizeDelta = new Vector2(size.x, s - pr.height * (aMax.y - aMin.y));
		}
		/// <summary>
		/// A null or short array throws here, while Unity logs an error and fills nothing.
		/// </summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}
	}
}
