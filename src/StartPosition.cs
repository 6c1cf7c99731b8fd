using UnityEngine;

/// <summary>
/// Where a skater starts. The index selects the level's start (or the tutorial step); the second
/// player of an online match takes the one marked secondPlayer.
/// </summary>
public class StartPosition : MonoBehaviour
{
	public int startPositionIndex = 0;
	public bool secondPlayer = false;

	public Vector3 position
	{
		get
		{
			return transform.position;
		}
	}

	/// <summary>
	/// Heading in degrees around the up axis, as the board's rot3d takes it.
	/// </summary>
	public float rotation
	{
		get
		{
			return transform.rotation.eulerAngles.y;
		}
	}
}
