/*
 * Shows the final scores of the local and opponent players from NetworkManager when the menu
 * opens, then picks a result line.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuMultiplayerResult : Menu
{
	public Text labelLocalScore;
	public Text labelOpponentName;
	public Text labelOpponentScore;
	public Text labelResult;

	public override void Awake ()
	{
		base.Awake ();
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();
		ShowResult ();
	}

	private void ShowResult ()
	{
		int localScore = GameEngineSingleton<NetworkManager>.Instance.localPlayer.score.Value;
		labelLocalScore.text = localScore.ToString ();
		int opponentScore = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.score.Value;
		labelOpponentName.text = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.name + ":";
		labelOpponentScore.text = opponentScore.ToString ();

		// Compares the raw scores: a higher local score takes the local-win text, a lower one
		// names the opponent as winner, and equal scores take the draw text, so 3 against 5 shows
		// the opponent line.
		if (localScore > opponentScore) {
			labelResult.text = "你赢了!";
		} else if (localScore < opponentScore) {
			labelResult.text = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.name + " wins!";
		} else {
			labelResult.text = "平局!";
		}
	}
}
