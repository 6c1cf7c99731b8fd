using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

// This is the base class for networking operations. This class establishes a low-level connection between the game session and
// the network. After establishing the connection the network features overrides (such as this instance) can relay call the the user code.

[Prefab("GameEngineNetworkManager")]
public abstract class GameEngineNetworkManager<T>: GameEngineSingleton<T>, IChatClientListener where T: GameEngineSingleton<T>
{
	// This is a list of INetworkManagerListener
	[SerializeField] protected List<INetworkManagerListener> listeners;

	// A hashtable containing NetworkPlayers arranged by id. NetworkPlayers represent the state of remote players
	public Hashtable players;

	// The network player for the local player
	public NetworkPlayer localPlayer;

	// Used in place to send neutral messages to the room in case no user object is spawned
	public PhotonView photonView;

	// used to connect to the chat network, used to communicate player invitations and to receive global chat messages
	private ChatClient chatClient = null;

	// chat over photon requires the friendslist to be setup
	public List<GameEngineChatFriend> chatFriends;

	// Stores a list of incomoning challenge requests
	public List<GameEngineChallengeRequest> challengeRequests;

	// The protocol to use, setting this to something useful for mobile make take more time and data but works better on mobile devices
	public ConnectionProtocol connectProtocol = ConnectionProtocol.Udp;
	// The region to connect to, set this to none and PhotonNetwork will use the ping mechanism to connect to the best available
	// region. You would probably want to overrides this for your game, retrieving your last visited region from your own server and setting this
	// to that value.
	public CloudRegionCode connectRegionCode = CloudRegionCode.none;

	// this stores the chat user we are currently connecting to, so we can re-connect after a disconnect
	private string lastChatUser;
	// this limits reconnect tries
	private int reconnectTries;

	public DisconnectCause lastDisconnectCause;

	// The dummy networking peerto get the serializeValues
	private NetworkingPeerModifiedByZendator dummy;

	// Properties that are set when matching players to ensure the same settings (mostly level related) are used by all
	public Dictionary<string, object> matchProperties = null;

	private int chatOnlineStatus = ChatUserStatus.Online;
	private string chatOnlineMessage = "Online";

	// Various constructors
	protected GameEngineNetworkManager(){ }


	// Various functions
	public virtual void Awake() {
		chatFriends = new List<GameEngineChatFriend>();
		players = new Hashtable ();
		listeners = new List<INetworkManagerListener> ();
		photonView = GetComponent<PhotonView>();
		challengeRequests = new List<GameEngineChallengeRequest> ();

		// Fixed view id, so every client addresses the same view when sending OnRPC. Other
		// PhotonViews must not reuse it.
		photonView.viewID = 999;

		// Every 5 seconds, starting right away. This reconnects chat once the OnDisconnected
		// retries have been used up.
		InvokeRepeating ("CheckConnection", 0.0f, 5.0f);
	}

	public void SetBackgroundTimeOut(float time) {
		PhotonNetwork.BackgroundTimeout = time;
	}

	// manage listeners

	private void LogListeners() {
	}


	public virtual void AddListener(INetworkManagerListener listener) {
		listeners.Add (listener);
		LogListeners ();
	}

	public virtual void RemoveListener(INetworkManagerListener listener) {
		// Removing a listener that was never added is allowed and does nothing.
		if (listeners.Contains (listener)) {
			listeners.Remove (listener);
		}
		LogListeners ();
	}

	/// <summary>
	/// Negative indices are not rejected and will throw.
	/// </summary>
	public INetworkManagerListener GetListener(int index, out bool indexOk) {
		if (index >= listeners.Count) {
			indexOk = false;
			return null;
		}
		indexOk = true;
		return listeners[index];
	}

	public virtual void PlayerAccountChanged() { }


	// PHOTON CONNECTION MANAGEMENT AND GLUE

	// Connect to the master server

	public virtual void Connect() {
		// none lets Photon pick the region by ping. Any other value pins the cloud region.
		if (connectRegionCode == CloudRegionCode.none) {
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.BestRegion;
		} else {
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.PhotonCloud;
			PhotonNetwork.PhotonServerSettings.PreferredRegion = connectRegionCode;
		}
		PhotonNetwork.PhotonServerSettings.Protocol = connectProtocol;
		// The game version string keeps players in separate matchmaking pools by build.
		PhotonNetwork.ConnectUsingSettings (GameEngine.buildConfiguration.gameVersionMultiplayerBase);
	}

