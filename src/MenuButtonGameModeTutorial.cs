/*
 * Menu button that launches the tutorial level through the game-mode menu, and on each update
 * either hides itself or fades the menu header depending on two reward flags. It does nothing on
 * update for players who are not logged in.
 */
using UnityEngine;

public class MenuButtonGameModeTutorial : MenuButtonGameMode {

	public LevelDefinition levelDefinitionTutorial;

	public override void Start() {
		base.Start();
		// A weight of zero means MenuGameMode's autoplay loop adds this button to its pick list
		// zero times, so autoplay never chooses the tutorial.
		autoPlayWeight = 0;
	}

	public override void OnClicked() {
		base.OnClicked();
		
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		gameProfile.SetSelectedLevelDefinition(levelDefinitionTutorial, global::GameMode.Tutorial);
		gameProfile.returnToMenuAfterGame = GameEngineMenuManager.menuManager.CurrentMenu.name;
		menuGameMode.OnStartTutorial(levelDefinitionTutorial.sceneName);
	}

	public override void OnUpdate() {
		base.OnUpdate();

		// Only for logged in users
		if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == false) {
			return;
		}

		if(menuGameMode.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked == true) {
			if(menuGameMode.rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked == false) {
				DisableItem();
			}
		}
		else {
			menuGameMode.menuHeader.FadeOutPanel(1);
		}
	}
}
