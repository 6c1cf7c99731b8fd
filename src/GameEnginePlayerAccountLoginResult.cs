/*
 * Reports a login outcome: the error constructor converts a PlayFabError through PlayerAccount's
 * FormatError, and IsInvalidVersion is true only when that error carries PlayFab's VersionNotFound
 * code.
 */
using PlayFab;

public class GameEnginePlayerAccountLoginResult
{
	public bool newPlayerAccount;
	public GameEnginePlayerAccountError error;



	public GameEnginePlayerAccountLoginResult (PlayFabError error_)
	{
		error = GameEngineSingleton<PlayerAccount>.Instance.FormatError (error_);
	} // GameEnginePlayerAccountLoginResult



	public GameEnginePlayerAccountLoginResult ()
	{
	} // GameEnginePlayerAccountLoginResult



	public bool IsInvalidVersion ()
	{
		if (error != null && error.playFabError != null && error.playFabError.Error == PlayFabErrorCode.VersionNotFound) {

			return true;
		} // if

		return false;
	} // isInvalidVersion
} // class GameEnginePlayerAccountLoginResult
