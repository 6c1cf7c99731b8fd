/// <summary>
/// The game's name for the network manager's listener contract; it adds nothing to
/// IGameEngineNetworkManagerListener.
/// </summary>
public interface INetworkManagerListener : IGameEngineNetworkManagerListener
{
}
