using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The level as a player uses it: from the main menu's mode cards into the free-ride level or the
// tutorial, then the prepare menu, the run with the sticks, pause and the HUD buttons.
public class LevelTests
{
	static Rewired.Player Pad
	{
		get { return Rewired.ReInput.players.GetPlayer(0); }
	}

	static GameEngineMenu CurrentMenu
	{
		get { return GameEngineMenuManager.menuManager.CurrentMenu; }
	}

	static Game Game
	{
		get { return Global.global.game; }
	}

	// Main menu, Play, a mode card by its object name, on a new device or started again on the
	// same one. The sticks start at rest.
	static void TapModeCard(string card, bool sameDevice = false)
	{
		if (!sameDevice)
		{
			TestGame.NewDataFolder();
		}
		TestGame.Boot();
		foreach (string axis in new[] { "Move Horizontal", "Move Vertical", "Trick Horizontal", "Trick Vertical" })
		{
			Pad.SetAxis(axis, 0f);
		}
		UnityEngine.Object.FindObjectOfType<MenuMain>().OnPlayClicked();
		EngineHost.Frame();
		GameObject.Find(card).GetComponent<MenuButtonGameMode>().OnClicked();
		EngineHost.Frame();
	}

	// Into the free-ride level, where the prepare menu waits for the start button.
	static MenuPrepare StartFreeRide(bool sameDevice = false)
	{
		TapModeCard("FreeRide", sameDevice);
		((MenuGameModeFreeRide)CurrentMenu).OnNextClicked();
		EngineHost.Run(2f);
		Assert.True(CurrentMenu is MenuPrepare && CurrentMenu.IsOpen);
		return (MenuPrepare)CurrentMenu;
	}

	static void Ride(string axis, float value, float seconds)
	{
		Pad.SetAxis(axis, value);
		EngineHost.Run(seconds);
	}

