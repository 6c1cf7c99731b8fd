/// <summary>
/// Per-event prize, fee, XP rewards, rank requirement, disable flag and promotion texts.
/// </summary>
public class PlayerAccountTitleDataEvent {

	public int prize;
	public int fee;
	public int xpWin;
	public int xpLose;
	public int rank;
	public bool disabled;
	public string promotionText;
	public string promotionTime;
	
}
