/// <summary>
/// Wraps an array of game history records returned as one result.
/// </summary>
public class GameEnginePlayerAccountGetHistoryResult
{
	public GameEnginePlayerAccountGetHistoryGame[] Games;
} // GameEnginePlayerAccountGetHistoryResult
