/*
 * Draws the same trimmed line as its parent, between two circular UI elements. It replaces the
 * parent's mesh method, so base.OnPopulateMesh is never called and InitCorners is called directly
 * instead. It reuses the parent's from, to, positions and Width fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Line connection between two circular ui elements
/// </summary>
[ExecuteInEditMode]
public class GameEngineUILineConnectionForCircle : GameEngineUILineConnection {


	protected override void Awake() {
		base.Awake();
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		InitCorners();

		// The start is checked with active, while the end is checked with activeSelf.
		if (from == null || !from.gameObject.active || to == null || !to.gameObject.activeSelf) {
			vh.Clear();
			return;
		}
		
		Vector2 vecFrom = from.position;
		Vector2 vecTo = to.position;
		
		vecFrom = vecFrom * this.ScreenScale.x + this.BottomLeft;
		vecTo = vecTo * this.ScreenScale.x + this.BottomLeft;
		
		if (from.GetComponent<Image>() != null && to.GetComponent<Image>() != null) {
			float dist = (vecTo - vecFrom).magnitude;
			
			// For a circle filling its rect, half the smaller scaled side is the radius, so the
			// line begins on the circle's rim.
			float sizeFrom = Mathf.Min(from.GetComponent<Image>().rectTransform.rect.width * from.localScale.x, from.GetComponent<Image>().rectTransform.rect.height * from.localScale.y) * 0.5f;
			
			float distOffsetFrom = sizeFrom / dist;
			
			float sizeTo = Mathf.Min(to.GetComponent<Image>().rectTransform.rect.width * to.localScale.x, to.GetComponent<Image>().rectTransform.rect.height * to.localScale.y) * 0.5f;
			
			float distOffsetTo = sizeTo / dist;
			
			// For example, radii 20 and 40 at distance 200 give fractions 0.1 and 0.2, leaving a
			// 140-unit line between the rims.
			positions[0] = Vector2.Lerp(vecFrom, vecTo, distOffsetFrom);
			positions[1] = Vector2.Lerp(vecTo, vecFrom, distOffsetTo);
			
		} else {
			
			positions[0] = vecFrom;
			positions[1] = vecTo;
			
		}

		GameEngineUIVertexHelper.DrawLine (vh, positions, Width, color);
	}

}
