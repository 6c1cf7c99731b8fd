/*
 * Single-player end screen. On open it shows the game's score, and under autoplay it schedules a
 * restart or a return to the menu after 2 to 7 seconds. Both exits play an exiting click and
 * detach the HUD callbacks and game delegates before a scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class MenuSummary : Menu 
{
	public Button buttonRestart, buttonBack;
	public Text labelWinner;

	public override void Start ()
	{
		base.Start ();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen ();

		labelWinner.text ="你的分数: "+ Global.global.game.score;
	}
		
	public override void OnMenuOpened()
	{
		base.OnMenuOpened ();

		if(GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			float timeoutDelay = UnityEngine.Random.Range (2f, 7f);
			// Random.Range(0, 100) returns 0 to 99, so values 0 to 49 (an even chance) go back to
			// the menu.
			if(UnityEngine.Random.Range(0,100)<50)
			{
				this.Invoke ("OnBackToMenuClicked", timeoutDelay);
			}
			else
			{
				this.Invoke ("OnRestartClicked", timeoutDelay);
			}
		}
	}

	public void OnRestartClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (isExiting: true);

		Global.global.hud.UnregisterCallbacks ();
		Global.global.game.RemoveDelegates ();

		// Restart reloads the active scene rather than the Menu scene.
		SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
	}

	public void OnBackToMenuClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (isExiting: true);

		StartCoroutine (coLoadMenu ());
	}



	/// <summary>
	/// The unload work runs one frame after the click.
	/// </summary>
	IEnumerator coLoadMenu()
	{
		yield return null;

		// The time scale is restored to 1 so the Menu scene starts with normal time.
		Time.timeScale = 1f;

		Global.global.hud.UnregisterCallbacks ();
		Global.global.game.RemoveDelegates ();

		SceneManager.LoadScene ("Menu");
	}
}
