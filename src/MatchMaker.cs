using System.Collections;
using UnityEngine;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// MenuMatch's search for an opponent inside the SQL lobby of the selected event.
/// A random search looks for a room whose rating (rank plus equipment balance, lobby property C0)
/// lies within the range of the title data MatchRanking rule for the player's rank and event. Every
/// "no match" widens the range up to the rule's maximum, then the player opens a room with its own
/// rating and waits. After the rule's timeout alone there it leaves and takes any room of the lobby.
/// A challenge meets in the room named in the challenge data, a revenge in a room named after both
/// players; those rooms are hidden from the random search.
/// </summary>
public class MatchMaker
{
	private const string kRatingProperty = "C0";
	private const int kRangeSteps = 3;
	private const float kDefaultTimeoutInSeconds = 15f;
	private const float kRevengeRetryDelay = 0.5f;

	// Only the newest match maker searches: MenuMatch builds a new one each time it opens.
	private static MatchMaker current = null;

	private GameEngineChallengeRequest challengeRequest;
	private EventConfiguration eventConfiguration;
	private string previousOpponentID;
	private PlayerAccountTitleDataMatchRankingRule rule = null;
	private int rating = 0;
	private int range = 0;
	private bool anyRating = false;
	private int revengeTries = 0;

	public MatchMaker(GameEngineChallengeRequest challengeRequest_)
	{
		current = this;
		challengeRequest = challengeRequest_;
		eventConfiguration = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration;

		NetworkPlayer opponent = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer;
		previousOpponentID = (opponent != null) ? opponent.playFabId : null;
	}

	/// <summary>
	/// The selected board's level weighted with MatchRanking.EquipmentLevelFactor, added to the rank.
	/// </summary>
	public int GetEquipmentBalance()
	{
		PlayerAccountTitleDataMatchRanking matchRanking = GetMatchRanking();
		if (matchRanking == null)
		{
			return 0;
		}
		return Mathf.RoundToInt(GameEngineSingleton<GameProfile>.Instance.GetSelectedBoardIndexSave(0) * matchRanking.EquipmentLevelFactor);
	}

	// Random opponent
	public void Start()
	{
		int rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.xpToRank(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
		rating = rank + GetEquipmentBalance();
		rule = GetRule(rank);
		range = (rule != null) ? rule.RangeMin : 0;
		anyRating = false;

		JoinRandomRoom();
	}

	/// <summary>
	/// Called after a random search found no room.
	/// </summary>
	public void Iterate()
	{
		if (!anyRating && rule != null && range < rule.RangeMax)
		{
			range = Mathf.Min(rule.RangeMax, range + Mathf.Max(1, (rule.RangeMax - rule.RangeMin) / kRangeSteps));
			JoinRandomRoom();
		}
		else
		{
			CreateRoom(System.Guid.NewGuid().ToString(), true);
			GameEngineSingleton<NetworkManager>.Instance.StartCoroutine(SearchAgainAfterTimeout());
		}
	}

	// The sender of a challenge opens the room, the challenged player joins it.
	public void Challenge()
	{
		string roomName = challengeRequest.data["UniqueRoomID"].ToString();
		if (challengeRequest.sendRequest)
		{
			CreateRoom(roomName, false);
		}
		else
		{
			GameEngineSingleton<NetworkManager>.Instance.JoinRoom(roomName);
		}
	}

	/// <summary>
	/// The player with the lower PlayFab id opens the room, the other one joins it and tries again
	/// while it is not there yet.
	/// </summary>
	public void Revenge()
	{
		string ownID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
		if (string.IsNullOrEmpty(previousOpponentID) || string.IsNullOrEmpty(ownID))
		{
			Start();
			return;
		}

		bool opensRoom = string.CompareOrdinal(ownID, previousOpponentID) < 0;
		string roomName = "Revenge_" + (opensRoom ? ownID + "_" + previousOpponentID : previousOpponentID + "_" + ownID) + "_" + eventConfiguration.UniqueEventID;
		if (opensRoom)
		{
			CreateRoom(roomName, false);
		}
		else if (revengeTries++ == 0)
		{
			GameEngineSingleton<NetworkManager>.Instance.JoinRoom(roomName);
		}
		else
		{
			GameEngineSingleton<NetworkManager>.Instance.StartCoroutine(JoinRoomLater(roomName));
		}
	}

	private IEnumerator JoinRoomLater(string roomName)
	{
		yield return new WaitForSeconds(kRevengeRetryDelay);
		if (current == this && !PhotonNetwork.inRoom)
		{
			GameEngineSingleton<NetworkManager>.Instance.JoinRoom(roomName);
		}
	}

	private IEnumerator SearchAgainAfterTimeout()
	{
		float timeout = (rule != null && rule.TimeoutInSeconds > 0) ? rule.TimeoutInSeconds : kDefaultTimeoutInSeconds;
		// Slightly random, so two players waiting in their own rooms do not both leave at once.
		yield return new WaitForSeconds(timeout + Random.Range(0f, 2f));

		NetworkManager networkManager = GameEngineSingleton<NetworkManager>.Instance;
		if (current != this || !PhotonNetwork.inRoom || networkManager.opponentPlayer != null)
		{
			yield break;
		}
		networkManager.LeaveRoom();
		while (PhotonNetwork.inRoom || !PhotonNetwork.connectedAndReady)
		{
			if (current != this || !PhotonNetwork.connected)
			{
				yield break;
			}
			yield return null;
		}
		anyRating = true;
		JoinRandomRoom();
	}

	private void JoinRandomRoom()
	{
		string sqlLobbyFilter = anyRating ? null : kRatingProperty + " >= " + (rating - range) + " AND " + kRatingProperty + " <= " + (rating + range);
		GameEngineSingleton<NetworkManager>.Instance.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, GetLobby(), sqlLobbyFilter, null);
	}

	private void CreateRoom(string roomName, bool visible)
	{
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.IsVisible = visible;
		if (visible)
		{
			roomOptions.CustomRoomProperties = new PhotonHashtable();
			roomOptions.CustomRoomProperties[kRatingProperty] = rating;
			roomOptions.CustomRoomPropertiesForLobby = new string[] { kRatingProperty };
		}
		GameEngineSingleton<NetworkManager>.Instance.CreateRoom(roomName, 2, GetLobby(), roomOptions);
	}

	private TypedLobby GetLobby()
	{
		return new TypedLobby() { Name = eventConfiguration.UniqueEventID, Type = LobbyType.SqlLobby };
	}

	private PlayerAccountTitleDataMatchRankingRule GetRule(int rank)
	{
		PlayerAccountTitleDataMatchRanking matchRanking = GetMatchRanking();
		if (matchRanking == null || matchRanking.Rules == null)
		{
			return null;
		}
		foreach (PlayerAccountTitleDataMatchRankingRule matchRankingRule in matchRanking.Rules)
		{
			if (rank < matchRankingRule.RankMin || rank > matchRankingRule.RankMax)
			{
				continue;
			}
			if (matchRankingRule.Events == null || matchRankingRule.Events.Count == 0 || matchRankingRule.Events.Contains(eventConfiguration.EventID) || matchRankingRule.Events.Contains(eventConfiguration.UniqueEventID))
			{
				return matchRankingRule;
			}
		}
		return null;
	}

	private static PlayerAccountTitleDataMatchRanking GetMatchRanking()
	{
		PlayerAccountTitleData titleData = GameEngineSingleton<PlayerAccount>.Instance.titleData;
		return (titleData != null) ? titleData.MatchRanking : null;
	}
}
