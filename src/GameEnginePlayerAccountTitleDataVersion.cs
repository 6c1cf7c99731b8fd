/*
 * Minimum and recommended game versions, each held as a list of app-specific version strings.
 */
using System.Collections.Generic;

public class GameEnginePlayerAccountTitleDataVersion
{
	public List<GameEnginePlayerAccountAppSpecificData<string>> MinimumRequiredGameVersion;

	public List<GameEnginePlayerAccountAppSpecificData<string>> RecommendedGameVersion;

	public GameEnginePlayerAccountTitleDataVersion()
	{
	}
}
