// Stand-in for the Photon cloud (master/game servers and Photon Chat): a plain relay on 127.0.0.1, hosted by the first game process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;

// Lobbies, rooms, players, the master client, buffered RPCs and instantiations, and chat (private messages, friends'
// online status). One thread per client; one lock over all state. A request's effects on other clients are written
// before its answer; events for the requester itself that follow the answer travel inside it ("then").
internal static class PhotonRelay
{
	/// <summary>
	/// Host opens a loopback listener, and its Accept thread starts a Serve thread for each
	/// connection. Serve reads one JSON message per line and passes it to Handle under gate, which
	/// sends back an answer whose re is the request's id; an exception becomes an answer carrying
	/// err and msg. Drop runs when the connection ends. It takes a game peer out of its room, and
	/// for a chat peer it reports a zero status to everyone who listed it as a friend. RelaySql
	/// filters random joins only for lobbies whose type value is 2.
	/// </summary>
	sealed class Peer
	{
		internal Socket sock;
		internal bool chat, dead;
		internal string user, nick = "";
		internal int actor, status;
		internal Room room;
		internal (string name, int type)? lobby;
		internal Hashtable props = new Hashtable();
		internal readonly HashSet<string> friends = new HashSet<string>();
		internal JToken statusMsg;
	}

	sealed class Room
	{
		internal string name;
		internal (string name, int type) lobby;
		internal int max, nextActor = 1, master;
		internal long order;
		internal bool open, visible;
		internal Hashtable props;
		internal string[] lobbyProps;
		internal readonly List<Peer> players = new List<Peer>();
		internal readonly List<JObject> cache = new List<JObject>();
	}

	static readonly object gate = new object();
	static TcpListener listener;
	static readonly List<Peer> peers = new List<Peer>();
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	static readonly List<(string name, int type)> lobbies = new List<(string, int)>();
	static readonly Dictionary<string, Peer> chatUsers = new Dictionary<string, Peer>();
	static readonly System.Random random = new System.Random();
	static long roomOrder;

	// Starts listening in this process; false when the port is taken (another process hosts it, or something else).
	internal static bool Host(int port)
	{
		lock (gate)
		{
			if (listener != null) return ((IPEndPoint)listener.LocalEndpoint).Port == port;
			try { listener = new TcpListener(IPAddress.Loopback, port); listener.Start(); }
			catch (SocketException) { listener = null; return false; }
		}
		new Thread(Accept) { IsBackground = true, Name = "Photon relay" }.Start();
		Console.Error.WriteLine("Photon relay stand-in: listening on 127.0.0.1:" + port);
		return true;
	}

	static void Accept()
	{
		for (;;)
		{
			Socket s;
			try { s = listener.AcceptSocket(); } catch (Exception) { return; }
			s.NoDelay = true;
			s.SendTimeout = 10000;
			var p = new Peer { sock = s };
			new Thread(() => Serve(p)) { IsBackground = true, Name = "Photon relay client" }.Start();
		}
	}

