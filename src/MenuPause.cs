/*
 * Pause menu shown during a game. On open it relabels the back button for multiplayer: it reads
 * leave when the match is already over or the opponent is gone, and give up otherwise. It then
 * fills the twelve trick labels from GameProfile, greys the locked tricks and disables the HUD
 * pause button; closing re-enables that button and then resumes the game. In multiplayer, back
 * records a MultiplayerResult and leaves through the game synchronizer. In single player it loads
 * the Menu scene one frame later, and restart reloads the active scene. When autoplay is active,
 * Update randomly triggers back, resume or a network disconnect.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuPause : Menu
{
	public override void Start()
	{
		base.Start();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		NetworkManager instance = GameEngineSingleton<NetworkManager>.Instance;
		// The hint starts hidden, and only the multiplayer give-up case turns it back on.
		this.labelAbortHint.gameObject.SetActive(false);
		if (instance.IsMultiPlayer(false))
		{
			this.labelPause.gameObject.SetActive(false);
			// Plain leave applies when there is no opponent, the opponent left or disconnected, or
			// both players have finished.
			if (instance.opponentPlayer == null || instance.opponentPlayer.leftGame || instance.opponentPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected || (instance.localPlayer.hasFinished && instance.opponentPlayer.hasFinished))
			{
				this.labelBack.text = "离开";
			}
			else
			{
				this.labelAbortHint.gameObject.SetActive(true);
				// OnBackToMenuClicked compares labelBack.text with this exact string to mark the
				// stored result as a give-up, so the two strings must stay identical.
				this.labelBack.text = "* 认输";
			}
		}
		GameProfile profile = GameEngineSingleton<GameProfile>.Instance;
		this.joyUp.text = profile.trickUp.trickName;
		this.joyUp.color = ((!profile.trickUp.unlocked) ? Color.gray : Color.white);
		this.joyUpRight.text = profile.trickUpRight.trickName;
		this.joyUpRight.color = ((!profile.trickUpRight.unlocked) ? Color.gray : Color.white);
		this.joyRight.text = profile.trickRight.trickName;
		this.joyRight.color = ((!profile.trickRight.unlocked) ? Color.gray : Color.white);
		this.joyDownRight.text = profile.trickDownRight.trickName;
		this.joyDownRight.color = ((!profile.trickDownRight.unlocked) ? Color.gray : Color.white);
		this.joyDown.text = profile.trickDown.trickName;
		this.joyDown.color = ((!profile.trickDown.unlocked) ? Color.gray : Color.white);
		this.joyDownLeft.text = profile.trickDownLeft.trickName;
		this.joyDownLeft.color = ((!profile.trickDownLeft.unlocked) ? Color.gray : Color.white);
		this.joyLeft.text = profile.trickLeft.trickName;
		this.joyLeft.color = ((!profile.trickLeft.unlocked) ? Color.gray : Color.white);
		this.joyUpLeft.text = profile.trickUpLeft.trickName;
		this.joyUpLeft.color = ((!profile.trickUpLeft.unlocked) ? Color.gray : Color.white);
		// The four two-step combo tricks may be null; their labels then keep whatever text they
		// already had.
		if (profile.trickUpThenUpLeft != null)
		{
			this.joyUpThenUpLeft.text = profile.trickUpThenUpLeft.trickName;
			this.joyUpThenUpLeft.color = ((!profile.trickUpThenUpLeft.unlocked) ? Color.gray : Color.white);
		}
		if (profile.trickUpThenUpRight != null)
		{
			this.joyUpThenUpRight.text = profile.trickUpThenUpRight.trickName;
			this.joyUpThenUpRight.color = ((!profile.trickUpThenUpRight.unlocked) ? Color.gray : Color.white);
		}
		if (profile.trickDownThenDownLeft != null)
		{
			this.joyDownThenDownLeft.text = profile.trickDownThenDownLeft.trickName;
			this.joyDownThenDownLeft.color = ((!profile.trickDownThenDownLeft.unlocked) ? Color.gray : Color.white);
		}
		if (profile.trickDownThenDownRight != null)
		{
			this.joyDownThenDownRight.text = profile.trickDownThenDownRight.trickName;
			this.joyDownThenDownRight.color = ((!profile.trickDownThenDownRight.unlocked) ? Color.gray : Color.white);
		}
		// Stops the HUD pause button from being pressed while this menu is up; OnMenuClosing turns
		// it back on.
		Global.@global.hud.buttonPause.interactable = false;
	}

	public override void Update()
	{
		base.Update();
		// Each frame, autoplay has a 1-in-500 chance of disconnecting while the menu is open.
		// Independently, it has a 1-in-300 chance each of back or resume, because the integer
		// Random.Range excludes its upper bound and (0, 300) yields 0 to 299.
		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			if (UnityEngine.Random.Range(0, 500) == 1 && this.IsOpen)
			{
				GameEngineSingleton<NetworkManager>.Instance.Disconnect();
			}
			switch (UnityEngine.Random.Range(0, 300))
			{
			case 1:
				this.OnBackToMenuClicked();
				break;
			case 2:
				this.OnResumeClicked();
				break;
			}
		}
	}

	public void OnBackToMenuClicked()
	{
		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			UnityEngine.Debug.Log("MenuPause::OnBackToMenuClicked");
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		// Cancels any Invoke calls scheduled on this component before leaving.
		base.CancelInvoke();
		NetworkManager instance = GameEngineSingleton<NetworkManager>.Instance;
		if (instance.IsMultiPlayer(false))
		{
			// An existing result only gets its score refreshed. Otherwise a GiveUpLocal result is
			// created, with an opponent score of 0 when there is no opponent.
			if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult == null)
			{
				GameEngineSingleton<GameProfile>.Instance.multiplayerResult = new MultiplayerResult(MultiplayerResult.Reason.GiveUpLocal, instance.localPlayer, instance.opponentPlayer, Global.@global.game.score.Value, (instance.opponentPlayer == null) ? 0 : instance.opponentPlayer.score.Value, this.labelBack.text == "* 认输");
			}
			else
			{
				GameEngineSingleton<GameProfile>.Instance.multiplayerResult.score = Global.@global.game.score;
			}
			Global.@global.gameSynchronizer.LeaveGame(0f, true);
		}
		else
		{
			// Single player leaves through the LoadMenu coroutine instead of the synchronizer.
			base.StartCoroutine(this.LoadMenu());
		}
	}

	public void OnResumeClicked()
	{
		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			UnityEngine.Debug.Log("MenuPause::OnResumeClicked");
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		base.CancelInvoke();
		// The game is not resumed here; that happens in OnMenuClosed.
		Global.@global.menuManager.PopMenu(false);
	}

	public override void OnMenuClosing()
	{
		base.OnMenuClosing();
		Global.@global.hud.buttonPause.interactable = true;
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		// The game resumes only after the menu has fully closed, not while it is still closing.
		Global.@global.Resume();
	}

	public void OnRestartClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		// Resets the time scale to 1 and removes the HUD and game callbacks before the scene load,
		// so they do not stay registered into the reloaded scene.
		Time.timeScale = 1f;
		Global.@global.hud.UnregisterCallbacks();
		Global.@global.game.RemoveDelegates();
		SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
	}

	private IEnumerator LoadMenu()
	{
		// Waits one frame, then does the same teardown as restart and loads the Menu scene.
		yield return null;
		Time.timeScale = 1f;
		Global.@global.hud.UnregisterCallbacks();
		Global.@global.game.RemoveDelegates();
		SceneManager.LoadScene("Menu");
		yield break;
	}

	public Button buttonResume;

	public Button buttonBack;

	public Text labelPause;

	public Text labelBack;

	public Text joyUp;

	public Text joyUpRight;

	public Text joyRight;

	public Text joyDownRight;

	public Text joyDown;

	public Text joyDownLeft;

	public Text joyLeft;

	public Text joyUpLeft;

	public Text joyUpThenUpLeft;

	public Text joyUpThenUpRight;

	public Text joyDownThenDownRight;

	public Text joyDownThenDownLeft;

	public Text labelAbortHint;

	private const string kGiveUp = "* GIVE UP";
}
