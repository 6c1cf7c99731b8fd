/*
 * Extends the engine's player account with game calls that run server CloudScript functions, and
 * keeps the spin wheel state. A match is entered through PrepareStartEvent or StartEvent, or
 * StartFreeRide for a level. Each sends a fee in currency CN and picks a callback by whether the
 * reply carries an InsufficientFunds key. FinishedEvent settles the match by chaining the
 * FinishedEvent and FinishedEventEvaluate scripts. The spin configuration starts from a bundled
 * resource in Awake and is replaced by server data on login, after purchases, after a video and
 * during notification checks; SpinCanSpin and SpinGetSpinnable read it.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Rewired;
using UnityEngine;
using UnityEngine.Purchasing;

public class PlayerAccount : GameEnginePlayerAccount<PlayerAccount>
{
    public static event Action onSpinWheelConfigurationReceived;
    
    /// <summary>
    /// Result arguments of the last FinishedEventEvaluate. It is reset to null when FinishedEvent
    /// starts and set only once both scripts succeed, so null means none has finished since.
    /// </summary>
    public Dictionary<string, object> lastFinishedEvaluateResultArguments;
    public PlayerAccountSpinConfigurations spinConfigurations;

    public override void Awake()
    {
        // Loads the bundled spin resource before base.Awake, so spinConfigurations holds a value
        // before any server reply replaces it.
        spinConfigurations = JsonWrapper.DeserializeObject<PlayerAccountSpinConfigurations>(Resources.Load<TextAsset>(
            "spin").text);
        base.Awake();
    }

    #region Event Callbacks

    public override void OnPlayerLoggedIn(GameEnginePlayerAccountLoginResult loginResult)
    {
        base.OnPlayerLoggedIn(loginResult);
    }

    public override void OnPlayerLogin(GameEnginePlayerAccountLoginResult result)
    {
        base.OnPlayerLogin(result);

        // Refreshes spin state from the server after the base login handling.
        SpinUpdateConfigurations();
    }

    public override void OnAccountInfoUpdated()
    {
        base.OnAccountInfoUpdated();
    }
    #endregion

    #region Cloudscript calls

    public void PrepareStartEvent(
        EventConfiguration eventConfiguration,
        bool checkFundsOnly,
        Action onReadyToStart,
        Action onInsufficientCoins,
        Action _error)
    {
        var dict = new Dictionary<string, object>
        {
            { "Fee", eventConfiguration.Fee },
            { "Currency", "CN" },
            { "CheckFundsOnly", checkFundsOnly },
            { "UniqueEventID", eventConfiguration.UniqueEventID }
        };

        // onReadyToStart and onInsufficientCoins are called without null checks, so callers must
        // pass both; only _error may be null. A missing result dictionary counts as ready, and
        // InsufficientFunds is detected by the key alone, whatever its value.
        ExecuteCloudScript("PrepareStartEvent", dict,
            (result, resultArguments) =>
            {
                if (resultArguments != null)
                {
                    if (resultArguments.ContainsKey("InsufficientFunds"))
                        onInsufficientCoins();
                    else
                    {
                        // When present, DisableDisconnectRefunds must hold a bool. It is stored on
                        // the game profile before onReadyToStart runs, so the flag is already set
                        // for the event.
                        if (resultArguments != null && resultArguments.ContainsKey("DisableDisconnectRefunds"))
                            GameEngineSingleton<GameProfile>.Instance.refundDisconnectDisabled =
                                (bool)resultArguments["DisableDisconnectRefunds"];
                        onReadyToStart();
                    }
                }
                else
                {
                    onReadyToStart();
                }
            }, a => { if (_error != null) _error(); });
    }

    public void StartEvent(EventConfiguration eventConfiguration,
        NetworkPlayer opponentPlayer,
        EventReason eventReason,
        Action onReadyToStart,
        Action onInsufficientCoins,
        Action _error)
    {
        // opponentPlayer must be non-null because its name and PlayFab id are read here.
        var dict = new Dictionary<string, object>
        {
            { "Fee", eventConfiguration.Fee },
            { "Prize", eventConfiguration.Prize },
            { "Currency", "CN" },
            { "Event", eventConfiguration.eventDefinition.eventID },
            { "XPWin", eventConfiguration.XPWin },
            { "XPLose", eventConfiguration.XPLose },
            { "OpponentName", opponentPlayer.name },
            { "OpponentID", opponentPlayer.playFabId },
            { "EventReason", eventReason.ToString() },
            { "UniqueEventID", eventConfiguration.UniqueEventID }
        };

        ExecuteCloudScript("StartEvent", dict,
            (result, resultArguments) =>
            {
                if (resultArguments != null && resultArguments.ContainsKey("InsufficientFunds"))
                {
                    Debug.Log("InsufficientCoins");
                    onInsufficientCoins();
                }
                else
                {
                    onReadyToStart();
                }
            }, a => { if (_error != null) _error(); });
    }

    public void StartFreeRide(LevelDefinition levelDefinition,
        Action onReadyToStart,
        Action onInsufficientCoins,
        Action _error)
    {
        var dict = new Dictionary<string, object>
        {
            { "Fee", levelDefinition.fee },
            { "Currency", "CN" },
            { "Level", levelDefinition.levelName }
        };

        // Uses the same StartEvent script as a match, but sends Level in place of the Event,
        // opponent and XP fields.
        ExecuteCloudScript("StartEvent", dict,
            (result, resultArguments) =>
            {
                if (resultArguments != null && resultArguments.ContainsKey("InsufficientFunds"))
                {
                    Debug.Log("InsufficientCoins");
                    onInsufficientCoins();
                }
                else
                {
                    onReadyToStart();
                }
            }, a => { if (_error != null) _error(); });
    }

    public void GrantTestBoard(string boardID,
        Action _result,
        Action _error)
    {
        // With a null or empty boardID nothing is sent and neither callback fires.
        if (!string.IsNullOrEmpty(boardID))
        {
            var dict = new Dictionary<string, object>
            {
                { "BoardID", boardID }
            };

            ExecuteCloudScript("GrantTestBoard", dict,
                (result, resultArguments) =>
                {
                    if (_result != null)
                        _result();
                }, a => { if (_error != null) _error(); });
        }
    }

    public void FinishedEvent(EventConfiguration eventConfiguration,
        MultiplayerResult multiplayerResult,
        bool doRefund,
        string testBoard,
        Action _result,
        Action _error)
    {
        // Cache numbers before Cloudscript run
        lastFinishedEvaluateResultArguments = null;
        // XP as it stands before the server scripts change it, sent as LastXP.
        int lastXp = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;

        int Pot = 0;
        int Result = 0;
        int xpChange = 0;

        // Chooses the payout. A refund returns the fee with Result 1, a win pays Prize with Result
        // 2, a draw returns the fee with Result 1 and XPLose, and a loss pays 0 with Result 0.
        // Refund is checked first, so it takes precedence even over a recorded win. For example, a
        // win with XPWin 50 and Prize 180 sends XP 50, Pot 180 and Result 2.
        if (doRefund)
        {
            xpChange = 0;
            Pot = eventConfiguration.Fee;
            Result = 1;
        }
        else if (multiplayerResult.win)
        {
            xpChange = eventConfiguration.XPWin;
            Pot = eventConfiguration.Prize;
            Result = 2;
        }
        else if (multiplayerResult.draw)
        {
            xpChange = eventConfiguration.XPLose;
            Pot = eventConfiguration.Fee;
            Result = 1;
        }
        else
        {
            xpChange = eventConfiguration.XPLose;
            Pot = 0;
            Result = 0;
        }

        // xpLoss zeroes the XP change whichever branch was taken, a win included.
        if (multiplayerResult.xpLoss)
        {
            xpChange = 0;
        }

        // Check rank for rank up
        bool rankedUp = false;
        // rankedUp is true whenever the rank at the current XP differs from the rank at XP plus
        // xpChange. For example, if a rank boundary sits at 1000 XP, 980 plus 50 crosses it.
        RankInfo lastRankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
        RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp + xpChange);
        if (lastRankInfo.rank != rankInfo.rank)
            rankedUp = true;

        //  Args for cloudscript
        var arguments = new Dictionary<string, object>
                          {
                              { "XP", xpChange },
                              { "Result", Result },
                              { "Event", eventConfiguration.eventDefinition.eventID },
                              { "Score", multiplayerResult.score.Value },
                              { "ScoreOpponent", multiplayerResult.opponentScore.Value },
                              { "Pot", Pot },
                              { "Currency", "CN" },
                              { "Rank", rankInfo.rank },
                              { "LastRank", lastRankInfo.rank },
                              { "LastXP", lastXp },
                              { "RankedUp", rankedUp },
                              { "LastLeague", lastRankInfo.league.name },
                              { "League", rankInfo.league.name },
                              { "XPLoss", multiplayerResult.xpLoss },
                              { "OpponentName", multiplayerResult.oppponenName },
                              { "OpponentID", multiplayerResult.oponnentPlayerID },
                              { "OpponentCountry", multiplayerResult.opponentCountry },
                              { "OpponentAvatar", multiplayerResult.opponentAvatarURL },
                              { "EventReason", GameEngineSingleton<GameProfile>.Instance.selectedEventReason.ToString() },
                              { "UniqueEventID", eventConfiguration.UniqueEventID },
                              { "RefundableDisconnect", multiplayerResult.refundableDisconnect }
                          };

        // TestBoard is sent only when a non-empty board is given.
        if (!string.IsNullOrEmpty(testBoard))
        {
            arguments.Add("TestBoard", testBoard);
        }

        // Call finish CloudScript
        ExecuteCloudScript("FinishedEvent", arguments,
            (result, resultArguments) =>
            {
                // FinishedEventEvaluate runs only after FinishedEvent succeeds and reuses the same
                // arguments dictionary. A failure in either script calls _error and skips _result.
                ExecuteCloudScript("FinishedEventEvaluate", arguments,
                    (result2, resultArguments2) =>
                    {
                        lastFinishedEvaluateResultArguments = resultArguments2;

                        if (rankedUp)
                        {
                            // Stores are refreshed only when the rank changed, as computed before
                            // the scripts ran.
                            UpdateStores();
                        }

                        // Rank is recomputed from userProfile.xp as it stands after the scripts,
                        // and the achievement for that league is unlocked.
                        RankInfo rankInfoNow = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);

                        GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(
                            rankInfoNow.league.achievementIndex);

                        if (_result != null)
                            _result();
                    }, a => { if (_error != null) _error(); });

            }, a => { if (_error != null) _error(); });
    }
    #endregion

    #region Events
    public override void OnCatalogItemsReceived()
    {
        // Items handles the catalog before the base class's own handling.
        GameEngineSingleton<Items>.Instance.OnCatalogItemsReceived();
        base.OnCatalogItemsReceived();
    }
    #endregion

    #region Overrides
    public override void ExecuteCloudScriptParseResultArguments(Dictionary<string, object> dictionary)
    {
        base.ExecuteCloudScriptParseResultArguments(dictionary);
    }

    public virtual void CheckNotifications()
    {
        // Runs after the notification check. If no spin is available yet the SF balance is above
        // 0, the configuration is fetched again, and OnInventoryUpdated is raised only if that
        // makes a spin possible.
        CheckForNotifications(() =>
        {
            int freeSpins;
            int premiumSpins;

            if (!SpinCanSpin(out freeSpins, out premiumSpins))
            {
                if (GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance("SF") > 0)
                {
                    SpinUpdateConfigurations(() =>
                    {
                        if (SpinCanSpin(out freeSpins, out premiumSpins))
                        {
                            OnInventoryUpdated();
                        }
                    });
                }
            }
        });
    }

    public override void OnItemPurchased(GameEngineItemDefinition item)
    {
        base.OnItemPurchased(item);

        // Each purchase refreshes spin state unless the item sets omitSpinUpdate.
        if (!item.omitSpinUpdate)
            GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations();
    }

    public VideoReward GetVideoReward()
    {
        VideoReward reward = null;

        // Picks the reward whose MinRank is highest without exceeding the player's rank; on equal
        // MinRank the first one stays. For example, rank 5 with MinRanks 0, 3 and 7: 7 is skipped,
        // and 3 beats 0 because its gap of 2 is below 5. Returns null with no VideoRewards or no
        // qualifying entry.
        var dict = titleData.VideoRewards;
        if (dict != null)
        {
            var rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(userProfile.xp);

            foreach (var pair in dict)
            {
                if (pair.MinRank <= rank.rank)
                {
                    if (reward != null)
                    {
                        if (rank.rank - pair.MinRank < rank.rank - reward.MinRank)
                            reward = pair;

                    }
                    else
                    {

                        reward = pair;
                    }
                }
            }

            return reward;
        }

        return reward;
    }
    #endregion

    #region Rewards
    public GameEngineItemDefinition GetReward(string id)
    {
        // Linear search that returns the first definition whose itemID matches, or null.
        foreach (var reward in GameEngineSingleton<GameProfile>.Instance.rewardDefinitions)
        {
            if (reward.itemID == id)
                return reward;
        }

        return null;
    }
    #endregion

    #region All spin
    public void SpinUpdateConfigurations(
        Action _result = null,
        Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error = null
        )
    {
        // The configuration is cleared first. An empty configuration therefore remains when no
        // user is logged in, when ErrorOnInvalidState returns true, or when the reply lacks Spins.
        spinConfigurations = new PlayerAccountSpinConfigurations();

        // Returns without calling either callback when no user is logged in.
        if (!IsUserLoggedIn())
            return;

        if (ErrorOnInvalidState(_error))
            return;

        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("UpdateSpins", null, (result, resultArguments) =>
        {
            if (resultArguments.ContainsKey("Spins"))
            {
                var json = resultArguments["Spins"].ToString();
                SpinGotConfiguration(json);
            }

            // _result runs whether or not the reply carried Spins.
            if (_result != null)
                _result();
        }, error =>
        {
            if (_error != null)
                _error(error);
        });
    }

    public void SpinWatchedVideo(Action _result = null,
        Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error = null)
    {
        // Unlike SpinUpdateConfigurations, the current configuration is kept when the reply lacks
        // Spins, and no login or state check is made.
        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("UpdateSpinsVideoWatched",
            null,
            (result, resultArguments) =>
            {
                if (resultArguments.ContainsKey("Spins"))
                {
                    var json = resultArguments["Spins"].ToString();
                    SpinGotConfiguration(json);
                }

                if (_result != null)
                    _result();
            },
            error =>
            {
                if (_error != null)
                    _error(error);
            });
    }

    public void SpinGotConfiguration(string json)
    {
        // Empty input and a null deserialization both end in a new empty configuration, so this
        // method never leaves spinConfigurations null.
        if (string.IsNullOrEmpty(json))
            spinConfigurations = null;
        else
        {
            spinConfigurations = JsonWrapper.DeserializeObject<PlayerAccountSpinConfigurations>(json);
        }

        if (spinConfigurations == null)
            spinConfigurations = new PlayerAccountSpinConfigurations();
    }

    public bool SpinCanSpin(
        out int freeSpins,
        out int premiumSpins
        )
    {
        // The SF and SP balances are reported through the out parameters even when the result is
        // false; the result itself depends only on the configurations.
        freeSpins = GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance("SF");
        premiumSpins = GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance("SP");

        // Premium is checked before Free, and either one allowing a spin is enough.
        if (spinConfigurations.Premium.CanSpin)
            return true;

        if (spinConfigurations.Free.CanSpin)
            return true;

        return false;
    }

    public PlayerAccountSpinConfiguration SpinGetSpinnable()
    {
        // Spin wheel for premium configuration
        if (spinConfigurations.Premium.CanSpin)
            return spinConfigurations.Premium;

        // Spin wheel for free configuration
        if (spinConfigurations.Free.CanSpin)
            return spinConfigurations.Free;

        // Null when neither configuration can spin, so callers must check before using the result.
        return null;
    }
    #endregion
}
