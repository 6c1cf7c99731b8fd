// Stand-in for the Unity engine: PlayerPrefs (a JSON file playerprefs.json in persistentDataPath).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
				return values;
			}
		}
		/// <summary>
		/// Unlike Unity's PlayerPrefs, there are no setters or int and float getters, so values
		/// come only from playerprefs.json.
		/// </summary>
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void Save() { if (values != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented)); }
		internal static void Reset() => values = null;
	}
}
