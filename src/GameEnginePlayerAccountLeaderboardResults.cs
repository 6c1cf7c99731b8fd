/*
 * Groups leaderboard rows with the current player's own entry; nextReset and timeCached are
 * nullable, so either can be absent.
 */
using System;
using System.Collections.Generic;

public class GameEnginePlayerAccountLeaderboardResults
{
	public List<GameEnginePlayerAccountLeaderboardEntry> entries;
	public GameEnginePlayerAccountLeaderboardEntry       playerEntry;
	public DateTime?                                     nextReset;
	public DateTime?                                     timeCached;
}
