using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layout group that fills its children into rows, left to right, wrapping when a row is full.
/// columnCount is the number of children in a full row, which keyboard and joypad navigation of
/// the list (GameEngineNavigatableContent) needs.
/// </summary>
public class GameEngineFlowLayoutGroup : LayoutGroup
{
	public Vector2 spacing = Vector2.zero;

	public int columnCount
	{
		get
		{
			RectTransform content = transform as RectTransform;
			float rowWidth = content != null ? content.rect.width - padding.left - padding.right : 0f;

			int columns = 0;
			float x = 0f;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf)
				{
					continue;
				}

				RectTransform childRect = child as RectTransform;
				float width = childRect != null ? childRect.rect.width : 0f;

				// The first child always starts a row.
				if (columns > 0 && x + width > rowWidth)
				{
					break;
				}

				x += width + spacing.x;
				columns++;
			}
			return columns;
		}
	}
}