	[Fact]
	public void FreeRideScoresALandedTrickAndEndsInTheSummary()
	{
		StartFreeRide().OnStartClicked();
		Assert.Equal(490, GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CN"));
		Ride("Move Horizontal", 1f, 3f);
		Assert.True(Game.skateboard.currentSpeed > 10f);

		// Trick stick up: an ollie, and in the air the trick bound to up.
		Ride("Trick Vertical", 1f, 0.7f);
		Assert.Equal("KICKFLIP ", Game.messages.GetComponentInChildren<Message>().labelText.text);
		Ride("Trick Vertical", 0f, 2f);
		int score = Game.score.Value;
		Assert.True(score > 0);
		Assert.Equal("得分：" + score, Global.global.hud.playerInfoLocal.labelScore.text);

		EngineHost.Run(120f);
		MenuSummary summary = Global.global.hud.menuSummary;
		Assert.True(summary.IsOpen);
		Assert.Equal("你的分数: " + score, summary.labelWinner.text);
		summary.OnBackToMenuClicked();
		EngineHost.Run(1f);
		Assert.True(CurrentMenu is MenuGameModeFreeRide);
	}

	[Fact]
	public void LandingWithAGrabHeldCrashesLosesTheTrickAndRidesOn()
	{
		StartFreeRide().OnStartClicked();
		Ride("Move Horizontal", 1f, 3f);
		Ride("Trick Vertical", 1f, 0.15f);
		Ride("Trick Vertical", 0f, 0.1f);
		Pad.SetAxis("Trick Horizontal", 0.8f);
		Ride("Trick Vertical", 0.8f, 0.4f);
		Assert.Equal("Nosegrab", Game.skater.trickDef.trickName);
		EngineHost.Run(1.2f);
		Assert.True(Game.skater.faint != 0);
		Assert.Equal(0, Game.score.Value);

		Pad.SetAxis("Trick Horizontal", 0f);
		Ride("Trick Vertical", 0f, 3f);
		Assert.True(Game.skater.isSkating && Game.skater.faint == 0);
	}

	// The pieces of steps 2 to 4 that the blank level lacks, placed as it loads: blank colliders
	// of the names the board reads, the jump's take-off zone and goal, and a rail beside the lane.
	static void PlaceTutorialPieces(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= PlaceTutorialPieces;
		foreach (string step in new[] { "Step2", "Step3" })
		{
			Scenes.Trigger("TutorialTrigger2", GameObject.Find(step).transform, new Vector3(23f, 1f, 0f), new Vector3(6f, 4f, 10f));
			Scenes.Trigger("TutorialTrigger3", GameObject.Find(step).transform, new Vector3(40f, 1f, 0f), new Vector3(10f, 4f, 10f));
		}
		BoxCollider rail = Scenes.Trigger("Rail", GameObject.Find("Step4").transform, new Vector3(40f, 0.15f, 1f), new Vector3(40f, 0.3f, 0.1f));
		rail.isTrigger = false;
		rail.gameObject.AddComponent<RailController>();
		foreach (float x in new[] { -20f, 20f })
		{
			Transform point = new GameObject("RailPoint").AddComponent<RailPoint>().transform;
			point.SetParent(rail.transform, false);
			point.localPosition = new Vector3(x, 0.15f, 0f);
		}
	}

	[Fact]
	public void TutorialShowsItsStepsAndGoesBackToTheModeMenu()
	{
		TapModeCard("Tutorial");
		SceneManager.sceneLoaded += PlaceTutorialPieces;
		EngineHost.Run(2f);
		((MenuPrepare)CurrentMenu).OnStartClicked();
		EngineHost.Run(2f);
		DialogTutor dialog = (DialogTutor)CurrentMenu;
		Assert.Equal("学习如何滑动", dialog.labelHeader.text);
		Assert.Contains("2. 在锥形筒内滑动", dialog.labelText.text);

		// "继续", then through step 1's lane to its goal: step 2 follows.
		dialog.OnRightButtonClicked();
		Ride("Move Horizontal", 1f, 5f);
		dialog = (DialogTutor)CurrentMenu;
		Assert.Equal("如何跳", dialog.labelHeader.text);

		// Steps 2 to 4, each from the start: ride 2 s to the take-off zone and push the trick stick
		// up, for an ollie (2), held on into the kickflip (3), an ollie onto the rail to grind (4).
		string[] next = { "如何做技巧", "研磨技巧", "半管" };
		for (int i = 0; i < next.Length; i++)
		{
			dialog.OnRightButtonClicked();
			EngineHost.Run(2f);
			Ride("Trick Vertical", 1f, i == 1 ? 0.7f : 0.1f);
			Ride("Trick Vertical", 0f, 5f);
			dialog = Assert.IsType<DialogTutor>(CurrentMenu);
			Assert.Equal(next[i], dialog.labelHeader.text);
		}

		dialog.OnLeftButtonClicked();
		EngineHost.Run(1f);
		Assert.True(CurrentMenu is MenuGameMode && CurrentMenu.IsOpen);
	}

	[Fact]
	public void PauseStopsTheClockAndRestartOrBackLeaveTheRun()
	{
		StartFreeRide().OnStartClicked();
		EngineHost.Run(1f);
		HUD hud = Global.global.hud;
		hud.OnPauseClicked();
		float time = Game.time;
		EngineHost.Run(2f);
		Assert.True(hud.menuPause.IsOpen);
		Assert.Equal(time, Game.time);

		hud.menuPause.OnResumeClicked();
		EngineHost.Run(1f);
		Assert.True(Game.time < time - 0.9f);

		hud.OnPauseClicked();
		hud.menuPause.OnRestartClicked();
		EngineHost.Run(1f);
		Assert.True(CurrentMenu is MenuPrepare);
		Assert.Equal(120f, Game.time);

		((MenuPrepare)CurrentMenu).OnStartClicked();
		Global.global.hud.OnPauseClicked();
		Global.global.hud.menuPause.OnBackToMenuClicked();
		EngineHost.Run(1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(CurrentMenu is MenuGameModeFreeRide);
	}

	[Fact]
	public void PrepareMenuSwitchesToUnlockedBoardsAndCharacters()
	{
		MenuPrepare prepare = StartFreeRide();
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;

		// The pro board is not owned: next goes past it.
		prepare.OnNextSkateboardClicked();
		Assert.Equal("Street board", prepare.labelSkateboardLocal.text);
		Assert.Equal(2, plist.getInt("SelectedSkateboard"));
		prepare.OnNextCharacterClicked();
		Assert.Equal(1, plist.getInt("SelectedAnimatedCharacter"));
		Assert.True(Game.skater.isGirl);

		prepare.OnStartClicked();
		EngineHost.Run(0.5f);
		Assert.Equal("Street board", Game.skateboard.currentBoard.itemName);

		// Stored as the quit stores it and started again, the prepare menu names the stored board.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
		Assert.Equal("Street board", StartFreeRide(true).labelSkateboardLocal.text);
	}

	[Fact]
	public void HudQualityButtonCyclesAndReplayPausesTheRun()
	{
		StartFreeRide().OnStartClicked();
		HUD hud = Global.global.hud;
		hud.OnQualityClicked();
		Assert.Equal("Low", GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelName());
		Assert.Equal(0, QualitySettings.GetQualityLevel());

		hud.OnRecordClicked();
		Assert.True(CurrentMenu == hud.menuRecord && Game.playbackModeActive);
		Assert.Equal(0f, Time.timeScale);
		hud.OnRecordClicked();
		Assert.False(Game.playbackModeActive);
		Assert.Equal(1f, Time.timeScale);
	}
}
