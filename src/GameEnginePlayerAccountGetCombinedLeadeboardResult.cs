/*
 * Pairs a PlayFab leaderboard page with the leaderboard around the player, plus a location string.
 */
using PlayFab.ClientModels;

public class GameEnginePlayerAccountGetCombinedLeadeboardResult
{
	public GetLeaderboardResult              Leaderboard;
	public GetLeaderboardAroundPlayerResult  Player;
	public string Location;
} // GameEnginePlayerAccountGetCombinedLeadeboardResult
