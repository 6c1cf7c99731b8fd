/*
 * Lists connection states, from Disconnected through InitializingApplication.
 */
using ExitGames.Client.Photon;
using SupportClassPun = ExitGames.Client.Photon.SupportClass;

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication,
}
