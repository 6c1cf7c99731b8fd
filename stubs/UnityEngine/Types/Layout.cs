// Stand-in for the Unity engine: UI layout components (groups, LayoutElement, LayoutRebuilder, driven-property tracker); they keep their settings and move nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Flags]
	public enum DrivenTransformProperties
	{
		None = 0, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchorMinX = 256, AnchorMinY = 512,
		AnchorMaxX = 1024, AnchorMaxY = 2048, SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768
	}

	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}
}

namespace UnityEngine.UI
{
	public interface ILayoutController { }
	public interface ILayoutSelfController : ILayoutController { }

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutController
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public virtual void SetLayoutHorizontal() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected HorizontalLayoutGroup() { } }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected VerticalLayoutGroup() { } }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Axis { Horizontal, Vertical }
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		protected GridLayoutGroup() { }
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public Axis startAxis { get; set; }
		public Constraint constraint { get; set; }
		int count = 2;
		public int constraintCount { get { return count; } set { count = Math.Max(1, value); } }
	}

	public class LayoutElement : UIBehaviour
	{
		protected LayoutElement() { }
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
