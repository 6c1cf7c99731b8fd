using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ranks and leagues. xpForRank[i] is the total XP at which rank i + 1 begins (xpForRank[0] is 0);
/// the title data's XP list replaces it. A league spans the ranks rankFrom..rankTo; the leagues are
/// listed from the lowest up, in the order of the league tournaments of the title data.
/// </summary>
[Serializable]
public class RankDefinition : ScriptableObject
{
	public List<int> xpForRank = new List<int>() { 0 };
	public List<League> leagues = new List<League>();

	/// <summary>
	/// Takes the XP thresholds from the title data, when it has them.
	/// </summary>
	public void UpdateRankDefinition()
	{
		PlayerAccountTitleData titleData = GameEngineSingleton<PlayerAccount>.Instance.titleData;
		if (titleData != null && titleData.XP != null && titleData.XP.Length > 0)
		{
			xpForRank = new List<int>(titleData.XP);
		}
	}

	public int xpToRank(int xp)
	{
		// The rank is the number of thresholds reached; below the first one it is rank 1.
		int rank = 0;
		while (rank < xpForRank.Count && xp >= xpForRank[rank])
		{
			rank++;
		}
		return Mathf.Max(rank, 1);
	}

	public RankInfo GetRankInfo(int xp)
	{
		RankInfo rankInfo = new RankInfo();
		rankInfo.rank = xpToRank(xp);
		rankInfo.league = GetLeagueForRank(rankInfo.rank);

		int xpRank = (xpForRank.Count > 0) ? xpForRank[rankInfo.rank - 1] : 0;
		rankInfo.xpRelativeToRank = Mathf.Max(xp - xpRank, 0);
		if (rankInfo.rank < xpForRank.Count)
		{
			rankInfo.xpRequiredForNextRank = xpForRank[rankInfo.rank] - xpRank;
			rankInfo.xpRequiredForNextRankPercent = Mathf.Clamp01((float)rankInfo.xpRelativeToRank / rankInfo.xpRequiredForNextRank);
		}
		else
		{
			// top rank
			rankInfo.xpRequiredForNextRank = 0;
			rankInfo.xpRequiredForNextRankPercent = 1.0f;
		}
		return rankInfo;
	}

	/// <summary>
	/// The league whose ranks hold this rank; below the first league the first, above the last the
	/// last.
	/// </summary>
	public League GetLeagueForRank(int rank)
	{
		if (leagues == null || leagues.Count == 0)
		{
			return null;
		}
		foreach (League league in leagues)
		{
			if (rank <= league.rankTo)
			{
				return league;
			}
		}
		return leagues[leagues.Count - 1];
	}

	/// <summary>
	/// The league tournament of the player's current league, or null when the title data has none.
	/// </summary>
	public PlayerAccountTitleDataTournamentConfiguration GetTournamentForLeague()
	{
		PlayerAccount playerAccount = GameEngineSingleton<PlayerAccount>.Instance;
		if (playerAccount.titleData == null || playerAccount.titleData.Tournaments == null || playerAccount.userProfile == null)
		{
			return null;
		}

		int leagueIndex = leagues.IndexOf(GetLeagueForRank(xpToRank(playerAccount.userProfile.xp)));

		PlayerAccountTitleDataTournamentsConfiguration tournaments = playerAccount.titleData.Tournaments;
		PlayerAccountTitleDataTournamentConfiguration[] leagueTournaments = {
			tournaments.LeagueRookie, tournaments.LeagueTalented, tournaments.LeagueSkilled, tournaments.LeagueIntermediate,
			tournaments.LeagueSeasoned, tournaments.LeagueProficient, tournaments.LeagueExperienced, tournaments.LeagueAdvanced,
			tournaments.LeagueSenior, tournaments.LeagueExpert };

		if (leagueIndex < 0 || leagueIndex >= leagueTournaments.Length)
		{
			return null;
		}
		return leagueTournaments[leagueIndex];
	}
}
