/// <summary>
/// What counts towards unlocking a reward item (GameEngineItems.AccountForReward).
/// </summary>
public enum RewardConditionType
{
	None,
	GamesPlayed,
	TutorialStarted,
	OpenedRewardMenu,
}