	public virtual void ConnectChat(string userID) {
		// The old client is dropped first so that only one chat client is serviced in Update.
		if (chatClient != null) {
			chatClient.Disconnect();
			chatClient = null;
		}
		
		chatClient = new ChatClient(this, ConnectionProtocol.Udp);
		// The friend list is cleared. OnConnected refills it from the account's friends.
		chatFriends = new List<GameEngineChatFriend>();
		lastChatUser = userID;

		chatClient.Connect(PhotonNetwork.PhotonServerSettings.ChatAppID, "1.0", new ExitGames.Client.Photon.Chat.AuthenticationValues(userID));
	}

	public virtual void CheckConnection() {
		if(chatClient != null && chatClient.State == ChatState.Disconnected && lastChatUser != null) {
			ConnectChat(lastChatUser);
		}
	}

	public virtual GameEngineChatFriend AddChatFriend(string userID) {
		if (chatClient == null) { return null;}
		GameEngineChatFriend chatFriend = GetChatFriend(userID);
		if (chatFriend != null) { return chatFriend; }
		chatFriend = new GameEngineChatFriend();
		chatFriend.userID = userID;
		chatFriends.Add(chatFriend);
		chatClient.AddFriends(new string[] {userID});
		return chatFriend;
	}

	public virtual void RemoveChatFriend(string userID) {
		chatFriends.Remove(GetChatFriend(userID));
		if(chatClient != null) {
			chatClient.RemoveFriends(new string[] {userID});
		}
	}

	public virtual GameEngineChatFriend GetChatFriend(string userID) {
		foreach (GameEngineChatFriend chatFriend in chatFriends) {
			if(chatFriend.userID == userID) {
				return chatFriend;
			}
		}
		return null;
	}
		
	// Disconnect from the master server

	public virtual void Disconnect() {
		PhotonNetwork.Disconnect();
	}

	// Upon disconnection from the master server, disconnect reasons can be found in lastDisconnectCause

