/*
 * Renders one online event as a card in a scrolling list and keeps its rank, prize and watch-video
 * offer in step with the player account. Assigning eventConfiguration fills the card's labels,
 * then calls UpdateVideoWatch and Refresh, and Refresh goes on to UpdateEventStats.
 * UpdateEventStats never fetches anything: it reads the leaderboard results that PlayerAccount has
 * cached. UpdateLeaderboard is what requests fresh entries, and on success it calls
 * UpdateEventStats again. Each frame, Update fades the card by its horizontal distance from the
 * viewport, while the button handlers pass navigation, info and video clicks on to the owning
 * MenuOnlineChallenges.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameEngineEnums;
using GameEngineExtensions;
using ExitGames.Client.Photon;
//using Photon;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

//================================================================================================================================
//================================================================================================================================
//================================================================================================================================
public class PanelEventNode : MonoBehaviour
{
    [HideInInspector]public int  panelNodeIndex;

    public Image                imageLogo;
    public Text                 labelEventName;
    public Text                 labelLevelName;
    public Text                 labelPrize;
    public Text                 labelFee;
    public Text                 labelPlayersOnline;
    public Text                 labelXPWin; 
    public Text                 labelXPLose;
    public Text                 labelPlayers;    
    public Text                 labelRegion;  
    public Button               buttonEventNode;
    public Button               buttonInfo;
    public Button               buttonNextEvent;
    public Button               buttonPrevEvent;
    public RectTransform        panelWatchVideo;
    /// <summary>
    /// Shows the bundled virtual currencies of itemFreeCoinsVideo as the reward for watching, and
    /// is filled only when UpdateVideoWatch shows the offer.
    /// </summary>
    public GameEnginePlayerAccountCurrencyLabelRepresentation labelWatchVideoPrice;
   	/// <summary>
   	/// Granted through PlayerAccount after a rewarded video completes, and its
   	/// bundledVirtualCurrencies also supply the amount shown on the offer.
   	/// </summary>
   	public GameEngineItemDefinition itemFreeCoinsVideo; 
    public RectTransform        panelHole;
    public Text                 labelHole;
    public RectTransform        panelLocked;
    public Text                 labelRankLocked;
    public Image                imageGameMode;
    public DateTime             nextReset;
    public string               badgeText;

    public RectTransform        panelBadge;
    public Text                 labelBadge;

    public GameModeDefinition  gameModeDefinition;
    /// <summary>
    /// When set, Update fades this card by its distance from this rect's position; when null the
    /// card's alpha is left as it is.
    /// </summary>
    public RectTransform        viewport;
    /// <summary>
    /// Awake overwrites this with the object's own RectTransform, so any Inspector value is
    /// replaced before Update reads it.
    /// </summary>
    public RectTransform        rectTransform;
    public CanvasGroup          canvasGroup;

    public MenuOnlineChallenges menuOnlineChallenges;

    public RectTransform        panelRank; 
    public RectTransform        panelPrize; 
    public RectTransform        panelEventStats; 
    public Text                 labelEventRank; 
    public Text                 labelEventPrizeFront; 
    public Text                 labelEventPrizeBack; 
    public GameEnginePlayerAccountCurrencyLabelRepresentation  labelEventPrize; 
    
    /// <summary>
    /// Backing field for eventConfiguration; while it is null, UpdateEventStats returns early and
    /// the leaderboard callback does nothing.
    /// </summary>
    EventConfiguration          eventConfiguration_;
    bool                        isLocked_;

    //================================================================================================================================
    //================================================================================================================================
    //================================================================================================================================
    public EventConfiguration eventConfiguration
    {
        get { return eventConfiguration_; }
        // The field is stored before anything else because UpdateVideoWatch and Refresh, called at
        // the end, read it back through the property; value must be non-null since eventDefinition
        // is dereferenced straight away.
        set  
        {
            eventConfiguration_ = value;
           
            // load logo
            if (eventConfiguration_.eventDefinition.spriteLogo != null)
            {
                // When the event has no logo the image keeps whatever sprite it already had.
                imageLogo.sprite = eventConfiguration_.eventDefinition.spriteLogo;
            }

            // Hidden first so the badge shows only when a game mode is found and it has a badge
            // sprite; a missing mode or missing badge leaves it hidden.
            imageGameMode.gameObject.SetActive(false);
            GameModeDefinition gameMode = GameEngineSingleton<GameProfile>.Instance.GetGameModeDefinition(eventConfiguration_.eventDefinition.eventGameMode);
            if (gameMode != null)
            {
                if (gameMode.gameModeBadge != null)
                {
                    imageGameMode.gameObject.SetActive(true);
                    imageGameMode.sprite = gameMode.gameModeBadge;
                }
            }


            // update text
            labelEventName.text = eventConfiguration_.eventDefinition.eventName;
            // "N0" gives group separators and no decimals, so a prize of 12500 becomes "12,500"
            // under an English culture.
            labelPrize.text = eventConfiguration_.Prize.ToString("N0");
            labelFee.text = eventConfiguration_.Fee.ToString("N0");
            // The XP value sits between a "+" and fixed suffix text, so XPWin 50 produces "+50 "
            // followed by that suffix.
            labelXPWin.text = "+" + eventConfiguration_.XPWin + " 赢取的经验";
            labelXPLose.text = "+" + eventConfiguration_.XPLose + " 损失的经验";

            // Same hide-then-show pattern: a null or empty PromotionText keeps the badge hidden.
            panelBadge.gameObject.SetActive(false);
            if (!String.IsNullOrEmpty(eventConfiguration_.PromotionText))
            {
                panelBadge.gameObject.SetActive(true);
                labelBadge.text = eventConfiguration_.PromotionText;
            }

            labelPlayers.text = String.Empty; 
            // The text is cleared and visibility follows the title's ShowPlayerCount network
            // setting.
            labelPlayers.gameObject.SetActive(GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.ShowPlayerCount);

            // Fixed prefix text followed by the rank needed to unlock this event.
            labelRankLocked.text = "排名 " + eventConfiguration_.LockRank;

            // Tees holds zero-based hole numbers that are shown one-based and comma-separated; for
            // Tees {0, 2, 5} the label ends in "1, 3, 6", and an empty Tees hides the hole panel.
            if (eventConfiguration.Tees.Count > 0)
            {
                panelHole.gameObject.SetActive(true);
                labelHole.text = "洞: ";

                // firstHole keeps the separator off the first number, so only later numbers are
                // preceded by ", ".
                bool firstHole = true;
                foreach (int num in eventConfiguration.Tees)
                {
                    if (firstHole)
                    {
                        labelHole.text += String.Empty + (num + 1);
                    }
                    else
                    {
                        labelHole.text += ", " + (num + 1);
                    }
                    firstHole = false;
                }
            }
            else
            {
                panelHole.gameObject.SetActive(false);
            }
            // Both calls read the configuration stored above: the video offer depends on Fee and
            // ShowVideoButton, and Refresh redraws rank and prize.
            UpdateVideoWatch();

            Refresh();
       }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public bool isLocked
    {
        get { return isLocked_; }
        // The setter keeps panelLocked visible exactly when the stored flag is true; the getter
        // only reads the field.
        set { isLocked_ = value; panelLocked.gameObject.SetActive(isLocked_); } 
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Refresh()
    {
        // Redraws only the leaderboard rank and prize; labels filled by the eventConfiguration
        // setter are not reapplied.
        UpdateEventStats();
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Awake()
    {
        // Clears placeholder text before any configuration arrives and caches the RectTransform
        // that Update reads every frame.
        labelRegion.text = String.Empty; 
        labelPlayers.text = String.Empty; 
        panelBadge.gameObject.SetActive(false);
        rectTransform = GetComponent<RectTransform>();       
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Update()
    {
        // alpha = 1 - |dx| / width, floored at 0.3. With width 400, a card 200 units from the
        // viewport gets 0.5, one 400 or more away gets 0.3, and a centred card gets 1.
        if (viewport != null)
        {
            float myWidth = rectTransform.rect.width;
            float myX = rectTransform.position.x - viewport.position.x;
            myX = Math.Abs(myX);
            float alpha = 1f - ((1f / myWidth) * myX);
            alpha = Math.Max(0.3f, alpha);
            canvasGroup.alpha = alpha;
        }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnInfoClicked()
    {
        // Only plays the click sound; nothing else happens for this button here.
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnNextEventClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // The menu owns the list of events, so this card only forwards the request.
        menuOnlineChallenges.SelectNextEvent();
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnPrevEventClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuOnlineChallenges.SelectPrevEvent();
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void UpdateLeaderboard(bool scrollToTop = true)
    {
        // The success callback runs later, so it rechecks eventConfiguration and panelEventStats
        // before touching the menu; the error callback ignores failures and the card keeps its
        // current stats.
        GameEngineSingleton<PlayerAccount>.Instance.GetLeaderboardEntries(eventConfiguration.Leaderboard, true,

                (GameEnginePlayerAccountLeaderboardResults a) =>
                {
                    if (eventConfiguration != null)
                    {
						
						// if we no longer have a view for this. ignore.
						if(panelEventStats == null)
						{
						    return;
						}
						
                        // The menu is told first, then UpdateEventStats redraws from
                        // PlayerAccount's cached results rather than from the callback argument.
                        menuOnlineChallenges.LeaderboardUpdated(this, scrollToTop);
                        // update event stats pannel.
                        UpdateEventStats();
                    }
                },
                (GameEnginePlayerAccountError a) =>
                {
                    // DO nothing
                });

    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void UpdateEventStats()
    {
        if (eventConfiguration == null)
        {
            return;
        }

        if (panelEventStats == null)
        {
            return;
        }

        // Stays -1 when nothing is cached or the player has no entry, which sends the prize logic
        // below to the top-prize branch.
        int myPosition = -1;
        // Both panels start hidden; the stats panel comes back if the player has a rank or the
        // event has prizes.
        panelEventStats.gameObject.SetActive(false);
        panelRank.gameObject.SetActive(false);
        GameEnginePlayerAccountLeaderboardResults results = GameEngineSingleton<PlayerAccount>.Instance.GetCachedLeaderboardEntries(eventConfiguration.Leaderboard);
        if (results != null)
        {
            // is the user even in this event etc?
            if (results.playerEntry != null)
            {
                // update rank...
                panelEventStats.gameObject.SetActive(true);
                panelRank.gameObject.SetActive(true);
                myPosition = results.playerEntry.position;
                labelEventRank.text = String.Empty + myPosition;
            }
        }

        // do not show prizes if not set.
        if (eventConfiguration.Prizes != null && eventConfiguration.Prizes.Count > 0)
        {
            panelEventStats.gameObject.SetActive(true);
            panelPrize.gameObject.SetActive(true);

            // if the user is within range of the prizes show that else show the overall pot winner.
            if (myPosition > 0 && myPosition -1 < eventConfiguration.Prizes.Count)
            {
                ShowEventPrizes(true);
                labelEventPrize.SetVirtualCurrency("CN", eventConfiguration.Prizes[myPosition - 1]);

                // The surrounding text is cleared so only the player's own prize amount shows.
                labelEventPrizeFront.text = String.Empty;
                labelEventPrizeBack.text = String.Empty;
            }
            else
            {
                // Outside the prize range the first-place prize is shown with its fixed
                // surrounding text, but only if Prizes[0] is positive; otherwise the three prize
                // parts are hidden while panelPrize stays active.
                bool showPrize = eventConfiguration.Prizes[0] > 0;
                ShowEventPrizes(showPrize);

                if (showPrize)
                {
                    labelEventPrizeFront.text = "名次任前";
                    labelEventPrizeBack.text = "奖励各任何";
                    labelEventPrize.SetVirtualCurrency("CN", eventConfiguration.Prizes[0]);
                }
            }
        }
        else
        {
            // No prize list hides only panelPrize; panelEventStats can still be showing for the
            // rank.
            panelPrize.gameObject.SetActive(false);
        }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    void ShowEventPrizes(bool show)
    {
        // Toggles the two text parts and the amount together so they never show partly.
        labelEventPrizeFront.gameObject.SetActive(show);
        labelEventPrizeBack.gameObject.SetActive(show);
        labelEventPrize.gameObject.SetActive(show);
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnEventStatsClicked()
    {
        // Forwards to the menu, which decides what the event info shows.
        menuOnlineChallenges.OnEventInfoClicked();
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void UpdateVideoWatch() 
    {
        // The offer shows only when the event enables it and the player cannot cover the fee: with
        // fee 500, 300 coins shows it and 500 coins hides it.
        panelWatchVideo.gameObject.SetActive(false);
        if (eventConfiguration.ShowVideoButton)
        {
            int entryFee = eventConfiguration.Fee;
            int userCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
            if (userCoins < entryFee)
            {
                panelWatchVideo.gameObject.SetActive(true);
                // The price shown is the item's bundle, not the shortfall between coins and fee.
                labelWatchVideoPrice.SetVirtualCurrency(itemFreeCoinsVideo.bundledVirtualCurrencies);
            }
        }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnWatchVideoClicke()
    {
        // After the click sound a rewarded video is requested; its completion callback shows the
        // spinner and grants itemFreeCoinsVideo.
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(menuOnlineChallenges, "MenuOnlineChallanges", () =>
        {

            // Shown before the grant so the player waits; both grant callbacks below hide it
            // again.
            menuOnlineChallenges.ShowSpinner(null, -1);
            GameEngineSingleton<PlayerAccount>.Instance.GrantItem(itemFreeCoinsVideo,

                (GameEnginePlayerAccountGrantItemResult a) =>
                {
                    // The offer is re-evaluated after the grant, so it is hidden again if the
                    // coins now reach the fee.
                    UpdateVideoWatch();
                    menuOnlineChallenges.HideSpinner();

                },
                (GameEnginePlayerAccountErrorExecuteCloudScript a) =>
                {
                    menuOnlineChallenges.HideSpinner();
                });
        }, null);

    }

}
