// Stand-in for the PlayFab SDK: PlayFab.Json (JsonWrapper, PlayFabSimpleJson), handing on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace PlayFab.Json
{
	public static class JsonWrapper
	{
		public static T DeserializeObject<T>(string json) => PlayFabSimpleJson.DeserializeObject<T>(json);
	}

	// A nested object or array comes back as a JObject/JArray (ToString() is its JSON), numbers as long or
	// double, true/false as bool; date strings stay strings unless the target member is a DateTime.
	public static class PlayFabSimpleJson
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			DateParseHandling = DateParseHandling.None,
			NullValueHandling = NullValueHandling.Ignore,
			DateTimeZoneHandling = DateTimeZoneHandling.Utc,
		};

		public static T DeserializeObject<T>(string json, object jsonSerializerStrategy = null) => JsonConvert.DeserializeObject<T>(json, Settings);
	}
}
