using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the UI graphics that draw shapes between other UI elements. InitCorners works out how
/// a world position maps into this graphic's mesh: local = world * ScreenScale.x + BottomLeft.
/// </summary>
public class GameEngineUIShape : MaskableGraphic
{
	protected Vector2 ScreenScale = Vector2.one;
	protected Vector2 BottomLeft = Vector2.zero;

	private Vector3[] corners = new Vector3[4];

	protected override void Awake()
	{
		base.Awake();
		InitCorners();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		InitCorners();
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
		InitCorners();
	}

	protected void InitCorners()
	{
		RectTransform rect = rectTransform;
		if (rect == null)
		{
			return;
		}

		Vector3 scale = rect.lossyScale;
		ScreenScale = new Vector2(scale.x != 0f ? 1f / scale.x : 1f, scale.y != 0f ? 1f / scale.y : 1f);

		// corners[0] is the world bottom left of the rect, rect.min the same point in local space.
		rect.GetWorldCorners(corners);
		BottomLeft = rect.rect.min - new Vector2(corners[0].x * ScreenScale.x, corners[0].y * ScreenScale.y);
	}
}
