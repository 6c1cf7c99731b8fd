/// <summary>
/// Holds string identifiers for eighteen achievements and two leaderboards as named constants, so
/// callers use the names instead of the literals. Because they are const, their values are copied
/// into any assembly that compiles against them, so after a change those callers must be rebuilt.
/// </summary>
public static class GPSIds
{
	public const string achievement_america_tour_victory = "CgkIhqrTsfwTEAIQBw";

	public const string achievement_us_league_victory = "CgkIhqrTsfwTEAIQFA";

	public const string achievement_first_goal = "CgkIhqrTsfwTEAIQAg";

	public const string achievement_european_tour_victory = "CgkIhqrTsfwTEAIQCg";

	public const string achievement_womens_cup_victory = "CgkIhqrTsfwTEAIQDg";

	public const string achievement_first_win = "CgkIhqrTsfwTEAIQBQ";

	public const string achievement_penalty_goal = "CgkIhqrTsfwTEAIQBg";

	/// <summary>
	/// One of the two leaderboard identifiers; the other is leaderboard_skill_game below.
	/// </summary>
	public const string leaderboard_world_rankings = "CgkIhqrTsfwTEAIQAQ";

	/// <summary>
	/// The second leaderboard identifier; the remaining constants are achievements.
	/// </summary>
	public const string leaderboard_skill_game = "CgkIhqrTsfwTEAIQEg";

	public const string achievement_german_league_victory = "CgkIhqrTsfwTEAIQCA";

	public const string achievement_three_goals_in_one_game = "CgkIhqrTsfwTEAIQAw";

	public const string achievement_uk_league_victory = "CgkIhqrTsfwTEAIQEQ";

	public const string achievement_short_season_victory = "CgkIhqrTsfwTEAIQDQ";

	public const string achievement_full_season_victory = "CgkIhqrTsfwTEAIQCw";

	public const string achievement_zendator_cup_victory = "CgkIhqrTsfwTEAIQCQ";

	public const string achievement_spanish_league_victory = "CgkIhqrTsfwTEAIQEw";

	public const string achievement_ball_possession = "CgkIhqrTsfwTEAIQEA";

	public const string achievement_france_2016_victory = "CgkIhqrTsfwTEAIQDw";

	public const string achievement_medium_season_victory = "CgkIhqrTsfwTEAIQDA";

	public const string achievement_five_goals_in_one_game = "CgkIhqrTsfwTEAIQBA";
}
