/*
 * Draws a straight line between two RectTransforms, rebuilt each frame. OnPopulateMesh maps both
 * world positions through ScreenScale.x and BottomLeft from the base shape, then, when both ends
 * carry an Image, pulls each end toward the other so the line starts at each element's edge.
 * OnEnable must run first to create the two-slot positions list that OnPopulateMesh overwrites.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Line Connection that connects two ui elements by drawing a line between them
/// </summary>
[ExecuteInEditMode]
public class GameEngineUILineConnection : GameEngineUIShape {

	public RectTransform from;
	public RectTransform to; 
	protected List<Vector2> positions;
	public float Width = 3f;

	protected override void Awake() {
		base.Awake();
	}
	
	protected override void OnEnable () {
		base.OnEnable ();
		// Two slots are needed because OnPopulateMesh writes index 0 and 1 rather than adding.
		positions = new List<Vector2> ();
		positions.Add (Vector2.zero);
		positions.Add (Vector2.zero);
	}
	
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		base.OnPopulateMesh(vh);

		// A missing or inactive endpoint empties the mesh, so nothing is drawn.
		if (from == null || !from.gameObject.active || to == null || !to.gameObject.active) {
			vh.Clear();
			return;
		}
		
		Vector2 vecFrom = from.position;
		Vector2 vecTo = to.position;
		
		// Only the x scale is applied, to both axes.
		vecFrom = vecFrom * this.ScreenScale.x + this.BottomLeft;
		vecTo = vecTo * this.ScreenScale.x + this.BottomLeft;
		
		if (from.GetComponent<Image>() != null && to.GetComponent<Image>() != null) {
			float dist = (vecTo - vecFrom).magnitude;

			// Half the smaller scaled side, e.g. a 100x60 image at scale 1 gives 30.
			float sizeFrom = Mathf.Min(from.GetComponent<Image>().rectTransform.rect.width * from.localScale.x, from.GetComponent<Image>().rectTransform.rect.height * from.localScale.y) * 0.5f;

			// Fraction of the segment to trim, e.g. 30 over a distance of 200 gives 0.15, so the
			// Lerp moves the start 30 units toward the other end.
			float distOffsetFrom = sizeFrom / dist;

			float sizeTo = Mathf.Min(to.GetComponent<Image>().rectTransform.rect.width * to.localScale.x, to.GetComponent<Image>().rectTransform.rect.height * to.localScale.y) * 0.5f;
			
			float distOffsetTo = sizeTo / dist;

			positions[0] = Vector2.Lerp(vecFrom, vecTo, distOffsetFrom);
			positions[1] = Vector2.Lerp(vecTo, vecFrom, distOffsetTo);

		} else {
		
			positions[0] = vecFrom;
			positions[1] = vecTo;

		}

		GameEngineUIVertexHelper.DrawLine (vh, positions, Width, color);
	}

	/// <summary>
	/// Marking vertices dirty every frame makes the line follow endpoints that move.
	/// </summary>
	public void Update() {
		SetVerticesDirty();
	}

}
