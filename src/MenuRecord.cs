using UnityEngine;

/// <summary>
/// The replay menu of a level. HUD.OnRecordClicked opens it with OnPlayback(true) and leaves it
/// with OnPlayback(false), unpausing the game itself.
/// </summary>
public class MenuRecord : Menu
{
	public void OnPlayback(bool playbackMode)
	{
		// The run stands still while the recording plays back.
		if (playbackMode)
		{
			Game.SetPause(true);
		}

		Global.global.game.OnPlayback(playbackMode);
	}

	public void OnBackClicked()
	{
		Global.global.hud.OnRecordClicked();
	}
}
