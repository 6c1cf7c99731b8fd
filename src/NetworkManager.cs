using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The game's network manager for the online 1-vs-1 matches. Before it enters a room it publishes
/// the local player's PlayFab id, name, rank, country and avatar as Photon player properties, and
/// it fills every joining player from those properties. The remote player becomes opponentPlayer.
/// A match counts as multiplayer from the negotiated match properties until the menus reset the
/// network state.
/// </summary>
public class NetworkManager : GameEngineNetworkManager<NetworkManager>
{
	// Player properties published by every client
	public const string kPropertyPlayFabId = "PlayFabId";
	public const string kPropertyRank = "Rank";
	public const string kPropertyLocation = "Location";
	public const string kPropertyAvatarURL = "AvatarURL";

	public NetworkPlayer opponentPlayer = null;

	// Set while a revenge match is started with the previous opponent
	public bool isRevenge = false;

	// The opponent's revenge answer that arrived during the game, for the result menu
	public string cachedRevengeMessage = null;

	// The local player lost the connection during the game
	public bool disconnectedInGame = false;

	private bool multiPlayerMatch = false;

	// The PlayFab id chat is connected with
	private string chatUserID = null;

	public override void Awake()
	{
		base.Awake();

		GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin += PlayerAccountChanged;
	}

	void Start()
	{
		// The account may have logged in before this manager was created.
		if (GameEngineSingleton<PlayerAccount>.IsAwake && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
		{
			PlayerAccountChanged();
		}
	}

	void OnDestroy()
	{
		GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin -= PlayerAccountChanged;
	}

	/// <summary>
	/// After a login the manager connects to the master server (the main menu waits for that), and
	/// chat connects (again) with the id of the account, as chat addresses players by PlayFab id.
	/// </summary>
	public override void PlayerAccountChanged()
	{
		if (!IsConnected())
		{
			Connect();
		}

		string playFabId = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
		if (string.IsNullOrEmpty(playFabId) || playFabId == chatUserID)
		{
			return;
		}
		chatUserID = playFabId;
		ConnectChat(playFabId);
	}

	/// <summary>
	/// True during an online match. With requireOpponent the opponent must also still be in the game.
	/// </summary>
	public bool IsMultiPlayer(bool requireOpponent = false)
	{
		if (!multiPlayerMatch || localPlayer == null)
		{
			return false;
		}
		if (requireOpponent)
		{
			return opponentPlayer != null && !opponentPlayer.leftGame && opponentPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Connected;
		}
		return true;
	}

	public PlayerState GetPlayerState(PhotonView photonView)
	{
		if (photonView == null || !IsMultiPlayer())
		{
			return PlayerState.SinglePlayer;
		}
		return photonView.isMine ? PlayerState.MultiplayerMine : PlayerState.MultiplayerRemote;
	}

	public override void Reset()
	{
		base.Reset();
		opponentPlayer = null;
		multiPlayerMatch = false;
		cachedRevengeMessage = null;
		disconnectedInGame = false;
	}

	// ROOMS

	public override void JoinRandomRoom(PhotonHashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0, MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null, string[] expectedUsers = null)
	{
		PublishPlayerProperties();
		base.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, matchingType, typedLobby, sqlLobbyFilter, expectedUsers);
	}

	public override void CreateRoom(string roomName, int maxPlayers, TypedLobby typedLobby = null, RoomOptions roomOptions = null)
	{
		PublishPlayerProperties();
		base.CreateRoom(roomName, maxPlayers, typedLobby, roomOptions);
	}

	/// <summary>
	/// Joins the room with that name; a failure comes back as OnNetworkRoomJoinFailed.
	/// </summary>
	public virtual void JoinRoom(string roomName)
	{
		PublishPlayerProperties();
		PhotonNetwork.JoinRoom(roomName);
	}

	public override void OnJoinedRoom()
	{
		// Each room is a new match: the opponent is whoever is or comes into this room.
		opponentPlayer = null;
		base.OnJoinedRoom();
	}

	public override void OnNetworkPlayerJoined(NetworkPlayer player)
	{
		// A player that was already in the table comes back as null and is not announced again.
		if (player == null)
		{
			return;
		}

		ReadPlayerProperties(player);
		if (!player.isLocal)
		{
			player.isOpponent = true;
			opponentPlayer = player;
		}
		base.OnNetworkPlayerJoined(player);
	}

	private void PublishPlayerProperties()
	{
		PlayerAccount playerAccount = GameEngineSingleton<PlayerAccount>.Instance;
		PlayerAccountProfile profile = playerAccount.userProfile;

		PhotonNetwork.playerName = profile.userDisplayName;

		PhotonHashtable properties = new PhotonHashtable();
		properties[kPropertyPlayFabId] = profile.userPlayerAccountID;
		properties[kPropertyRank] = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(profile.xp).rank;
		properties[kPropertyLocation] = profile.userCountryCode;
		properties[kPropertyAvatarURL] = playerAccount.GetLocalUserAvatarURL();
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	private void ReadPlayerProperties(NetworkPlayer player)
	{
		PhotonHashtable properties = (player.photonPlayer != null) ? player.photonPlayer.CustomProperties : null;
		object value;
		if (properties != null)
		{
			if (properties.TryGetValue(kPropertyPlayFabId, out value) && value != null)
			{
				player.playFabId = value.ToString();
			}
			if (properties.TryGetValue(kPropertyRank, out value) && value != null)
			{
				player.rank = Convert.ToInt32(value);
			}
			if (properties.TryGetValue(kPropertyLocation, out value) && value != null)
			{
				player.location = value.ToString();
			}
			if (properties.TryGetValue(kPropertyAvatarURL, out value) && value != null)
			{
				player.avatarURL = value.ToString();
			}
		}

		PlayerAccount playerAccount = GameEngineSingleton<PlayerAccount>.Instance;
		if (player.isLocal)
		{
			player.spriteProfilePicture = playerAccount.userProfile.userProfilePicture;
		}
		else
		{
			// The default picture shows until the avatar has downloaded.
			player.spriteProfilePicture = playerAccount.userDefaultProfilePicture;
			GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(player.avatarURL, (Sprite sprite) =>
			{
				if (sprite != null)
				{
					player.spriteProfilePicture = sprite;
				}
			});
		}
	}

	// MATCH

	/// <summary>
	/// The master fixes the event and its level for both players.
	/// </summary>
	public override void BuildMatchProperties(Dictionary<string, object> properties)
	{
		EventConfiguration eventConfiguration = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration;
		if (eventConfiguration != null)
		{
			properties["UniqueEventID"] = eventConfiguration.UniqueEventID;
			properties["Level"] = eventConfiguration.eventDefinition.levelDefinition.sceneName;
		}
	}

	/// <summary>
	/// The match starts: what the previous match left behind is cleared.
	/// </summary>
	public override void OnMatchPropertiesReceived()
	{
		base.OnMatchPropertiesReceived();
		multiPlayerMatch = true;
		disconnectedInGame = false;
		cachedRevengeMessage = null;
	}
}
