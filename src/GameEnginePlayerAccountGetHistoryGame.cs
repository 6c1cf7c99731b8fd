/// <summary>
/// One history game record: name, ID, country, avatar, an integer result and two scores.
/// </summary>
public class GameEnginePlayerAccountGetHistoryGame
{
	public string Name;
	public string ID;
	public string Country;
	public string Avatar;
	public int Result;
	public int Score;
	public int ScoreOp;
} // GameEnginePlayerAccountGetHistoryGame
