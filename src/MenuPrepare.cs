using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu before a run (HUD.ShowStartMenu): the player picks character and board and presses
/// start. In single player start ends the intro and lets the run begin. In an online match start
/// sends the skipped intro; once both players have skipped, the countdown runs, the player reports
/// ready, and the match starts when both are ready. While it waits it keeps the opponent's
/// connection watchdog fed with heartbeats.
/// </summary>
public class MenuPrepare : Menu, IGameSynchronizerListener
{
	public Button buttonStart;
	public RectTransform panelSelection;
	public RectTransform panelWaiting;
	public RectTransform panelOpponent;
	public Text labelCountdown;
	public Text labelSkateboardLocal;
	public Text labelSkateboardOpponent;

	public float countdownTime = 3f;

	private bool started = false;
	private bool ready = false;
	private float countdown = -1f;

	public override void OnMenuOpening()
	{
		base.OnMenuOpening();

		started = false;
		ready = false;
		countdown = -1f;

		buttonStart.interactable = true;
		panelWaiting.gameObject.SetActive(false);
		labelCountdown.gameObject.SetActive(false);
		panelSelection.gameObject.SetActive(!Global.global.game.isTutor);
		panelOpponent.gameObject.SetActive(IsMultiPlayer());

		if (IsMultiPlayer())
		{
			GameSynchronizer gameSynchronizer = Global.global.gameSynchronizer;
			if (!gameSynchronizer.listeners.Contains(this))
			{
				gameSynchronizer.listeners.Add(this);
			}

			// The queue was paused for the level load; the opponent's buffered messages (its
			// skater, its choices, its skipped intro) come in from here on.
			GameEngineSingleton<NetworkManager>.Instance.ResumeMessageQueue();
		}

		UpdatePanelConfiguration();
	}

	public override void OnMenuClose()
	{
		base.OnMenuClose();

		StopWaiting();
	}

	public override void Update()
	{
		base.Update();

		if (countdown >= 0f && !ready)
		{
			countdown -= Time.unscaledDeltaTime;
			labelCountdown.text = string.Empty + Mathf.CeilToInt(Mathf.Max(countdown, 0f));

			if (countdown <= 0f)
			{
				ready = true;
				Global.global.gameSynchronizer.PlayerReady();
			}
		}
	}

	public override void UpdateAutoplay()
	{
		base.UpdateAutoplay();

		if (!started && timeSinceOpenMenu > 1f && Random.Range(0, 100) < 2)
		{
			OnStartClicked();
		}
	}

	bool IsMultiPlayer()
	{
		return GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer();
	}

	// Shows the boards both players have chosen; the opponent's changes arrive by RPC.
	public void UpdatePanelConfiguration()
	{
		Game game = Global.global.game;

		labelSkateboardLocal.text = GetSkateboardName(game.localPlayerSkater);
		labelSkateboardOpponent.text = GetSkateboardName(game.opponentPlayerSkater);
	}

	string GetSkateboardName(PlayerSkater playerSkater)
	{
		if (playerSkater == null || playerSkater.skateboard == null)
		{
			return string.Empty;
		}

		SkateboardDefinition board = playerSkater.skateboard.GetSkateboardDefinition(playerSkater.skateboard.skateboardIndex);
		return board != null ? board.itemName : string.Empty;
	}


	// =================================================================================
	// = Buttons ===========================================================
	// =================================================================================

	public void OnNextCharacterClicked()
	{
		SwitchSelection(playerSkater => playerSkater.SwitchToNextAnimatedCharacter());
	}

	public void OnPrevCharacterClicked()
	{
		SwitchSelection(playerSkater => playerSkater.SwitchToPrevAnimatedCharacter());
	}

	public void OnNextSkateboardClicked()
	{
		SwitchSelection(playerSkater => playerSkater.SwitchToNextSkateboard());
	}

	public void OnPrevSkateboardClicked()
	{
		SwitchSelection(playerSkater => playerSkater.SwitchToPrevSkateboard());
	}

	void SwitchSelection(System.Action<PlayerSkater> switchSelection)
	{
		PlayerSkater playerSkater = Global.global.game.localPlayerSkater;
		if (started || playerSkater == null)
		{
			return;
		}

		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		switchSelection(playerSkater);

		UpdatePanelConfiguration();
	}

	public void OnStartClicked()
	{
		if (started)
		{
			return;
		}
		started = true;

		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		Global global = Global.global;
		global.game.SkipIntro();
		if (global.gameSynchronizer != null)
		{
			global.gameSynchronizer.isIntroSkipped = true;
		}

		if (IsMultiPlayer())
		{
			buttonStart.interactable = false;
			panelSelection.gameObject.SetActive(false);
			panelWaiting.gameObject.SetActive(true);

			InvokeRepeating("SendHeartbeat", 0f, 1f);
			global.gameSynchronizer.SendSkipIntro();
		}
		else
		{
			global.playersReady = true;
			CloseMenu();
		}
	}

	public void SendHeartbeat()
	{
		Global.global.gameSynchronizer.SendHeartbeat();
	}

	void CloseMenu()
	{
		if (menuManager.CurrentMenu == this)
		{
			menuManager.ShowMenu(null, false, -1);
			GameEngineSingleton<GameEngine>.Instance.location = "Game";
		}
	}

	// The heartbeats stop and the synchronizer's messages are no longer needed.
	void StopWaiting()
	{
		CancelInvoke("SendHeartbeat");

		if (Global.global != null && Global.global.gameSynchronizer != null)
		{
			Global.global.gameSynchronizer.listeners.Remove(this);
		}
	}


	// =================================================================================
	// = IGameSynchronizerListener ===========================================================
	// =================================================================================

	// Both players have skipped the intro.
	public void OnStartCountdown()
	{
		panelWaiting.gameObject.SetActive(false);
		labelCountdown.gameObject.SetActive(true);
		countdown = countdownTime;
	}

	// Both players are ready.
	public void OnStartMatch()
	{
		StopWaiting();

		Global.global.playersReady = true;
		CloseMenu();
	}

	public void OnLeaveGame()
	{
		StopWaiting();
	}

	public bool OnTauntSound(AudioClip clip)
	{
		return false;
	}
}
