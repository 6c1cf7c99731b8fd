/// <summary>
/// Tuning values for board tests: a rank window, game-spacing and loss thresholds, per-item test
/// limits and dialog button texts.
/// </summary>
public class PlayerAccountTitleDataBoardTesting {

	public int MinRank;
	public int MaxRank;
	public int MinGamesBetweenTests;
	public int MinConsecutiveLosses;
	public int MinGamesBetweenOffers;
	public int MaxBetterBoardIndex;
	public int MaxTestsPerItem;
	public string ShownTestDuration;
	public string DialogButtonYes;
	public string DialogButtonNo;
	
}
