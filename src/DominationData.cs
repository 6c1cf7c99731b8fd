using UnityEngine;

/// <summary>
/// Take-over state of one ramp: who owns it and the best trick score each player made on it.
/// </summary>
public class DominationData : MonoBehaviour
{
	public bool isLocalOwner = false;
	public bool isOpponentOwner = false;
	public int rampScore = 0;
	public int rampScoreOpponent = 0;
	public DominationScoreShield scoreShield;
}
