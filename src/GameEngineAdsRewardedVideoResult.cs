/// <summary>
/// Four rewarded-video outcomes, valued 0 to 3 in declared order.
/// </summary>
public enum GameEngineAdsRewardedVideoResult
{
	Aborted,
	Error,
	NoVideo,
	Finished
}
