/*
 * Title-wide configuration that, once received, is pushed into the game profile: rank definitions,
 * level rank locks, disabled flags and fees, tips, and tournament reset times. OnTitleDataReceived
 * runs the base handling first, then applies these values, and last starts the reset-time lookups.
 */
using System.Collections.Generic;
using System;

public class PlayerAccountTitleData : GameEnginePlayerAccountTitleData {

	public PlayerAccountTitleDataBoardTesting BoardTesting;
	public Dictionary<string, PlayerAccountTitleDataGameMode> GameMode;
	public Dictionary<string, PlayerAccountTitleDataLevel> Levels;
	public PlayerAccountTitleDataOffers Offers;
	public PlayerAccountTitleDataTournamentsConfiguration Tournaments;

    public int[] XP;
    public List<string> Tips;
    public PlayerAccountTitleDataMatchRanking MatchRanking;
    public PlayerAccountTitleDataGameConfiguration GameConfiguration;
    public List<VideoReward> VideoRewards;
    public bool updatingWeekly;
	public bool updatingDaily;
	
	public PlayerAccountTitleData() {

    }
	
	public override void OnTitleDataReceived() {

		base.OnTitleDataReceived ();
        // Replaces a null rule list with an empty one so later code can iterate it. MatchRanking
        // itself must be non-null here.
        if (MatchRanking.Rules == null) {
            MatchRanking.Rules = new List<PlayerAccountTitleDataMatchRankingRule>();
        }
		GameEngineSingleton<GameProfile>.Instance.rankDefinition.UpdateRankDefinition();

	    if (Levels != null) {
	        // Entries whose key matches no level definition are skipped. Matching ones get rank,
	        // disabled and fee copied over.
	        foreach (
	            KeyValuePair<string, PlayerAccountTitleDataLevel> t in Levels) {
	            LevelDefinition level =
	                GameEngineSingleton<GameProfile>.Instance.GetLevelDefinitionByName(t.Key);
	            if (level != null) {
	                level.lockRankFreeRide = t.Value.rank;
	                level.disabled = t.Value.disabled;
	                level.fee = t.Value.fee;
	            }
	        }
	    }

        GameEngineSingleton<GameProfile>.Instance.tips = this.Tips;

        UpdateResetTimes();
    }

    public void UpdateResetTimes() {
        // The flag blocks a second lookup while one is outstanding. Both the success and error
        // callbacks clear it, so after a failed request a later call can try again.
        if (!updatingWeekly) {
            updatingWeekly = true;
            GameEngineSingleton<PlayerAccount>.Instance.GetResetTime(this.Tournaments.WeeklyTournament.StatisticName, 
                (DateTime? result) => {
                    Tournaments.WeeklyTournament.resetTime = result;
                    updatingWeekly = false;
                },
                (GameEnginePlayerAccountError e) => { updatingWeekly = false; }
            );
        }

        if (!updatingDaily) {
            updatingDaily = true;
            GameEngineSingleton<PlayerAccount>.Instance.GetResetTime(this.Tournaments.DailyTournament.StatisticName, 
                (DateTime? result) => {
                    updatingDaily = false;
                    Tournaments.DailyTournament.resetTime = result;
                },
                (GameEnginePlayerAccountError e) => { updatingDaily = false; }
            );
        }
    }
	
}