	static void Serve(Peer p)
	{
		lock (gate) peers.Add(p);
		try
		{
			var reader = new StreamReader(new NetworkStream(p.sock), new UTF8Encoding(false));
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JObject msg = null;
				try { msg = RelayWire.Parse(line); lock (gate) Handle(p, msg); }
				catch (Exception e) when (!(e is IOException))
				{
					Console.Error.WriteLine("Photon relay stand-in: " + e.Message);
					lock (gate) Send(p, new JObject { ["re"] = msg?["id"], ["op"] = msg?["op"], ["err"] = -2, ["msg"] = e.Message });
				}
			}
		}
		catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
		lock (gate) Drop(p);
	}

	static void Send(Peer p, JObject m)
	{
		if (p.dead) return;
		try { p.sock.Send(RelayWire.Bytes(m)); }
		catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { p.dead = true; p.sock.Close(); }
	}

	static void Handle(Peer p, JObject m)
	{
		var op = (string)m["op"];
		var re = new JObject { ["re"] = m["id"], ["op"] = op };
		var then = new JArray();
		Room r = p.room;
		switch (op)
		{
			case "hello":
				p.chat = (string)m["kind"] == "chat";
				p.user = string.IsNullOrEmpty((string)m["user"]) ? Guid.NewGuid().ToString() : (string)m["user"];
				p.nick = (string)m["nick"] ?? "";
				re["relay"] = "photon";
				re["user"] = p.user;
				if (p.chat)
				{
					chatUsers[p.user] = p;
					p.status = 2;
					Status(p);
				}
				else then.Add(Stats(p));
				break;
			case "lobby":
				if (r != null) { Fail(re, -3, "Already in a room."); break; }
				p.lobby = ((string)m["name"] ?? "", (int)m["type"]);
				if (!lobbies.Contains(p.lobby.Value)) lobbies.Add(p.lobby.Value);
				then.Add(Stats(p));
				break;
			case "leave":
				Leave(p);
				p.lobby = null;
				then.Add(Stats(p));
				break;
			case "create":
			case "join":
			case "random":
				if (r != null) { Fail(re, -3, "Already in a room."); break; }
				var lobby = m["lobby"] is JObject lj ? ((string)lj["name"] ?? "", (int)lj["type"]) : p.lobby ?? ("", 0);
				if (op == "create")
				{
					var name = string.IsNullOrEmpty((string)m["name"]) ? Guid.NewGuid().ToString() : (string)m["name"];
					if (rooms.ContainsKey(name)) { Fail(re, 32766, "A game with the specified id already exist."); break; }
					r = rooms[name] = new Room
					{
						name = name, lobby = lobby, max = (int)m["max"], open = (bool)m["open"], visible = (bool)m["visible"], order = ++roomOrder,
						props = RelayWire.DecTable(m["props"]), lobbyProps = m["lobbyProps"].ToObject<string[]>()
					};
					if (!lobbies.Contains(lobby)) lobbies.Add(lobby);
				}
				else if (op == "join")
				{
					if (!rooms.TryGetValue((string)m["name"] ?? "", out r)) { Fail(re, 32758, "Game does not exist"); break; }
					if (!r.open) { Fail(re, 32764, "Game closed"); r = null; break; }
					if (r.max > 0 && r.players.Count >= r.max) { Fail(re, 32765, "Game full"); r = null; break; }
				}
				else
				{
					var expected = RelayWire.DecTable(m["props"]);
					int max = (int)m["max"];
					string sql = (string)m["sql"];
					var fits = rooms.Values.Where(x => x.lobby == lobby && x.open && x.visible && (x.max == 0 || x.players.Count < x.max) && (max == 0 || x.max == max)
						&& expected.All(e => x.lobbyProps.Contains(e.Key as string) && RelaySql.Same(x.props[e.Key], e.Value))
						&& (string.IsNullOrEmpty(sql) || lobby.Item2 != 2 || RelaySql.Match(sql, x.props, x.lobbyProps))).OrderBy(x => x.order).ToList();
					if (fits.Count == 0) { Fail(re, 32760, "No match found"); break; }
					r = (int)m["mode"] == 2 ? fits[random.Next(fits.Count)] : fits[0];
				}
				Enter(p, r, m, re, then);
				break;
			case "rpc":
			case "inst":
				if (r == null) break;
				var ev = new JObject { ["ev"] = op, ["from"] = p.actor };
				foreach (var key in op == "rpc" ? new[] { "view", "m", "a" } : new[] { "prefab", "pos", "rot", "data", "views" }) ev[key] = m[key];
				var to = op == "inst" ? "others" : (string)m["to"];
				foreach (var o in r.players.ToList())
					if (to == "all" || (to == "others" && o != p) || (to == "master" && o.actor == r.master)) Send(o, ev);
				if (op == "inst" || (bool)m["buf"]) r.cache.Add(ev);
				break;
			case "rmrpc":
				if (r != null) r.cache.RemoveAll(e => (string)e["ev"] == "rpc" && (int)e["from"] == (int)m["actor"]);
				break;
			case "pprops":
				var target = r?.players.FirstOrDefault(x => x.actor == (int)m["actor"]);
				if (target == null) break;
				PhotonNetwork.Merge(target.props, RelayWire.DecTable(m["props"]));
				if (m["nick"] != null) target.nick = (string)m["nick"];
				foreach (var o in r.players.ToList()) Send(o, new JObject { ["ev"] = "pprops", ["actor"] = target.actor, ["props"] = m["props"], ["nick"] = m["nick"] });
				break;
			case "friends":
				foreach (var f in m["users"].ToObject<string[]>())
				{
					p.friends.Add(f);
					Peer fp;
					if (chatUsers.TryGetValue(f, out fp) && fp.status > 0) then.Add(StatusEvent(fp));
				}
				break;
			case "unfriend":
				foreach (var f in m["users"].ToObject<string[]>()) p.friends.Remove(f);
				break;
			case "status":
				p.status = (int)m["status"];
				p.statusMsg = m["msg"];
				Status(p);
				break;
			case "pm":
				Peer dest;
				if (chatUsers.TryGetValue((string)m["to"] ?? "", out dest))
					Send(dest, new JObject { ["ev"] = "pm", ["from"] = p.user, ["msg"] = m["msg"], ["channel"] = p.user + ":" + (string)m["to"] });
				break;
			default:
				Fail(re, -2, "Unknown operation " + op);
				break;
		}
		if (then.Count > 0) re["then"] = then;
		Send(p, re);
	}

	static void Fail(JObject re, int code, string msg) { re["err"] = code; re["msg"] = msg; }

	static JObject PlayerJson(Peer p) => new JObject { ["actor"] = p.actor, ["nick"] = p.nick, ["user"] = p.user, ["props"] = RelayWire.Enc(p.props) };

	// The requester joins the room: the others hear of it first, its answer holds the room and the buffered events.
	static void Enter(Peer p, Room r, JObject m, JObject re, JArray then)
	{
		p.lobby = null;
		p.room = r;
		p.actor = r.nextActor++;
		if (m["nick"] != null) p.nick = (string)m["nick"];
		p.props = RelayWire.DecTable(m["pprops"]);
		if (r.players.Count == 0) r.master = p.actor;
		foreach (var o in r.players.ToList()) Send(o, new JObject { ["ev"] = "entered", ["player"] = PlayerJson(p) });
		r.players.Add(p);
		re["room"] = r.name;
		re["actor"] = p.actor;
		re["master"] = r.master;
		re["players"] = new JArray(r.players.Select(PlayerJson));
		foreach (var e in r.cache) then.Add(e.DeepClone());
		Stats(p);
	}

	// Out of the room: its buffered events go, the others hear of it (with the master client, switched if it left).
	static void Leave(Peer p)
	{
		var r = p.room;
		if (r == null) return;
		int actor = p.actor;
		r.players.Remove(p);
		p.room = null;
		p.actor = 0;
		r.cache.RemoveAll(e => (int)e["from"] == actor);
		if (r.players.Count == 0) { rooms.Remove(r.name); return; }
		if (r.master == actor) r.master = r.players.Min(x => x.actor);
		foreach (var o in r.players.ToList()) Send(o, new JObject { ["ev"] = "left", ["actor"] = actor, ["master"] = r.master });
	}

	static void Drop(Peer p)
	{
		peers.Remove(p);
		p.dead = true;
		try { p.sock.Close(); } catch (SocketException) { }
		if (!p.chat && p.user != null) { Leave(p); Stats(p); }
		Peer cp;
		if (p.chat && p.user != null && chatUsers.TryGetValue(p.user, out cp) && cp == p)
		{
			chatUsers.Remove(p.user);
			p.status = 0;
			p.statusMsg = null;
			Status(p);
		}
	}

	// Players per lobby (in it or in its rooms), sent to every PUN client outside a room; the one for p is returned.
	static JObject Stats(Peer p)
	{
		var ev = new JObject
		{
			["ev"] = "stats",
			["lobbies"] = new JArray(lobbies.Select(l => new JObject
			{
				["name"] = l.name, ["type"] = l.type,
				["players"] = peers.Count(x => !x.chat && x.room == null && x.lobby == l) + rooms.Values.Where(x => x.lobby == l).Sum(x => x.players.Count)
			}))
		};
		foreach (var o in peers.ToList())
			if (o != p && !o.chat && o.user != null && o.room == null) Send(o, ev);
		return ev;
	}

	static JObject StatusEvent(Peer p) => new JObject { ["ev"] = "status", ["user"] = p.user, ["status"] = p.status, ["msg"] = p.statusMsg };

	// Tells everyone who has p as a friend.
	static void Status(Peer p)
	{
		var ev = StatusEvent(p);
		foreach (var o in chatUsers.Values.ToList())
			if (o != p && o.friends.Contains(p.user)) Send(o, ev);
	}
}

