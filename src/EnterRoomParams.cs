/*
 * Bundles the settings for entering a room. Only OnGameServer starts as true, and every other
 * field keeps its default.
 */
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal class EnterRoomParams
{
    public string RoomName;
    public RoomOptions RoomOptions;
    public TypedLobby Lobby;
    public Hashtable PlayerProperties;

    public bool OnGameServer = true;
    public bool CreateIfNotExists;
    public bool RejoinOnly;
    public string[] ExpectedUsers;
}
