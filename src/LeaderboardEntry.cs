/*
 * Fills one leaderboard row's avatar and country flag and forwards clicks to onClicked.
 * UpdateProfile reuses a sprite cached on the passed entry when one exists. Otherwise it fetches
 * the sprite from avatarURL, shows it when it arrives, and stores it on that entry so later calls
 * skip the fetch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
	public Action onClicked;

	public Text labelRank;

	public Text labelName;

	public Text labelScore;

	public GameEnginePlayerAccountCurrencyLabelRepresentation labelCurrency;

	public Image imageProfile;

	public Image imageCountry;

	public string avatarURL;

	public string country;

	public RankStatus rankStatus;

	public Image panelBackground;

	public void OnClicked()
	{
		// The click sound plays even when no handler is set.
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		if (onClicked != null)
		{
			onClicked();
		}
	}

	public void SetAvatarSprite(Sprite sprite)
	{
		if (imageProfile != null)
		{
			imageProfile.gameObject.SetActive(value: true);
			imageProfile.sprite = sprite;
		}
	}

	public void UpdateProfile(GameEnginePlayerAccountLeaderboardEntry leaderboardEntry = null)
	{
		if (!string.IsNullOrEmpty(avatarURL))
		{
			if (leaderboardEntry != null && leaderboardEntry.avatarSprite != null)
			{
				SetAvatarSprite(leaderboardEntry.avatarSprite);
			}
			else
			{
				GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(avatarURL, delegate(Sprite result)
				{
					// A null result leaves the avatar hidden or unchanged and caches nothing.
					if (result != null)
					{
						SetAvatarSprite(result);
						if (leaderboardEntry != null)
						{
							leaderboardEntry.avatarSprite = result;
						}
					}
				});
			}
		}
		// The flag is set and shown whether or not there is an avatar URL.
		imageCountry.sprite = GameEngineSingleton<GameProfile>.Instance.countryFlags.GetFlagForCountryCode(country);
		imageCountry.gameObject.SetActive(value: true);
	}
}
