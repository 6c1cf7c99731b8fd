// Stand-in for the Unity engine: UI graphics (Graphic, Text, Image, VertexHelper) and Canvas/CanvasGroup; they keep state and draw nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
		/// <summary>
		/// This does nothing here; in Unity it rebuilds the layout and meshes of every canvas.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		float a = 1f;
		public float alpha { get { return a; } set { a = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		protected Graphic() { }
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public virtual void SetVerticesDirty() { }
		/// <summary>
		/// This only clears the helper here, whereas Unity's Graphic fills a coloured quad covering
		/// its rectangle.
		/// </summary>
		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
	}

	public class MaskableGraphic : Graphic
	{
		protected MaskableGraphic() { }
	}

	public class Text : MaskableGraphic
	{
		protected Text() { }
		string t = "";
		public virtual string text { get { return t; } set { t = value ?? ""; } }
		public int fontSize { get; set; } = 14;
	}

	public class Image : MaskableGraphic
	{
		protected Image() { }
		public Sprite sprite { get; set; }
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
	}

	// Collects the vertices a graphic would draw; nothing reads them.
	public class VertexHelper
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();
		public int currentVertCount => verts.Count;
		public void Clear() { verts.Clear(); indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
		public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
	}
}
