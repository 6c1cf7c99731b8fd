/*
 * Root of the title data, split into network, version, store and event-collection sections. Once
 * the data is received, OnTitleDataReceived pushes the network section into the player account,
 * the network manager and the Photon settings.
 */
using ExitGames.Client.Photon;
using PlayFab;
using System;
using System.Collections.Generic;

public class GameEnginePlayerAccountTitleData
{
	public GameEnginePlayerAccountTitleDataNetwork Network;

	public GameEnginePlayerAccountTitleDataVersion Version;

	public List<string> Stores;

	public List<EventCollection> EventCollections;

	public GameEnginePlayerAccountTitleData()
	{
	}

	public virtual void OnTitleDataReceived()
	{
		// Network must be filled in before this runs, since every line here reads from it.
		GameEngineSingleton<PlayerAccount>.Instance.loginSessionDurationInSeconds = (int)this.Network.ReLoginTimeout;
		GameEngineSingleton<NetworkManager>.Instance.connectRegionCode = this.Network.PhotonCloudRegionCode;
		// GetValue picks the protocol from the app-specific list and falls back to UDP.
		GameEngineSingleton<NetworkManager>.Instance.connectProtocol = GameEnginePlayerAccountAppSpecificData<ExitGames.Client.Photon.ConnectionProtocol>.GetValue(this.Network.PhotonProtocol, ConnectionProtocol.Udp);
		PhotonNetwork.MaxResendsBeforeDisconnect = this.Network.PhotonMaxResendsBeforeDisconnect;
		PhotonNetwork.QuickResends = this.Network.PhotonQuickResends;
	}
}
