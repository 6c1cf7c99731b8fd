using UnityEngine;

/// <summary>
/// The free coins card: a rewarded video grants the video reward of the player's rank. Autoplay
/// never picks it.
/// </summary>
public class MenuButtonGameModeFreeCoins : MenuButtonGameMode
{
	public override void OnClicked()
	{
		base.OnClicked();

		if (!isEnabled || !GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
		{
			return;
		}

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(menuGameMode, "GameMode", delegate
		{
			VideoReward videoReward = GameEngineSingleton<PlayerAccount>.Instance.GetVideoReward();
			if (videoReward != null)
			{
				GameEngineSingleton<PlayerAccount>.Instance.GrantItem(GameEngineSingleton<PlayerAccount>.Instance.GetReward(videoReward.Reward), null, null);
			}
		});
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == false || GameEngineSingleton<PlayerAccount>.Instance.GetVideoReward() == null)
		{
			DisableItem();
		}
	}
}