// The SQL lobby filter over the lobby-listed room properties C0..C9: comparisons (= == <> != < > <= >=) of properties,
// numbers and quoted strings, with AND, OR, NOT and parentheses. A missing property compares false.
internal sealed class RelaySql
{
	static readonly Regex Token = new Regex(@"\G\s*(<=|>=|<>|!=|==|=|<|>|\(|\)|'(?:[^']|'')*'|""[^""]*""|-?\d+(?:\.\d+)?|[A-Za-z_]\w*)");
	readonly List<string> toks = new List<string>();
	readonly Hashtable props;
	readonly string[] listed;
	int pos;

	RelaySql(string sql, Hashtable props, string[] listed)
	{
		this.props = props;
		this.listed = listed;
		int at = 0;
		for (Match t; (t = Token.Match(sql, at)).Success; at = t.Index + t.Length) toks.Add(t.Groups[1].Value);
		if (sql.Substring(at).Trim().Length > 0) throw new FormatException("SQL filter: cannot read \"" + sql.Substring(at) + "\"");
	}

	internal static bool Match(string sql, Hashtable props, string[] listed)
	{
		var s = new RelaySql(sql, props, listed);
		bool v = s.Or();
		if (s.pos < s.toks.Count) throw new FormatException("SQL filter: unexpected \"" + s.toks[s.pos] + "\"");
		return v;
	}

