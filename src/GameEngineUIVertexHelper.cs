using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Mesh helpers for the UI shapes.
/// </summary>
public static class GameEngineUIVertexHelper
{
	// A line through the points, one quad of the given width per segment.
	public static void DrawLine(VertexHelper vh, List<Vector2> points, float width, Color color)
	{
		for (int i = 0; i + 1 < points.Count; i++)
		{
			Vector2 from = points[i];
			Vector2 to = points[i + 1];
			Vector2 direction = (to - from).normalized;
			Vector2 offset = new Vector2(-direction.y, direction.x) * (width * 0.5f);

			int start = vh.currentVertCount;
			vh.AddVert(from - offset, color, new Vector2(0f, 0f));
			vh.AddVert(from + offset, color, new Vector2(0f, 1f));
			vh.AddVert(to + offset, color, new Vector2(1f, 1f));
			vh.AddVert(to - offset, color, new Vector2(1f, 0f));
			vh.AddTriangle(start, start + 1, start + 2);
			vh.AddTriangle(start + 2, start + 3, start);
		}
	}
}
