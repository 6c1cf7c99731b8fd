using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sign over a ramp showing the owner's best score on it in the owner's team colour.
/// </summary>
public class DominationScoreShield : MonoBehaviour
{
	public Text labelScore;
	public Image imageShield;

	public void UpdateScore(bool isLocal, int score)
	{
		GameProfile pp = GameEngineSingleton<GameProfile>.Instance;

		labelScore.text = score.ToString();
		imageShield.color = isLocal ? pp.colorDominationTeamLocal : pp.colorDominationTeamOpponent;
	}
}
