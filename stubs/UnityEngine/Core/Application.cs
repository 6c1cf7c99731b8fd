// Stand-in for the Unity engine: Application (data folder from GAME_DATA_DIR, an Android player outside the editor).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".skategame");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static string identifier => "com.skategame";
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		// Quit is recorded for the host (EngineHost.QuitRequested); OnApplicationQuit and the PlayerPrefs save follow at the frame's end.
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			if (PlayerLoop.inFrame) PlayerLoop.quitPending = true; else PlayerLoop.DoQuit();
		}
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}
}
