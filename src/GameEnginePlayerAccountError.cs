/*
 * Error holder pairing a message with the underlying PlayFab error.
 */
using PlayFab;

public class GameEnginePlayerAccountError
{
	public string errorMessage;
	public PlayFabError playFabError;
} // class GameEnginePlayerAccountError
