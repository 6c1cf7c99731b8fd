using UnityEngine;

/// <summary>
/// Plays a flipbook flame from a grid texture and keeps it upright above ghostHead, after the head
/// has moved this frame.
/// </summary>
public class GhostFire : MonoBehaviour
{
	public int rowNumber;
	public int colNumber;
	public int colCount = 4;
	public int rowCount = 4;
	public int totalCells = 4;
	public int fps = 10;
	public Transform ghostHead;
	public Vector3 positionOffset;
	private Vector3 orgRotation;
	private Vector2 size;

	/// <summary>
	/// Scale is fixed once here, so colCount and rowCount changed after Awake do not resize the
	/// cell.
	/// </summary>
	private void Awake()
	{
		orgRotation = this.transform.rotation.eulerAngles;
		// Each cell covers 1/colCount of the width and 1/rowCount of the height; with 4x4 that is
		// 0.25 by 0.25 in UV space.
		float xPerc = 1f / colCount;
		float yPerc = 1f / rowCount;
		size = new Vector2(xPerc, yPerc);
		this.GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		// LateUpdate runs after movement and animation, so the flame follows the head's final pose
		// for the frame.
		SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, fps);
	}
	
	//colCount = number of columns in the texture
	//rowCount = number of rows in the texture
	//rowNumber = which row number to use
	//colNumber = which column number to use
	//totalCells = total number of cells of animation in the texture
	//fps = how fast the animation should be
	void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps)
	{
		//calculate index
        int index = (int)(Time.time * fps);
		//repeat when exhausting all cells
		index = index % totalCells;
		
		// Cells are read left to right, then top to bottom: with colCount 4, index 6 is column 2
		// of row 1.
		int colIndex = index % colCount;
		int rowIndex = index / colCount;
		
		// Calculate U and V offset
		//COLUMN offset
		float offsetUCalc = (colIndex + colNumber) * size.x;
		//Row Offset
		float offsetVCalc = 1.0f - size.y - (rowIndex + rowNumber) * size.y;
	
		//make new Vector2
		Vector2 offset = new Vector2(offsetUCalc, offsetVCalc);
		
		// Setting the offset through .material works on this renderer's own material instance, so
		// other flames keep their own frame.
		this.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
		//when putting this on the body, we need to stop it from rotating so that the flame flickers upwards
		this.transform.rotation = Quaternion.Euler(orgRotation);
		
		//only make the flames be positioned over the head if it is set
		if (ghostHead != null)
		{
			//to make it look like the flames are slightly above the head, we need to make a small positional offset.
			//we want the ghost to be the head's position, but slightly higher up (positive in the y axis) above it
			this.transform.position = ghostHead.position + (ghostHead.up * 0.5f) + positionOffset;
		}
	}
}
