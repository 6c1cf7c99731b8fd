/// <summary>
/// Holds string identifiers for ten achievements and one leaderboard as named constants, so calling
/// code uses the names instead of repeating the literals.
/// </summary>
public static class GPGSIds
{
    public const string achievement_proficient = "CgkIoIrbmIMNEAIQCA";

    public const string achievement_advanced = "CgkIoIrbmIMNEAIQCg";

    public const string achievement_experienced = "CgkIoIrbmIMNEAIQCQ";

    public const string achievement_expert = "CgkIoIrbmIMNEAIQDA";

    public const string achievement_skilled = "CgkIoIrbmIMNEAIQBQ";

    public const string achievement_talented = "CgkIoIrbmIMNEAIQBA";

    public const string achievement_seasoned = "CgkIoIrbmIMNEAIQBw";

    /// <summary>
    /// The only leaderboard identifier here; every other constant is an achievement.
    /// </summary>
    public const string leaderboard_highest_score = "CgkIoIrbmIMNEAIQDQ";

    public const string achievement_senior = "CgkIoIrbmIMNEAIQCw";

    public const string achievement_intermediate = "CgkIoIrbmIMNEAIQBg";

    public const string achievement_rookie = "CgkIoIrbmIMNEAIQAw";
}
