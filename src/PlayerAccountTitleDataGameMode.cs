/// <summary>
/// Promotion text and time for one game-mode entry.
/// </summary>
public class PlayerAccountTitleDataGameMode {
    public string promotionText;
	public string promotionTime;
}
