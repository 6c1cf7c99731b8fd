/*
 * Multiplayer end screen. On open the back button is hidden, and it reappears after 4 seconds;
 * under autoplay it is pressed after 2 to 7 seconds. Leaving waits a frame, resets Time.timeScale,
 * detaches the HUD and game callbacks, and then asks the game synchronizer to leave the game
 * instead of loading a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class MenuSummaryMultiplayer : Menu 
{
	public Button buttonBack;
	public Text labelWinner;

	public override void Start ()
	{
		base.Start ();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen ();

		buttonBack.gameObject.SetActive (false);
		// Invoke finds the method by its name, so renaming ShowBackToMenuButton stops the button
		// from coming back.
		this.Invoke ("ShowBackToMenuButton", 4f);
	}

	public void ShowBackToMenuButton()
	{
		buttonBack.gameObject.SetActive (true);
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened ();

		if(GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			float timeoutDelay = UnityEngine.Random.Range (2f, 7f);
			this.Invoke ("OnBackToMenuClicked", timeoutDelay);
		}
	}

	public void OnBackToMenuClicked()
	{
		if(GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			Debug.Log ("MenuSummaryMultiplayer::OnBackToMenuClicked");
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click (isExiting: true);

		StartCoroutine (coLoadMenu ());
	}



	IEnumerator coLoadMenu()
	{
		yield return null;

		Time.timeScale = 1f;

		Global.global.hud.UnregisterCallbacks ();
		Global.global.game.RemoveDelegates ();

		Global.global.gameSynchronizer.LeaveGame (1f, false);
	}
}
