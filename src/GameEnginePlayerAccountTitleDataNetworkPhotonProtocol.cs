/*
 * Protocol entry for app-specific data whose value defaults to UDP.
 */
using ExitGames.Client.Photon;

public class GameEnginePlayerAccountTitleDataNetworkPhotonProtocol : GameEnginePlayerAccountAppSpecificData<ConnectionProtocol>
{
	public GameEnginePlayerAccountTitleDataNetworkPhotonProtocol()
	{
		base.Value = ConnectionProtocol.Udp;
	}
}
