/*
 * Defines the callbacks a listener implements to hear about network connection, lobby, room,
 * player, chat, challenge-request, match-property and RPC events. It declares only signatures;
 * when and in what order they fire depends on the code that invokes them.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public interface IGameEngineNetworkManagerListener
{
    void OnNetworkConnected();

    void OnNetworkConnectedMaster();

    void OnNetworkDisconnected();

    /// <summary>
    /// Receives the cause of a failed connection attempt, separate from a later disconnect.
    /// </summary>
    void OnNetworkConnectFailed(DisconnectCause cause);

    void OnNetworkLobbyJoined(string name);

    void OnNetworkLobbyStatisticsUpdated();

    void OnNetworkRoomJoinRandomFailed(int errorCode);

    void OnNetworkRoomJoinFailed(int errorCode);

    void OnNetworkRoomJoined();

    void OnNetworkPlayerJoined(NetworkPlayer player);

    void OnNetworkPlayerDisconnected(NetworkPlayer player);

    void OnChatGetMessages(string channelName, string[] senders, object[] messages);

    void OnChatPrivateMessage(GameEngineChatMessage chatMessage);

    void OnChatConnected();

    void OnChatOnlineStatusChanged(GameEngineChatFriend friend);

    void OnChallengeRequestReceived(GameEngineChallengeRequest challengeRequest_);

    void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_);

    void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest_, string reason);

    void OnMatchPropertiesReceived();

    void OnNetworkRPC(string message, object param);
}
