/// <summary>
/// Holds identity, locality and connection state for one player in a room.
/// </summary>
public class GameEngineNetworkPlayer
{
	public enum ConnectionState {
		Connected,
		Disconnected
	}

	public int id;
	public PhotonPlayer photonPlayer;
	public string playFabId;
	public string name;
	public bool isLocal;
	public ConnectionState connectionState;
}
