using UnityEngine;

/// <summary>
/// Leaderboard and achievements of the platform's game service (Social). The build configuration
/// names the leaderboards and achievements; an achievement is passed as its index in that list.
/// </summary>
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
	public bool isAuthenticated;

	void Awake()
	{
		if (GameEngine.buildConfiguration.leaderboardsSupported || GameEngine.buildConfiguration.achievementsSupported)
		{
			Social.localUser.Authenticate((bool success) =>
			{
				isAuthenticated = success;
				Debug.Log("GameEngineGameCenter: authenticated " + success);
			});
		}
	}

	/// <summary>
	/// Reports a score to the first leaderboard of the build configuration.
	/// </summary>
	public void SubmitScore(int score)
	{
		string[] leaderboards = GameEngine.buildConfiguration.leaderboards;
		if (!GameEngine.buildConfiguration.leaderboardsSupported || leaderboards == null || leaderboards.Length == 0)
		{
			return;
		}
		Social.ReportScore(score, leaderboards[0], (bool success) =>
		{
			Debug.Log("GameEngineGameCenter: score " + score + " reported " + success);
		});
	}

	public void UnlockAchievement(int achievementIndex)
	{
		string[] achievements = GameEngine.buildConfiguration.achievements;
		if (!GameEngine.buildConfiguration.achievementsSupported || achievements == null || achievementIndex < 0 || achievementIndex >= achievements.Length)
		{
			return;
		}
		Social.ReportProgress(achievements[achievementIndex], 100.0, (bool success) =>
		{
			Debug.Log("GameEngineGameCenter: achievement " + achievements[achievementIndex] + " unlocked " + success);
		});
	}
}
