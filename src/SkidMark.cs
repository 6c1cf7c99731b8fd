using UnityEngine;

/// <summary>
/// Skid trail behind a rear wheel. The board sets shouldMark while the wheel slides; the trail is
/// drawn only then.
/// </summary>
public class SkidMark : MonoBehaviour
{
	public bool shouldMark = false;
	public TrailRenderer trail;

	void LateUpdate()
	{
		if (trail != null)
		{
			trail.gameObject.SetActive(shouldMark && !Game.playbackModeActive);
		}
	}
}
