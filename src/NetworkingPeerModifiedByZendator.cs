/// <summary>
/// Placeholder peer that the network manager keeps a reference to; nothing is read from it.
/// </summary>
public class NetworkingPeerModifiedByZendator
{
}
