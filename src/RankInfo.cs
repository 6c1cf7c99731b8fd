/// <summary>
/// Where an XP total stands: the rank, its league, and the progress towards the next rank.
/// </summary>
public class RankInfo
{
	public int rank;
	public League league;

	// XP gained since the rank was reached, and the XP between this rank and the next (0 at the
	// top rank)
	public int xpRelativeToRank;
	public int xpRequiredForNextRank;

	// xpRelativeToRank / xpRequiredForNextRank, 0..1 (1 at the top rank)
	public float xpRequiredForNextRankPercent;
}
