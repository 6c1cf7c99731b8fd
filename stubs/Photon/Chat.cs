// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): ChatClient over the local relay, its listener, states, user status and authentication values.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ExitGames.Client.Photon.Chat
{
	/// <summary>
	/// Only four states exist in this stub, while Photon Chat also reports name-server and
	/// authentication steps.
	/// </summary>
	public enum ChatState { Uninitialized, ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnected }

	public static class ChatUserStatus
	{
		public const int Online = 2;
	}

	public class AuthenticationValues
	{
		public string UserId { get; set; }
		public AuthenticationValues(string userId) { UserId = userId; }
	}

	public interface IChatClientListener
	{
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	// Private messages between user ids and the status of friends; the listener hears of them in Service().
	public class ChatClient
	{
		static readonly List<ChatClient> live = new List<ChatClient>();
		readonly IChatClientListener listener;
		readonly Queue<JObject> inbox = new Queue<JObject>();
		RelayLink link;

		public ChatState State { get; private set; } = ChatState.Uninitialized;

		/// <summary>
		/// The protocol argument is ignored in this stub and the connection always goes through the
		/// local relay, unlike Photon Chat, which connects with the chosen protocol.
		/// </summary>
		public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp) { this.listener = listener; }

		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			PhotonHandler.Ensure();
			link?.Close();
			inbox.Clear();
			State = ChatState.ConnectingToFrontEnd;
			link = RelayLink.Open(new JObject { ["op"] = "hello", ["kind"] = "chat", ["user"] = authValues?.UserId }, inbox);
			if (link == null) { State = ChatState.Disconnected; inbox.Enqueue(new JObject { ["ev"] = "lost" }); return false; }
			if (!live.Contains(this)) live.Add(this);
			return true;
		}

		public void Disconnect()
		{
			if (link == null) return;
			link.Close();
			link = null;
			State = ChatState.Disconnected;
			inbox.Enqueue(new JObject { ["ev"] = "lost" });
		}

		public void Service()
		{
			if (link != null)
			{
				link.Poll();
				if (link.Closed) { link.Close(); link = null; State = ChatState.Disconnected; inbox.Enqueue(new JObject { ["ev"] = "lost" }); }
			}
			while (inbox.Count > 0)
			{
				var m = inbox.Dequeue();
				switch ((string)(m["ev"] ?? m["op"]))
				{
					case "hello":
						if (link == null) break;
						State = ChatState.ConnectedToFrontEnd;
						listener.OnChatStateChange(State);
						listener.OnConnected();
						break;
					case "lost":
						listener.OnChatStateChange(ChatState.Disconnected);
						listener.OnDisconnected();
						break;
					case "status":
						listener.OnStatusUpdate((string)m["user"], (int)m["status"], true, RelayWire.Dec(m["msg"]));
						break;
					case "pm":
						listener.OnPrivateMessage((string)m["from"], RelayWire.Dec(m["msg"]), (string)m["channel"]);
						break;
				}
			}
		}

		public bool AddFriends(string[] friends) => Send(new JObject { ["op"] = "friends", ["users"] = new JArray(friends) });

		public bool RemoveFriends(string[] friends) => Send(new JObject { ["op"] = "unfriend", ["users"] = new JArray(friends) });

		public bool SetOnlineStatus(int status, object message) => Send(new JObject { ["op"] = "status", ["status"] = status, ["msg"] = RelayWire.Enc(message) });

		/// <summary>
		/// The encrypt flag is ignored in this stub, so the message is sent as is, unlike Photon
		/// Chat, which sends it encrypted when the flag is set.
		/// </summary>
		public bool SendPrivateMessage(string target, object message, bool encrypt) => Send(new JObject { ["op"] = "pm", ["to"] = target, ["msg"] = RelayWire.Enc(message) });

		bool Send(JObject msg) => link != null && link.Call(msg, false) != null;

		// The pump is gone (EngineHost.Reset): every chat connection ends without callbacks.
		internal static void CloseAll()
		{
			foreach (var c in live) { c.link?.Close(); c.link = null; c.inbox.Clear(); c.State = ChatState.Disconnected; }
			live.Clear();
		}
	}
}
