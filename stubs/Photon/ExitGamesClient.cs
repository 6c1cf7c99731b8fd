// Stand-in for the Photon client library (ExitGames.Client.Photon): Hashtable, ConnectionProtocol, DebugLevel, SupportClass, OperationResponse.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
	// Photon's Hashtable: a missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		/// <summary>
		/// Hashtable's indexer reads a missing key as null, and DictionaryToString prints each
		/// entry with its key and value type names.
		/// </summary>
		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}

	public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1, WebSocket = 4, WebSocketSecure = 5 }

	public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

	public class SupportClass
	{
		// "{(KeyType)key=(ValueType)value, ...}"
		public static string DictionaryToString(IDictionary dictionary)
		{
			if (dictionary == null) return "null";
			return "{" + string.Join(", ", Entries(dictionary).Select(e => "(" + e.Key.GetType().Name + ")" + e.Key + "=" + (e.Value == null ? "null" : "(" + e.Value.GetType().Name + ")" + e.Value))) + "}";
		}

		internal static IEnumerable<DictionaryEntry> Entries(IDictionary dictionary)
		{
			for (var e = dictionary.GetEnumerator(); e.MoveNext();) yield return e.Entry;
		}
	}

	public class OperationResponse
	{
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
	}
}
