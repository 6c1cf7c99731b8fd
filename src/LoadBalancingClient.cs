/*
 * Declares enums for event reasons, join types, matchmaking, lobbies, authentication and
 * encryption. Several members carry explicit numeric values, so for those enums the numbers, not
 * the declaration order, define each member.
 */
using ExitGames.Client.Photon;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SupportClassPun = ExitGames.Client.Photon.SupportClass;

public enum EventReason
{
    Random,
    Revenge,
    Challenge,
    FreeRide,
    Simulate,
}

internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom,
}

public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3,
}

/// <summary>
/// Values are not contiguous: no member has the value 1.
/// </summary>
public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3,
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2,
}

public enum AuthModeOption
{
    Auth = 0,
    AuthOnce = 1,
    AuthOnceWss = 2,
}

/// <summary>
/// DatagramEncryption is 10, not 1, so numeric comparisons must use exactly these values.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption = 0,
    DatagramEncryption = 10,
}