	public virtual void OnDisconnectedFromPhoton() {
		// Listeners are called on a copy of the list, so a listener can add or remove listeners
		// during the callback. The same pattern is used in every dispatch below.
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);

		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkDisconnected ();
		}
	}

	// Upon connection to the master server

	public virtual void OnConnectedToPhoton() {
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkConnected ();
		}
	}

	// Non Photon message but only when OnConnectedToPhoton is send, but if the lobby is not setup

	public virtual void OnConnectedToMaster() {
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkConnectedMaster ();
		}
	}

	// The server connection failed for some reason, the cause is stored in lastDisconnectCause

	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) {
		lastDisconnectCause = cause;
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkConnectFailed (cause);
		}
	}

	public virtual void OnConnectionFail(DisconnectCause cause) {
		lastDisconnectCause = cause;
	}

	public virtual bool IsConnected() {
		return PhotonNetwork.connected;
	}

	public virtual bool IsConnectedAndReady() {
		return PhotonNetwork.connectedAndReady;
	}


	// LOBBY CONNECTION MANAGEMENT AND GLUE

	// Join a lobby by its name. Before calling this function the manager must be connected or connectedAndReady (depending on the lobby settings), any
	// call before that will fail.
	// Joining lobbies not in list of available lobbies is not advised, although it may be useful sometimes. Use JoinOrCreateRoom if you wish to be sure.
	// The result of this call is signalled by OnNetworkLobbyJoined.

	public virtual void JoinLobby(string lobbyName, LobbyType lobbyType = LobbyType.Default) {
		PhotonNetwork.JoinLobby (new TypedLobby (){ Name = lobbyName, Type = lobbyType });
	}


	// Upon entering the lobby. Note that joining the lobby is not required (You can just join a room or create a new one without joining the lobby).
	// This will be called even if there are no rooms in the lobby.
	// If successfully joined

	public virtual void OnJoinedLobby() {
		List<INetworkManagerListener> list = new List<INetworkManagerListener> (listeners);
		foreach (INetworkManagerListener listener in list) {
			listener.OnNetworkLobbyJoined (PhotonNetwork.lobby.Name);
		}
	}

	// No Photon message but GameEngine message to indicate the lobby statistics have been updated

	public virtual void OnLobbyStatisticsUpdate() {
		List<INetworkManagerListener> list = new List<INetworkManagerListener> (listeners);
		foreach (INetworkManagerListener listener in list) {
			listener.OnNetworkLobbyStatisticsUpdated ();
		}
	}

	// Use this function to count the active users (players) in a lobby as reported by Photon from non-local lobby queries

	public virtual int GetPlayerCountInLobby(string lobbyName) {
		if (PhotonNetwork.LobbyStatistics != null) {
			foreach (TypedLobbyInfo lobby in PhotonNetwork.LobbyStatistics) {
				if (lobby.Name == lobbyName) {
					return lobby.PlayerCount;
				}
			}
		}
		// -1 means no statistics or no such lobby, which is different from an empty lobby (0).
		return -1;
	}

	// Call this function to leave the room. In case of success, OnNetworkRoomLeft will be called back to each network manager
	public virtual void LeaveRoom() {
		if(PhotonNetwork.room != null) {
			PhotonNetwork.LeaveRoom ();
		}
	}
		
	// ROOM CONNECTION MANAGEMENT AND GLUE

	// First initial function, join a random game. This required to be on a lobby or fails otherwise. If this fails it will return a error code in the callback.
	// The creation of a room will then be required using CreateRoom

	public virtual void JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0, MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null, string[] expectedUsers = null) {
		PhotonNetwork.JoinRandomRoom (expectedCustomRoomProperties, expectedMaxPlayers, matchingType, typedLobby, sqlLobbyFilter, expectedUsers);
	}

	// Upon failure to join a random room using JoinRandomRoom. Thsi could not be because they ahve not joined a lobby or simply because no rooms were available

	public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
		// The first element holds the error code. Parsing its string form accepts boxed numbers of
		// any type.
		int errorCode = int.Parse (codeAndMsg [0].ToString ());
		List<INetworkManagerListener> list = new List<INetworkManagerListener> (listeners);
		foreach (INetworkManagerListener listener in list) {
			listener.OnNetworkRoomJoinRandomFailed(errorCode);
		}
	}

	// Upon failure ot join a room using JoinRoom. This can be because no rooms are available

	public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		int errorCode = int.Parse (codeAndMsg [0].ToString ());
		List<INetworkManagerListener> list = new List<INetworkManagerListener> (listeners);
		foreach (INetworkManagerListener listener in list) {
			listener.OnNetworkRoomJoinFailed(errorCode);
		}
	}

	public void OnPhotonCreateRoomFailed() {
	}
		
	// Create the room with the given name a the maxPlayers to accept. Then initiate the connection to the server with the JoinRoom API call.
	// Upon success the callback OnNetworkRoomJoin

	public virtual void CreateRoom(string roomName, int maxPlayers, TypedLobby typedLobby = null, RoomOptions roomOptions = null) {
		if (roomOptions == null) {
			roomOptions = new RoomOptions ();
		}
		// Values above 255 are truncated by the byte cast.
		roomOptions.MaxPlayers = (byte)maxPlayers;
		PhotonNetwork.CreateRoom (roomName, roomOptions, typedLobby);
	}

	// Upon successfully joining the room. Some users may already be connected and this is why the player iteration is handled here

	public virtual void OnJoinedRoom() {
		// The table is rebuilt from the room's current list, because players already present send
		// no join event.
		players = new Hashtable ();
		foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList) {
			AddPlayer(photonPlayer);
		}
		List<INetworkManagerListener> list = new List<INetworkManagerListener> (listeners);
		foreach (INetworkManagerListener listener in list) {
			listener.OnNetworkRoomJoined();
		}

		// The local player is announced first and the remote players after it. If the local player
		// is missing from the list, localPlayer is null here.
		OnNetworkPlayerJoined (localPlayer);
		foreach(NetworkPlayer remotePlayer in players.Values)
		{
			if (!remotePlayer.isLocal) {
				OnNetworkPlayerJoined (remotePlayer);
			}
		}
	}

	// A Photon player has joined we create a new network player object foor this player and call the high level method. Some players may already in the room and 
	// will not sent this message

	public virtual void OnPhotonPlayerConnected(PhotonPlayer photonPlayer) {
		NetworkPlayer player = AddPlayer(photonPlayer);
		OnNetworkPlayerJoined(player);
	}

	public virtual void OnNetworkPlayerJoined(NetworkPlayer player) {
		player.connectionState = GameEngineNetworkPlayer.ConnectionState.Connected;

		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkPlayerJoined (player);
		}
	}


	public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		NetworkPlayer player = GetPlayer (otherPlayer.ID);
		if (player != null) {
			OnNetworkPlayerDisconnected (player);
		} else {
			Debug.LogError ("GameEngineNetworkManager::OnPhotonPlayerDisconnected, player " + otherPlayer.NickName + " disconnected but is not in playerlist!");
		}
	}

	public virtual void OnNetworkPlayerDisconnected(NetworkPlayer discPlayer) {
		NetworkPlayer player = GetPlayer (discPlayer.id);
		// Assumes the player is still in the table. The entry is kept and only marked
		// Disconnected.
		player.connectionState = GameEngineNetworkPlayer.ConnectionState.Disconnected;

		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkPlayerDisconnected (discPlayer);
		}
	}
		
	// Get a player
	public virtual NetworkPlayer GetPlayer(int id) {
		if (players.ContainsKey (id)) {
			return players [id] as NetworkPlayer;
		}
		return null;
	}

	// HELPERS

	private NetworkPlayer AddPlayer(PhotonPlayer photonPlayer) {
		NetworkPlayer player = GetPlayer(photonPlayer.ID);
		if(player != null) {
			Debug.LogError("GameEngineNetworkManager: Player with ID " + photonPlayer.ID + " already added");
			// A duplicate ID returns null. OnPhotonPlayerConnected would then pass null on to
			// OnNetworkPlayerJoined.
			return null;
		}
		player = new NetworkPlayer();
		player.id = photonPlayer.ID;
		player.photonPlayer = photonPlayer;
		player.name = photonPlayer.NickName;
		player.isLocal = photonPlayer.IsLocal;
		if(player.isLocal) {
			localPlayer = player;
		}

		players.Add (player.id, player);
		return player;
	}

	public virtual int CountPlayers() {
		return players.Keys.Count;
	}

	public virtual void Reset() {
		players = new Hashtable ();
		localPlayer = null;
	}

	public virtual void PauseMessageQueue() {
		PhotonNetwork.isMessageQueueRunning = false;
	}

	public virtual void ResumeMessageQueue() {
		PhotonNetwork.isMessageQueueRunning = true;
	}

	public virtual string GetConnectedRegion() {
		switch (PhotonNetwork.networkingPeer.CloudRegion) {
		case CloudRegionCode.eu: return "Europe";
		case CloudRegionCode.us: return "US East";
		case CloudRegionCode.asia: return "Asia";
		case CloudRegionCode.jp: return "Japan";
		case CloudRegionCode.au: return "Australia";
		case CloudRegionCode.usw: return "US West";
		case CloudRegionCode.sa: return "South America";
		case CloudRegionCode.cae: return "Canada";
		case CloudRegionCode.kr: return "South Korea";
		case CloudRegionCode.@in: return "India";
		default: return "Unknown";
		}
	}

	// CHAT
	public virtual void DebugReturn(DebugLevel level, string message) {
	}

	public virtual void OnDisconnected() {
		// Up to 5 immediate retries. On the sixth failure the count moves past 5, so it logs once
		// and stops. OnConnected resets the count.
		if(lastChatUser != null && reconnectTries < 5) {
			++reconnectTries;
			ConnectChat(lastChatUser);
		} else
		if(lastChatUser != null && reconnectTries == 5) {
			++reconnectTries;
			Debug.LogError("GameEngineNetworkManager: chat disconnected, giving up...");
		}
	}

	public virtual void OnConnected() {
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnChatConnected();
		}
		// The stored status is resent because a new chat client does not keep the previous one.
		SetChatOnlineStatus (chatOnlineStatus, chatOnlineMessage);
		UpdateChatFriends ();
		reconnectTries = 0;
	}

	public virtual void UpdateChatFriends() {
		// The friend list is only requested when the account is in a valid state. Errors are
		// ignored.
		if(!GameEngineSingleton<PlayerAccount>.Instance.ErrorOnInvalidState()) {
			GameEngineSingleton<PlayerAccount>.Instance.GetFriendsList ((GameEnginePlayerAccountFriendsListResults result) => {
				foreach (GameEnginePlayerAccountFriendsListEntry friend in result.entries) {
					AddChatFriend(friend.playerID);
				}
			}, (GameEnginePlayerAccountError error) => {
			});
		}
	}

	public virtual void SetChatOnlineStatus(int status, string statusMessage) {
		chatOnlineStatus = status;
		chatOnlineMessage = statusMessage;
		if(chatClient != null) {
			chatClient.SetOnlineStatus(status, statusMessage);
		}
	}

	public virtual void OnChatStateChange(ChatState state) {
		// use OnConnected() and OnDisconnected()
		// this method might become more useful in the future, when more complex states are being used.
	}

	public virtual void OnGetMessages(string channelName, string[] senders, object[] messages) {
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnChatGetMessages(channelName, senders, messages);
		}
	}

	public virtual void OnPrivateMessage(string sender, object message, string channelName) {
		// as the ChatClient is buffering the messages for you, this GameObject doesn't need to hold the messages itself
		GameEngineChatMessage chatMessage = GameEngineChatMessage.GameEngineChatMessageFromReceivedData(sender, message, channelName);
		OnReceivedChallengeMessage(chatMessage);
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnChatPrivateMessage(chatMessage);
		}
	}

	public virtual void OnSubscribed(string[] channels, bool[] results) {
		// nothing here yet
	}

	public virtual void OnUnsubscribed(string[] channels) {
	}

	public virtual void OnStatusUpdate(string user, int status, bool gotMessage, object message) {
		GameEngineChatFriend chatFriend = null;

		// If the user appears more than once, the last match wins.
		foreach(GameEngineChatFriend _chatFriend in chatFriends) {
			if(_chatFriend.userID == user) {
				chatFriend = _chatFriend;
			}
		}

		if(chatFriend == null) {
			// AddChatFriend returns null when there is no chat client. The next line would then
			// throw.
			chatFriend = AddChatFriend(user);
		}

		chatFriend.onlineStatus = status;

		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnChatOnlineStatusChanged(chatFriend);
		}
	}

	public virtual void Update() {
		if(chatClient != null) {
			// The chat client only sends and receives while Service is called, so chat depends on
			// this component updating every frame.
			chatClient.Service();
		}
	}

	// MESSAGE PASSING

	// Convenience function to send a RPC to all participants in a multiplayer game. This function is a way where every participant receives a different message.
	// Usefull for scoring matches where the participant is the one picking up the points. Regular game events should not use this because this will introduce a network delay which
	// teh user will notice if they have a laggy connection. Using "setRemoteProperties" which does not introduce a network delay is the preffered way of sending simple messages to all
	// participants as well as RPC messages that contain a lot of data.

	public void SendRPC(string message, object param, PhotonTargets targets) {
		// The message name and parameter are wrapped into one RPC, so all game messages go through
		// OnRPC and are told apart by name.
		photonView.RPC ("OnRPC", targets, new object[]{ message, param });
	}

	// Callback function of SendRPC, this function is called as a remote procedure call (RPC). Do not call this directly

	[PunRPC]
	public void OnRPC(string message, object param, PhotonMessageInfo info) {

		// Match properties are applied before the listeners are notified, so listeners see
		// matchProperties already updated.
		if(message == "OnNegotiateMatchProperties") {
			if(info.sender == null || !info.sender.IsMasterClient) {
				return; // match properties are only accepted from the master client
			}
			OnNegotiateMatchProperties((Dictionary<string, object>)param);
		}

		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnNetworkRPC(message, param);
		}
	}

	public void RemoveRPCs(NetworkPlayer player) {
		if(player != null && player.photonPlayer != null) {
			PhotonNetwork.RemoveRPCs(player.photonPlayer);
		}
	}

	public virtual void BuildMatchProperties(Dictionary<string, object> properties) {
	}

	public virtual void NegotiateMatchProperties() {
		if(localPlayer != null && localPlayer.photonPlayer.IsMasterClient) {
			Dictionary<string, object> properties = new Dictionary<string, object> ();
			BuildMatchProperties (properties);
			// AllViaServer also delivers the message to the master client, so the master takes in
			// its own properties through the same path as everyone else.
			SendRPC ("OnNegotiateMatchProperties", properties, PhotonTargets.AllViaServer);
		}
	}

	public virtual void OnMatchPropertiesReceived() {
	}

	public void OnNegotiateMatchProperties(Dictionary<string, object> properties) {
		matchProperties = properties;
		OnMatchPropertiesReceived ();

		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnMatchPropertiesReceived();
		}
	}

	public void SendChallengeRequestInvitationPush(string playerID) {
		// The empty string forces string concatenation even if the display name is null.
		GameEngineSingleton<GameEnginePushNotification>.Instance.SendPushNotification(playerID, "" + GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName + " wants to challenge you!");
	}

	public void SendChallengeRequest(GameEngineChallengeRequest challengeRequest) {
		GameEngineChatMessage chatMessage = new GameEngineChatMessage (challengeRequest.playerID, "ChallengeRequest",
			new Dictionary<string, object> {
				{ "ChallengeData", challengeRequest.data }
			}, true);
		GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage (chatMessage);
	}

	public void AddIncomingChallengeRequest(GameEngineChatMessage chatMessage) {
		if (chatMessage.senderPlayerID == GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID) {
			return; // ignore challenge requests from ourselfs
		}
		// Only one pending request is kept per sender. Later ones are dropped until that request
		// is taken or removed.
		foreach (GameEngineChallengeRequest challengeRequest in challengeRequests) {
			if(challengeRequest.playerID == chatMessage.senderPlayerID)
				return; // ignore challenge requests from players we already got a request from
		}
		GameEngineChallengeRequest newChallengeRequest = new GameEngineChallengeRequest (chatMessage);
		challengeRequests.Add (newChallengeRequest);
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnChallengeRequestReceived(newChallengeRequest);
		}
	}

	public void RemoveIncomingChallengeRequest(GameEngineChatMessage chatMessage) {
		if (chatMessage.senderPlayerID == GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID) {
			return; // ignore challenge requests from ourselfs
		}
		// Requests are matched by uid, not by sender. Listeners are told about the abort even if
		// nothing matched.
		GameEngineChallengeRequest newChallengeRequest = new GameEngineChallengeRequest (chatMessage);
		foreach (GameEngineChallengeRequest challengeRequest in challengeRequests) {
			if(challengeRequest.uid == newChallengeRequest.uid) {
				challengeRequests.Remove (challengeRequest);
				break;
			}
		}
		
		List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
		foreach(INetworkManagerListener listener in list) {
			listener.OnChallengeRequestAborted(newChallengeRequest);
		}
	}

	public virtual void OnReceivedChallengeMessage(GameEngineChatMessage chatMessage) {
		if(chatMessage.message == "ChallengeRequest") {
			AddIncomingChallengeRequest (chatMessage);
		}
		if(chatMessage.message == "ChallengeIgnore") {
			GameEngineChallengeRequest challengeRequest = new GameEngineChallengeRequest (chatMessage);
			List<INetworkManagerListener> list = new List<INetworkManagerListener>(listeners);
			foreach(INetworkManagerListener listener in list) {
				// This throws if the incoming data has no IgnoreReason key.
				listener.OnChallengeRequestRejected(challengeRequest, challengeRequest.data["IgnoreReason"].ToString());
			}
		}
		if(chatMessage.message == "ChallengeAbort") {
			RemoveIncomingChallengeRequest(chatMessage);
		}
	}

	public void SendIgnoreChallengeRequest(GameEngineChallengeRequest challengeRequest, string reason) {

		// The caller's request data is changed in place before it is sent.
		if (challengeRequest.data.ContainsKey ("IgnoreReason")) {
			challengeRequest.data ["IgnoreReason"] = reason;
		} else {
			challengeRequest.data.Add ("IgnoreReason", reason);
		}

		GameEngineChatMessage chatMessage = new GameEngineChatMessage (challengeRequest.playerID, "ChallengeIgnore",
			new Dictionary<string, object> {
				{ "ChallengeData", challengeRequest.data }
			}, true);
		GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage (chatMessage);
	}

	public void SendAbortChallengeRequest(GameEngineChallengeRequest challengeRequest) {
		GameEngineChatMessage chatMessage = new GameEngineChatMessage (challengeRequest.playerID, "ChallengeAbort",
			new Dictionary<string, object> {
				{ "ChallengeData", challengeRequest.data }
			}, true);
		GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage (chatMessage);
	}

	/// <summary>
	/// Requests are taken out in arrival order, and taking one removes it.
	/// </summary>
	public GameEngineChallengeRequest GetChallengeRequest() {
		if (challengeRequests.Count == 0) {
			return null;
		}
		GameEngineChallengeRequest challengeRequest = challengeRequests [0];
		challengeRequests.Remove(challengeRequest);
		return challengeRequest;
	}


	public virtual void SendPrivateMessage(GameEngineChatMessage chatMessage) {
		// Throws if chat was never connected.
		chatClient.SendPrivateMessage (chatMessage.receiverPlayerID, chatMessage.dictionary, false);
	}
}
