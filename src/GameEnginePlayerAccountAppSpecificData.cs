/// <summary>
/// Holds a value tagged with a platform and a version, both "All" by default. GetValue returns the
/// last entry matching "All" or "Android" and "All" or the current game version, else defaultValue,
/// including for a null or empty list.
/// </summary>
public class GameEnginePlayerAccountAppSpecificData<T>
{
	public string Platform = "All";
	public string Version = "All";
	public T Value;



	public static T GetValue (System.Collections.Generic.List<GameEnginePlayerAccountAppSpecificData<T> > list, T defaultValue)
	{
		T result = defaultValue;

		if (list == null || list.Count == 0) {

			return result;
		} // if

		foreach (GameEnginePlayerAccountAppSpecificData<T> item in list) {

			if (item.Platform != "All" && item.Platform != "Android") {

				continue;
			} // if

			if (item.Version != "All" && item.Version != GameEngine.buildConfiguration.gameVersion) {

				continue;
			} // if

			result = item.Value;
		} // foreach

		return result;
	} // getValue



	public static void Test (T value)
	{
	} // test
} // class GameEnginePlayerAccountAppSpecificData
