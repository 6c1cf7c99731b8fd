/*
 * Fills a scrolling leaderboard with one instantiated row per entry plus a fixed row for the local
 * player. UpdateLeaderboard resets that row to placeholders, clears old rows and asks
 * PlayerAccount for the statistic's entries. On success it clears again and passes the results to
 * UpdateLeaderboardFromEntries, and on success or error it calls the optional completion action.
 * UpdateLeaderboardFromEntries can also be called with results already held; it records nextReset
 * and the name at position 1, and makes each row open the profile popup for its player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameEngineEnums;

public class PanelLeaderboard : MonoBehaviour
{
    /// <summary>
    /// Default row prefab, used when UpdateLeaderboard is given a null prefab.
    /// </summary>
    public LeaderboardEntry           prefabLeaderboardEntry;
    public LeaderboardEntry           playerEntry;
    public GameEngineScrollView       scrollView;

    public ScrollRect                 scrollRect;
    public MenuPlayerProfilePopup     menuProfilePopup;
    /// <summary>
    /// Null from the start of UpdateLeaderboard until results arrive.
    /// </summary>
    public DateTime?                  nextReset;
    /// <summary>
    /// Cleared by UpdateLeaderboard and set only when an entry has position 1, so it stays null if
    /// the first place is not among the entries.
    /// </summary>
    public string                     topPlayerName;
	

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Awake()
    {
        // set all to blank untill we update using UpdateLeaderboardFromEntries etc.
        playerEntry.imageCountry.sprite = null;
        // With these sprites null, UpdateLeaderboard's sprite checks hide the country, profile and
        // rank images until data fills them.
        playerEntry.imageProfile.sprite = null;
        playerEntry.labelName.text = String.Empty;
        playerEntry.rankStatus.imageRank.sprite = null;

    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void UpdateLeaderboardFromEntries(GameEnginePlayerAccountLeaderboardResults result, 
                                                LeaderboardEntry _prefabLeaderboardEntry, 
                                                    bool scrollToTop=true)
    {
		// result must be non-null; its reset time is stored even when the player has no entry.
		nextReset = result.nextReset;

        // update our rank in the ui.
        if (result.playerEntry != null)
        {
            // When playerEntry is null the player's row keeps the "---" placeholders set by
            // UpdateLeaderboard.
            playerEntry.labelRank.text = String.Empty + result.playerEntry.position;
            playerEntry.labelName.text = String.Empty + result.playerEntry.userDisplayName;
            // The value shows as currency when the row has a currency label, otherwise as an "N0"
            // score, for example 1234567 as "1,234,567".
            if (playerEntry.labelCurrency != null)
            {
                playerEntry.labelCurrency.SetVirtualCurrency("CN", result.playerEntry.value);
            }
            else if (playerEntry.labelScore != null)
            {
                playerEntry.labelScore.text = String.Empty + result.playerEntry.value.ToString("N0");
            }
			
            playerEntry.country = result.playerEntry.countryCode;           
			playerEntry.avatarURL = result.playerEntry.avatarURL;

            
            // The rank badge on the player's row comes from the local user's XP, not from any
            // field of the leaderboard entry.
            RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
            playerEntry.rankStatus.SetRank(rankInfo);
                
			playerEntry.UpdateProfile(result.playerEntry);
        }

        // add all other entries.
        foreach (GameEnginePlayerAccountLeaderboardEntry leaderboardEntry in result.entries)
        {
            LeaderboardEntry entry = null;
            // Rows are appended to the scroll content, so the content must be cleared first, as
            // UpdateLeaderboard does, or rows pile up.
            entry = Instantiate(_prefabLeaderboardEntry.gameObject, scrollRect.content).GetComponent<LeaderboardEntry>();  
            entry.labelRank.text = String.Empty + leaderboardEntry.position;
            entry.labelName.text = String.Empty + leaderboardEntry.userDisplayName;
            if (entry.labelCurrency != null)
            {
                entry.labelCurrency.SetVirtualCurrency("CN", leaderboardEntry.value);
            }
            else if (entry.labelScore != null)
            {
                entry.labelScore.text = String.Empty + leaderboardEntry.value.ToString("N0");
            }
                                                              
			entry.avatarURL = leaderboardEntry.avatarURL;
			entry.country = leaderboardEntry.countryCode;
            if (entry.rankStatus != null)
            {
                // Rank 0 hides the whole rank status; any other rank makes the rank image active
                // before SetRank.
                if (leaderboardEntry.rank == 0)
                {
                    entry.rankStatus.gameObject.SetActive(false);
                }
                else
                {
                    entry.rankStatus.imageRank.gameObject.SetActive(true);
                    entry.rankStatus.SetRank(leaderboardEntry.rank);
                }
            }
            entry.UpdateProfile(leaderboardEntry);

            // set top player.
            if (leaderboardEntry.position == 1)
            {
                topPlayerName = leaderboardEntry.userDisplayName;
            }

            // handle profile event
            entry.onClicked += () => 
            {
                menuProfilePopup.playerID = leaderboardEntry.playerID;
                GameEngineMenuManager.menuManager.PushMenu(menuProfilePopup);
            };
        }

        // scroll to start.
        if (scrollToTop)
        {
            // Skipped when the caller wants to keep the current scroll position, for example on a
            // refresh.
            scrollView.Scroll(GameEngineScrollView.ScrollTo.Top);
        }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void UpdateLeaderboard(Menu menu,
                                        string statistic, 
                                                LeaderboardEntry _prefabLeaderboardEntry,  
                                                bool useCachedVersion, 
                                                bool scrollToTop,
                                                Action _result)
    {
        // A null prefab falls back to the one set in the Inspector.
        if (_prefabLeaderboardEntry == null)
        {
            _prefabLeaderboardEntry = prefabLeaderboardEntry;
        }

		// Reset before the request so neither value from an earlier board is reported while
		// loading.
		nextReset = null;
        topPlayerName = null;

        // remove existing.
        GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);

        // update our rank in the ui.
        playerEntry.labelRank.text = "---"; 
        // If the row has no currency label, labelScore must be assigned, because it is used
        // without a null check.
        if (playerEntry.labelCurrency != null)
        {
            playerEntry.labelCurrency.SetVirtualCurrency("CN", 0);
        }
        else
        {
            playerEntry.labelScore.text = String.Empty;
        }

        // Images are hidden only while their sprite is null; images that already have a sprite
        // stay visible.
        if (playerEntry.imageCountry.sprite == null)
        {
            playerEntry.imageCountry.gameObject.SetActive(false);
        }

        if (playerEntry.imageProfile.sprite == null)
        {
            playerEntry.imageProfile.gameObject.SetActive(false);
        }

        if (playerEntry.rankStatus.imageRank.sprite == null)
        {
            playerEntry.rankStatus.imageRank.gameObject.SetActive(false);
        }

        
        // useCachedVersion and statistic are passed through unchanged.
        GameEngineSingleton<PlayerAccount>.Instance.GetLeaderboardEntries(statistic, useCachedVersion,

            (GameEnginePlayerAccountLeaderboardResults result) =>
            {
                // Cleared again inside the callback: if two requests overlap, each callback
                // removes the rows the other added, so only the last result to arrive is shown.
                GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);
                UpdateLeaderboardFromEntries(result, _prefabLeaderboardEntry, scrollToTop);
                
				// The completion action runs on both paths and may be null.
				if (_result != null)
                {
                    _result();
                }
            },
            (GameEnginePlayerAccountError a) =>
            {
                if (_result != null)
                {
                    _result();
                }
            });
    }
}
