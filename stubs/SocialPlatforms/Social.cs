// Stand-in for the game center / social platform (UnityEngine.Social, UnityEngine.SocialPlatforms): no platform is signed in, so every call is logged and answers "not available".
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback) { Debug.Log("Social.ReportScore(" + score + ", " + board + ")"); callback?.Invoke(false); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Debug.Log("Social.ReportProgress(" + achievementID + ", " + progress + ")"); callback?.Invoke(false); }

		class LocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback) { Debug.Log("Social.localUser.Authenticate()"); callback?.Invoke(false); }
		}
	}
}
