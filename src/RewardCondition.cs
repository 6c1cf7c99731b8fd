using System;

/// <summary>
/// The condition that unlocks a reward item: valueRequired counts of rewardConditionType.
/// </summary>
[Serializable]
public class RewardCondition
{
	[NonSerialized]
	public GameEngineItemDefinition item;

	public RewardConditionType rewardConditionType = RewardConditionType.None;
	public int valueRequired;
	public int valueCurrent;
	public string unlockDescriptionText;

	public RewardCondition()
	{
	}

	/// <summary>
	/// Takes the progress counted elsewhere, e.g. on the server.
	/// </summary>
	public void Sync(int value)
	{
		valueCurrent = value;
	}
}
