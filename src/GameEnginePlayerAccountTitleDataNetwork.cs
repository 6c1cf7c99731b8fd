/*
 * Network settings from title data. The initializers set the region to none, both rates to 15, and
 * the Photon resend limits to 7 and 2 whenever the data leaves them unchanged.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;

public class GameEnginePlayerAccountTitleDataNetwork
{
	public int ReLoginTimeout;

	public bool ShowPlayerCount;

	public float PhotonBackgroundTimeout;

	public CloudRegionCode PhotonCloudRegionCode = CloudRegionCode.none;

	public List<GameEnginePlayerAccountAppSpecificData<ConnectionProtocol>> PhotonProtocol;

	public int LeaderboardMaxAge = 15;

	public int EventsUpdateRate = 15;

	public int PhotonMaxResendsBeforeDisconnect = 7;

	public int PhotonQuickResends = 2;

	public GameEnginePlayerAccountTitleDataNetwork()
	{
	}
}
