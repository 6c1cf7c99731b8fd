/// <summary>
/// Who drives a skater: the only player of a local game, the local player of an online match, or
/// the opponent whose state arrives over the network.
/// </summary>
public enum PlayerState
{
	SinglePlayer,
	MultiplayerMine,
	MultiplayerRemote
}
