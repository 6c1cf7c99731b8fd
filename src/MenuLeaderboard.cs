/*
 * Shows a tournament leaderboard menu with tabs for the daily, weekly and league tournaments.
 * Opening the menu picks the player's league tournament, or the daily one when there is none, then
 * calls Rebuild. Rebuild restyles the tabs, fills the top-three reward labels and asks the
 * leaderboard panel to load the tournament's statistic. The panel's completion callback copies
 * back the next reset time and the top player's name, and wires controller navigation into the
 * first row. A half-second repeating UpdateTime, started on open and cancelled on close, turns the
 * shared nextReset into a countdown label.
 */
using System;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 474

public class MenuLeaderboard : Menu
{
    public PanelLeaderboard panelLeaderboard;
    public Sprite buttonTournamentBackgroundActive;
    public Sprite buttonTournamentBackgroundInActive;
    public Text labelYourLeagueHeader;
    public PlayerAccountTitleDataTournamentsConfiguration tournaments;
    /// <summary>
    /// Rebuild compares this by reference with the daily and weekly entries of tournaments. Any
    /// other object, such as the league tournament, is treated as the league tab.
    /// </summary>
    public PlayerAccountTitleDataTournamentConfiguration activeTournament;
    public Button buttonTournamentDaily;
    public Button buttonTournamentWeekly;
    public Button buttonTournamentLeague;
    public Button buttonBack;
    public MenuPlayerProfilePopup menuProfilePopup;
    public Text labelRank1;
    public Text labelRank2;
    public Text labelRank3;
    public Text labelResetTime;
    public Text labelBestPlayer;
    public Image imageYourLeague;
    /// <summary>
    /// Stays null from the start of each Rebuild until the leaderboard panel finishes loading.
    /// UpdateTime writes nothing while it is null.
    /// </summary>
    public DateTime? nextReset;

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
    }

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();

        this.labelBestPlayer.text = string.Empty;
        this.labelRank1.text = string.Empty;
        this.labelRank2.text = string.Empty;
        this.labelRank3.text = string.Empty;
        this.labelResetTime.text = string.Empty;
        // The header's own leaderboard button cannot be pressed while this menu is shown.
        this.menuHeader.buttonLeaderboards.interactable = false;

        tournaments = GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments;
        // A null result means the player's league has no tournament, so the daily tournament
        // becomes the default tab.
        activeTournament = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetTournamentForLeague();
        if (activeTournament == null)
        {
            activeTournament = tournaments.DailyTournament;
        }
        Rebuild();
        // Starts a 0.5 s repeating call after a 0.5 s delay. OnMenuClose cancels it by the same
        // method name, so both strings must match UpdateTime.
        InvokeRepeating("UpdateTime", 0.5f, 0.5f);

        var rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
        // The leading newline puts the league name on a second line under the header's existing
        // text.
        labelYourLeagueHeader.text = "\n" + rankInfo.league.name;
        imageYourLeague.sprite = rankInfo.league.sprite;
    }

    /// <summary>
    /// Rebuilds the whole view for activeTournament. Every tab handler calls it after switching
    /// tournaments, and activeTournament must be non-null because its Ranks and StatisticName are
    /// read directly.
    /// </summary>
    public virtual void Rebuild()
    {
        // Clears the old countdown so the previous tournament's reset time is not shown while the
        // new leaderboard loads.
        nextReset = null;
        labelResetTime.text = string.Empty;

        // Exactly one tab gets the active background. When activeTournament matches neither the
        // weekly nor the daily entry, the league tab gets it.
        if (activeTournament == tournaments.WeeklyTournament)
        {
            buttonTournamentDaily.GetComponent<Image>().sprite = buttonTournamentBackgroundInActive;
            buttonTournamentLeague.GetComponent<Image>().sprite = buttonTournamentBackgroundInActive;
            buttonTournamentWeekly.GetComponent<Image>().sprite = buttonTournamentBackgroundActive;
        }
        else if (activeTournament == tournaments.DailyTournament)
        {
            buttonTournamentDaily.GetComponent<Image>().sprite = buttonTournamentBackgroundActive;
            buttonTournamentWeekly.GetComponent<Image>().sprite = buttonTournamentBackgroundInActive;
            buttonTournamentLeague.GetComponent<Image>().sprite = buttonTournamentBackgroundInActive;
        }
        else
        {
            buttonTournamentLeague.GetComponent<Image>().sprite = buttonTournamentBackgroundActive;
            buttonTournamentWeekly.GetComponent<Image>().sprite = buttonTournamentBackgroundInActive;
            buttonTournamentDaily.GetComponent<Image>().sprite = buttonTournamentBackgroundInActive;
        }

        // Clears downward navigation first, so the buttons do not point at rows of a previous
        // list. It is set again only if the new list has rows.
        buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
        buttonTournamentDaily.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
        buttonTournamentWeekly.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
        buttonTournamentLeague.GetComponent<GameEngineFocusable>().SetNavigationDown(null);

        labelRank1.gameObject.SetActive(false);
        labelRank2.gameObject.SetActive(false);
        labelRank3.gameObject.SetActive(false);


        // At least three reward entries are needed. With null or fewer than three entries, all
        // three labels stay hidden. Entries beyond the third are ignored.
        if (activeTournament.Ranks != null && activeTournament.Ranks.Length >= 3)
        {
            labelRank1.text = "#1 奖励 " + activeTournament.Ranks[0];
            labelRank2.text = "#2 奖励 " + activeTournament.Ranks[1];
            labelRank3.text = "#3 奖励 " + activeTournament.Ranks[2];

            labelRank1.gameObject.SetActive(true);
            labelRank2.gameObject.SetActive(true);
            labelRank3.gameObject.SetActive(true);
        }

        labelBestPlayer.text = string.Empty;

        UpdateTime();


        ShowSpinner();

        // Loads the tournament's statistic into the panel. The callback runs when loading ends and
        // is the only place nextReset and the best player label get new values.
        panelLeaderboard.UpdateLeaderboard(this, activeTournament.StatisticName, null, false, true, () =>
        {
            HideSpinner();
            this.nextReset = this.panelLeaderboard.nextReset;

            if (!string.IsNullOrEmpty(this.panelLeaderboard.topPlayerName))
            {
                this.labelBestPlayer.text = "最佳选手: " + this.panelLeaderboard.topPlayerName;
            }
            else
            {
                this.labelBestPlayer.text = string.Empty;
            }

            // An empty leaderboard leaves all four buttons without downward navigation. Otherwise
            // each button points down to the first row, and that row points back up to the back
            // button.
            if (panelLeaderboard.scrollRect.content.childCount > 0)
            {
                buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<Selectable>());
                buttonTournamentWeekly.GetComponent<GameEngineFocusable>().SetNavigationDown(panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<Selectable>());
                buttonTournamentDaily.GetComponent<GameEngineFocusable>().SetNavigationDown(panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<Selectable>());
                buttonTournamentLeague.GetComponent<GameEngineFocusable>().SetNavigationDown(panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<Selectable>());

                panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);
            }

            // Refreshes the countdown at once instead of waiting up to 0.5 s for the next
            // repeating call.
            UpdateTime();
        });
    }

    public override void OnMenuClose()
    {
        base.OnMenuClose();
        // Stops the repeating countdown so it does not keep running while the menu is closed.
        CancelInvoke("UpdateTime");
    }

    /// <summary>
    /// Overrides the base with an empty body, so the base per-frame update does not run for this
    /// menu.
    /// </summary>
    public override void Update()
    {
    }

    public void UpdateTime()
    {
        // Does nothing until a load has supplied nextReset. The label keeps the empty text that
        // Rebuild set.
        if (this.nextReset != null && activeTournament != null)
        {
            // Reset time is treated as UTC. For example, a reset 1 day 3 h 4 min 5 s away gives
            // Days 1 and takes the second branch.
            var resetTimespan = this.nextReset.Value - DateTime.UtcNow;

            // Covers any remaining time under 24 hours. For example, 2 h 5 min 9 s is shown as
            // 02:05:09 after the prefix.
            if (resetTimespan.Days == 0)
            {
                labelResetTime.text =
                    "重置为 " + resetTimespan.Hours.ToString("D2") +
                    ":" + resetTimespan.Minutes.ToString("D2") +
                    ":" + resetTimespan.Seconds.ToString("D2") + string.Empty;
            }
            else
            {
                // Days is printed without padding and the rest with two digits. For example, 1 day
                // 3 h 4 min 5 s is shown as 1, the day word, then 03:04:05.
                labelResetTime.text =
                    "重置为 " + resetTimespan.Days.ToString("D1") + " 天 " +
                    resetTimespan.Hours.ToString("D2") + ":" +
                    resetTimespan.Minutes.ToString("D2") + ":" +
                    resetTimespan.Seconds.ToString("D2") + string.Empty;
            }
        }
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
        menuManager.BackMenu();
    }

    public void OnWeeklyTournamentClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
        // The weekly entry must be non-null, because Rebuild reads its fields.
        activeTournament = tournaments.WeeklyTournament;
        Rebuild();
    }

    public void OnDailyTournamentClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
        activeTournament = tournaments.DailyTournament;
        Rebuild();
    }

    public void OnLeagueTournamentClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
        // When the player's league has no tournament, only the click sound plays. The current tab
        // and list stay as they were.
        var leagueTournament = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetTournamentForLeague();
        if (leagueTournament != null)
        {
            activeTournament = leagueTournament;
            Rebuild();
        }
    }
}
