// Stand-in for the game center / social platform (UnityEngine.Social, UnityEngine.SocialPlatforms): no platform is signed in, so every call is recorded and answers "not available".
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		// Host side: every call made, e.g. "ReportScore(1200, leaderboard)".
		public static readonly List<string> calls = new List<string>();

		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback) { calls.Add("ReportScore(" + score + ", " + board + ")"); callback?.Invoke(false); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { calls.Add("ReportProgress(" + achievementID + ", " + progress + ")"); callback?.Invoke(false); }

		class LocalUser : ILocalUser
		{
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) { calls.Add("Authenticate()"); callback?.Invoke(false); }
		}
	}
}
