using UnityEngine;

/// <summary>
/// The graphics quality chosen in the options (Low, Medium, High are the engine's quality levels
/// 0, 1, 2). The choice is kept in the storage and applied at start.
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	private int qualityLevel = (int)QualityLevel.High;

	void Awake()
	{
		qualityLevel = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("QualityLevel", (int)QualityLevel.High);
		ApplyQualityLevel();
	}

	public int GetQualityLevel()
	{
		return qualityLevel;
	}

	public QualityLevel GetQualityLevelEnum()
	{
		return (QualityLevel)qualityLevel;
	}

	public string GetQualityLevelName()
	{
		return GetQualityLevelEnum().ToString();
	}

	public void SetQualityLevel(int level)
	{
		qualityLevel = level;
		ApplyQualityLevel();

		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("QualityLevel", qualityLevel);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	/// <summary>
	/// Low, Medium, High and back to Low.
	/// </summary>
	public void NextQualityLevel()
	{
		SetQualityLevel((qualityLevel + 1) % 3);
	}

	private void ApplyQualityLevel()
	{
		qualityLevel = Mathf.Clamp(qualityLevel, (int)QualityLevel.Low, (int)QualityLevel.High);
		QualitySettings.SetQualityLevel(qualityLevel);
	}
}
