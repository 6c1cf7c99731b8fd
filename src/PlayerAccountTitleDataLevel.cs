/// <summary>
/// Per-level overrides; OnTitleDataReceived copies rank into lockRankFreeRide, along with disabled
/// and fee.
/// </summary>
public class PlayerAccountTitleDataLevel {
	public int rank;
	public bool disabled;
	public int fee;
}