	internal static bool Same(object a, object b) => Equals(Value(a), Value(b));

	static object Value(object v) => v is string || v == null ? v : v is IConvertible ? Convert.ToDouble(v, CultureInfo.InvariantCulture) : null;

	bool Is(string word) => pos < toks.Count && string.Equals(toks[pos], word, StringComparison.OrdinalIgnoreCase);
	string Next() => pos < toks.Count ? toks[pos++] : throw new FormatException("SQL filter ends too early");

	bool Or() { bool v = And(); while (Is("OR")) { pos++; bool w = And(); v = v || w; } return v; }
	bool And() { bool v = Not(); while (Is("AND")) { pos++; bool w = Not(); v = v && w; } return v; }
	bool Not()
	{
		if (Is("NOT")) { pos++; return !Not(); }
		if (Is("(")) { pos++; bool v = Or(); if (Next() != ")") throw new FormatException("SQL filter: ) expected"); return v; }
		object a = Operand();
		string op = Next();
		object b = Operand();
		if (a == null || b == null || a.GetType() != b.GetType()) return false;
		int c = a is string sa ? string.CompareOrdinal(sa, (string)b) : ((double)a).CompareTo((double)b);
		switch (op)
		{
			case "=": case "==": return c == 0;
			case "<>": case "!=": return c != 0;
			case "<": return c < 0;
			case ">": return c > 0;
			case "<=": return c <= 0;
			case ">=": return c >= 0;
		}
		throw new FormatException("SQL filter: unknown comparison " + op);
	}

	object Operand()
	{
		string t = Next();
		if (t[0] == '\'') return t.Substring(1, t.Length - 2).Replace("''", "'");
		if (t[0] == '"') return t.Substring(1, t.Length - 2);
		if (char.IsDigit(t[0]) || t[0] == '-') return double.Parse(t, CultureInfo.InvariantCulture);
		if (Regex.IsMatch(t, @"^[Cc]\d$")) { var key = t.ToUpperInvariant(); return listed.Contains(key) ? Value(props[key]) : null; }
		throw new FormatException("SQL filter: unknown name " + t);
	}
}
