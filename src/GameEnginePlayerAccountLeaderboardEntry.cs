/*
 * One leaderboard row: player identity, value, position, rank, country, and an avatar as URL and
 * Sprite.
 */
using UnityEngine;

public class GameEnginePlayerAccountLeaderboardEntry
{
	public string		playerID;
	public string		userDisplayName;
	public int			value;
	public int			position;
	public string		avatarURL;
	public Sprite		avatarSprite;
	public int			rank;
	public string       countryCode;
} // class GameEnginePlayerAccountLeaderboardEntry
