// Stand-in for PUN classic: PhotonNetwork (connection, lobbies, rooms, players, RPCs, instantiation) over the local relay, and its settings and room types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Client state lives in static fields. Requests go to the relay through a RelayLink. Answers and
/// events queue in inbox until the handler calls Pump, and Pump hands each one to Apply. Apply
/// updates the room, players and views, then calls same-named callback methods on the active
/// MonoBehaviours. Instantiate and local RPC targets act at once and also send a request. Shutdown
/// clears this state without any callbacks.
/// </summary>
public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10 }

public enum DisconnectCause { ExceptionOnConnect = 1023, DisconnectByServerTimeout = 1041 }

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

public class ServerSettings
{
	public enum HostingOption { PhotonCloud = 1, BestRegion = 4 }
	public HostingOption HostType = HostingOption.BestRegion;
	public CloudRegionCode PreferredRegion;
	public ConnectionProtocol Protocol;
	public string ChatAppID = "";
}

public class NetworkingPeer
{
	public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;
}

// Type holds the game's LobbyType value (the enum is the game's own, so it is kept as an Enum here).
public class TypedLobby
{
	public string Name = "";
	public Enum Type;
}

public class TypedLobbyInfo : TypedLobby
{
	public int PlayerCount;
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public bool IsOpen = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
	public string Name { get; internal set; }
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterId;
}

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	/// <summary>
	/// BackgroundTimeout, MaxResendsBeforeDisconnect and QuickResends are only stored in this stub
	/// and nothing here reads them, unlike PUN, which applies them to its connection.
	/// </summary>
	public static float BackgroundTimeout = 60f;
	public static int MaxResendsBeforeDisconnect = 5;
	public static int QuickResends;
	// While false nothing received is delivered: it waits, in order, until it is true again.
	public static bool isMessageQueueRunning = true;

	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true);
	public static Room room { get; private set; }
	public static TypedLobby lobby { get; private set; } = new TypedLobby();
	public static List<TypedLobbyInfo> LobbyStatistics { get; private set; } = new List<TypedLobbyInfo>();
	public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;

	public static bool connected => link != null && connectionStateDetailed >= ClientState.ConnectedToMaster && connectionStateDetailed <= ClientState.Leaving;
	public static bool connectedAndReady => link != null && (connectionStateDetailed == ClientState.ConnectedToMaster || connectionStateDetailed == ClientState.JoinedLobby || connectionStateDetailed == ClientState.Joined);
	public static bool inRoom => room != null;
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	public static PhotonPlayer[] playerList => room != null ? room.players.OrderBy(p => p.ID).ToArray() : new[] { player };

	static RelayLink link;
	static readonly Queue<JObject> inbox = new Queue<JObject>();
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly List<KeyValuePair<GameObject, int>> instantiated = new List<KeyValuePair<GameObject, int>>();
	static readonly Dictionary<(Type, string), MethodInfo> callbacks = new Dictionary<(Type, string), MethodInfo>();
	static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();
	static bool insideLobby;
	static int lastViewSubId;

	// Connects to the relay (hosting it when none answers). Without one: OnFailedToConnectToPhoton and OnDisconnectedFromPhoton.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionStateDetailed);
			return false;
		}
		PhotonHandler.Ensure();
		connectionStateDetailed = ClientState.ConnectingToMasterserver;
		// The gameVersion argument is never sent, so unlike PUN, clients with different game
		// versions are not kept apart.
		link = RelayLink.Open(new JObject { ["op"] = "hello", ["kind"] = "pun", ["nick"] = player.NickName }, inbox);
		if (link == null) inbox.Enqueue(new JObject { ["ev"] = "fail" });
		return true;
	}

	public static void Disconnect()
	{
		if (link == null) return;
		link.Close();
		link = null;
		connectionStateDetailed = ClientState.Disconnecting;
		inbox.Enqueue(new JObject { ["ev"] = "closed" });
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!Ready("JoinLobby")) return false;
		lobby = typedLobby ?? new TypedLobby();
		return Request(new JObject { ["op"] = "lobby", ["name"] = lobby.Name, ["type"] = LobbyType(lobby) }, true);
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		roomOptions = roomOptions ?? new RoomOptions();
		return EnterRoom("create", new JObject
		{
			["name"] = roomName, ["max"] = roomOptions.MaxPlayers, ["open"] = roomOptions.IsOpen, ["visible"] = roomOptions.IsVisible,
			["props"] = RelayWire.Enc(roomOptions.CustomRoomProperties ?? new Hashtable()),
			["lobbyProps"] = new JArray(roomOptions.CustomRoomPropertiesForLobby ?? new string[0]), ["lobby"] = LobbyJson(typedLobby)
		});
	}

	public static bool JoinRoom(string roomName) => EnterRoom("join", new JObject { ["name"] = roomName });

	// No room fits: OnPhotonRandomJoinFailed with 32760. The filter applies in SQL lobbies (see RelaySql).
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, Enum matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		return EnterRoom("random", new JObject
		{
			["props"] = RelayWire.Enc(expectedCustomRoomProperties ?? new Hashtable()), ["max"] = expectedMaxPlayers,
			["mode"] = matchingType == null ? 0 : Convert.ToInt32(matchingType), ["lobby"] = LobbyJson(typedLobby), ["sql"] = sqlLobbyFilter
		});
	}

	public static bool LeaveRoom()
	{
		if (room == null || connectionStateDetailed != ClientState.Joined)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() is only possible in a room. State: " + connectionStateDetailed);
			return false;
		}
		connectionStateDetailed = ClientState.Leaving;
		return Request(new JObject { ["op"] = "leave" }, true);
	}

	// Takes the player's buffered RPCs out of the room's cache, so later joiners do not get them.
	public static void RemoveRPCs(PhotonPlayer targetPlayer)
	{
		if (room != null) Request(new JObject { ["op"] = "rmrpc", ["actor"] = targetPlayer.ID });
	}

	// Builds Resources.Load(prefabName) here at once and on the others (and later joiners) from the relay.
	public static Object Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (room == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed); return null; }
		var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
		var ids = new int[prefab.GetComponentsInChildren<PhotonView>(true).Length];
		for (int i = 0; i < ids.Length; i++)
		{
			do ids[i] = player.ID * 1000 + ++lastViewSubId; while (views.ContainsKey(ids[i]) && views[ids[i]] != null);
		}
		Request(new JObject { ["op"] = "inst", ["prefab"] = prefabName, ["pos"] = RelayWire.Enc(position), ["rot"] = RelayWire.Enc(rotation), ["data"] = RelayWire.Enc(data), ["views"] = new JArray(ids) });
		return Build(prefab, position, rotation, data, ids, player);
	}

	internal static void Register(PhotonView view)
	{
		if (view.viewID != 0) views[view.viewID] = view;
	}

	internal static void Unregister(PhotonView view)
	{
		PhotonView known;
		if (views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view)) views.Remove(view.viewID);
	}

	internal static PhotonPlayer Find(int id) => room?.players.FirstOrDefault(p => p.ID == id);

	internal static void Merge(Hashtable into, Hashtable changes)
	{
		if (changes == null) return;
		foreach (var kv in changes)
			if (kv.Value == null) into.Remove(kv.Key); else into[kv.Key] = kv.Value;
	}

	// All/AllBuffered (and MasterClient on the master) run here at once; the rest goes through the relay.
	internal static void Rpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (room == null) { Debug.LogError("PhotonView.RPC \"" + methodName + "\" can only be sent in rooms. State: " + connectionStateDetailed); return; }
		parameters = parameters ?? new object[0];
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && player.IsMasterClient);
		string to = target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer ? "all" : target == PhotonTargets.MasterClient ? (local ? null : "master") : "others";
		bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer;
		if (to != null) Request(new JObject { ["op"] = "rpc", ["view"] = view.viewID, ["m"] = methodName, ["a"] = RelayWire.Enc(parameters), ["to"] = to, ["buf"] = buffered });
		if (local) Execute(view.viewID, methodName, parameters, player);
	}

	// A request to the relay; answer: whether the answer goes to the pump.
	internal static bool Request(JObject msg, bool answer = false)
	{
		if (link == null) { Debug.LogError("Photon: operation " + msg["op"] + " needs a connection. State: " + connectionStateDetailed); return false; }
		PhotonHandler.Ensure();
		return link.Call(msg, answer) != null;
	}

	static bool Ready(string what)
	{
		if (connectedAndReady && room == null) return true;
		Debug.LogError(what + " failed. Client is not on the master server or not yet ready. State: " + connectionStateDetailed);
		return false;
	}

	static bool EnterRoom(string op, JObject msg)
	{
		if (!Ready(op == "create" ? "CreateRoom" : op == "join" ? "JoinRoom" : "JoinRandomRoom")) return false;
		msg["op"] = op;
		msg["nick"] = player.NickName;
		msg["pprops"] = RelayWire.Enc(player.CustomProperties);
		connectionStateDetailed = ClientState.Joining;
		return Request(msg, true);
	}

	static int LobbyType(TypedLobby l) => l.Type == null ? 0 : Convert.ToInt32(l.Type);
	static JToken LobbyJson(TypedLobby l) => l == null ? JValue.CreateNull() : new JObject { ["name"] = l.Name, ["type"] = LobbyType(l) };

	// Run by the pump each frame: delivers what had arrived by then (answers to requests made meanwhile wait a frame).
	internal static void Pump()
	{
		if (link != null)
		{
			link.Poll();
			if (link.Closed) { link.Close(); link = null; inbox.Enqueue(new JObject { ["ev"] = "lost" }); }
		}
		for (int n = inbox.Count; n > 0 && isMessageQueueRunning && inbox.Count > 0; n--) Apply(inbox.Dequeue());
	}

	// The pump is gone (EngineHost.Reset): end the session without callbacks.
	internal static void Shutdown()
	{
		link?.Close();
		link = null;
		inbox.Clear();
		views.Clear();
		instantiated.Clear();
		room = null;
		player = new PhotonPlayer(true);
		lobby = new TypedLobby();
		LobbyStatistics = new List<TypedLobbyInfo>();
		insideLobby = false;
		isMessageQueueRunning = true;
		lastViewSubId = 0;
		connectionStateDetailed = ClientState.PeerCreated;
	}

	static void Apply(JObject m)
	{
		var kind = (string)(m["ev"] ?? m["op"]);
		switch (kind)
		{
			case "hello":
				player.UserId = (string)m["user"];
				// Unlike PUN's best-region hosting, no regions are pinged here: the region is the
				// preferred one under PhotonCloud and eu otherwise.
				networkingPeer.CloudRegion = PhotonServerSettings.HostType == ServerSettings.HostingOption.PhotonCloud ? PhotonServerSettings.PreferredRegion : CloudRegionCode.eu;
				connectionStateDetailed = ClientState.ConnectedToMaster;
				Callback("OnConnectedToPhoton");
				Callback("OnConnectedToMaster");
				break;
			case "fail":
				connectionStateDetailed = ClientState.Disconnected;
				Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				Callback("OnDisconnectedFromPhoton");
				break;
			case "lost":
			case "closed":
				LeftRoomCleanup();
				insideLobby = false;
				connectionStateDetailed = ClientState.Disconnected;
				if (kind == "lost") Callback("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
				Callback("OnDisconnectedFromPhoton");
				break;
			case "lobby":
				if (m["err"] != null) { Debug.LogError("JoinLobby failed: " + m["msg"]); break; }
				insideLobby = true;
				if (connectionStateDetailed == ClientState.ConnectedToMaster) connectionStateDetailed = ClientState.JoinedLobby;
				Callback("OnJoinedLobby");
				break;
			case "create":
			case "join":
			case "random":
				if (m["err"] != null)
				{
					connectionStateDetailed = insideLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
					Callback(kind == "create" ? "OnPhotonCreateRoomFailed" : kind == "join" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed", (short)(int)m["err"], (string)m["msg"]);
					break;
				}
				var r = new Room { Name = (string)m["room"], masterId = (int)m["master"] };
				player.ID = (int)m["actor"];
				foreach (JObject pj in m["players"]) r.players.Add((int)pj["actor"] == player.ID ? player : Remote(pj));
				room = r;
				insideLobby = false;
				connectionStateDetailed = ClientState.Joined;
				Callback("OnJoinedRoom");
				break;
			case "leave":
				LeftRoomCleanup();
				connectionStateDetailed = ClientState.ConnectedToMaster;
				Callback("OnConnectedToMaster");
				break;
			case "stats":
				LobbyStatistics = m["lobbies"].Select(l => new TypedLobbyInfo { Name = (string)l["name"], PlayerCount = (int)l["players"] }).ToList();
				Callback("OnLobbyStatisticsUpdate");
				break;
		}
		if (room == null) return;
		switch (kind)
		{
			case "entered":
				var joined = Remote((JObject)m["player"]);
				room.players.Add(joined);
				Callback("OnPhotonPlayerConnected", joined);
				break;
			case "left":
				var gone = Find((int)m["actor"]);
				if (gone == null) break;
				room.players.Remove(gone);
				foreach (var kv in instantiated.Where(kv => kv.Value == gone.ID).ToList()) { instantiated.Remove(kv); if (kv.Key != null) Object.Destroy(kv.Key); }
				room.masterId = (int)m["master"];
				Callback("OnPhotonPlayerDisconnected", gone);
				break;
			case "rpc":
				Execute((int)m["view"], (string)m["m"], (object[])RelayWire.Dec(m["a"]), Find((int)m["from"]));
				break;
			case "inst":
				var prefab = Resources.Load((string)m["prefab"], typeof(GameObject)) as GameObject;
				if (prefab == null) { Debug.LogError("Photon: received an instantiation of " + m["prefab"] + " but there is no such prefab in Resources"); break; }
				Build(prefab, (Vector3)RelayWire.Dec(m["pos"]), (Quaternion)RelayWire.Dec(m["rot"]), (object[])RelayWire.Dec(m["data"]), m["views"].ToObject<int[]>(), Find((int)m["from"]) ?? new PhotonPlayer(false) { ID = (int)m["from"] });
				break;
			case "pprops":
				var target = Find((int)m["actor"]);
				if (target == null) break;
				if (!target.IsLocal) Merge(target.CustomProperties, RelayWire.DecTable(m["props"]));
				if (m["nick"] != null && m["nick"].Type != JTokenType.Null) target.nick = (string)m["nick"];
				break;
		}
	}

	static PhotonPlayer Remote(JObject pj) => new PhotonPlayer(false) { ID = (int)pj["actor"], nick = (string)pj["nick"], UserId = (string)pj["user"], CustomProperties = RelayWire.DecTable(pj["props"]) };

	// Out of the room: what was instantiated over the network goes.
	static void LeftRoomCleanup()
	{
		room = null;
		player.ID = -1;
		foreach (var kv in instantiated) if (kv.Key != null) Object.Destroy(kv.Key);
		instantiated.Clear();
		lastViewSubId = 0;
	}

	// The prefab's views get their ids, owner and data before the copy wakes up (as PUN does), then the copy says OnPhotonInstantiate.
	static GameObject Build(GameObject prefab, Vector3 position, Quaternion rotation, object[] data, int[] ids, PhotonPlayer owner)
	{
		var pvs = prefab.GetComponentsInChildren<PhotonView>(true);
		var saved = pvs.Select(v => (v.viewIdField, v.ownerIdField, v.instantiationDataField)).ToArray();
		for (int i = 0; i < pvs.Length && i < ids.Length; i++) { pvs[i].viewIdField = ids[i]; pvs[i].ownerIdField = owner.ID; pvs[i].instantiationDataField = data; }
		GameObject go;
		try { go = (GameObject)Object.Instantiate(prefab, position, rotation); }
		finally { for (int i = 0; i < pvs.Length; i++) (pvs[i].viewIdField, pvs[i].ownerIdField, pvs[i].instantiationDataField) = saved[i]; }
		var made = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < made.Length && i < ids.Length; i++) { made[i].ownerIdField = owner.ID; made[i].instantiationDataField = data; made[i].viewID = ids[i]; }
		instantiated.Add(new KeyValuePair<GameObject, int>(go, owner.ID));
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// Every [PunRPC] method of that name on the view's object whose parameters fit, with a PhotonMessageInfo last if it asks for one.
	static void Execute(int viewId, string methodName, object[] args, PhotonPlayer sender)
	{
		PhotonView view;
		if (!views.TryGetValue(viewId, out view) || view == null)
		{
			Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewId + " but this PhotonView does not exist!");
			return;
		}
		bool found = false;
		foreach (var mb in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (mb == null) continue;
			foreach (var mi in RpcMethods(mb.GetType()).Where(x => x.Name == methodName))
			{
				var ps = mi.GetParameters();
				bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
				if (!(withInfo || ps.Length == args.Length) || !Fits(ps, args)) continue;
				found = true;
				Invoke(mi, mb, withInfo ? args.Concat(new object[] { new PhotonMessageInfo(sender) }).ToArray() : args);
				break;
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewId + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + args.Length + " argument(s)");
	}

	static bool Fits(ParameterInfo[] ps, object[] args)
	{
		for (int i = 0; i < args.Length; i++)
			if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
		return true;
	}

	static MethodInfo[] RpcMethods(Type type)
	{
		MethodInfo[] found;
		if (rpcMethods.TryGetValue(type, out found)) return found;
		var list = new List<MethodInfo>();
		for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(mi => mi.IsDefined(typeof(PunRPC), true) && !list.Any(x => x.GetBaseDefinition() == mi.GetBaseDefinition())));
		return rpcMethods[type] = list.ToArray();
	}

	// PUN's classic callbacks go by name to every active MonoBehaviour that has one: no parameters, the arguments, or them as one object[].
	static void Callback(string name, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
		{
			if (mb == null) continue;
			var mi = CallbackMethod(mb.GetType(), name);
			if (mi == null) continue;
			var ps = mi.GetParameters();
			if (ps.Length == 0) Invoke(mi, mb, null);
			else if (ps.Length == args.Length && Fits(ps, args)) Invoke(mi, mb, args);
			else if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) Invoke(mi, mb, new object[] { args });
		}
	}

	static MethodInfo CallbackMethod(Type type, string name)
	{
		MethodInfo mi;
		if (callbacks.TryGetValue((type, name), out mi)) return mi;
		for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour) && mi == null; t = t.BaseType)
			mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && !x.ContainsGenericParameters);
		return callbacks[(type, name)] = mi;
	}

	static void Invoke(MethodInfo mi, object target, object[] args)
	{
		try { mi.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
	}
}
