using UnityEngine;

/// <summary>
/// Push notifications of the platform (challenge invitations to friends who are offline). This
/// build has no push service: registering does not enable them and nothing is sent.
/// </summary>
public class GameEnginePushNotification : GameEngineSingleton<GameEnginePushNotification>
{
	public void RegisterPushNotifications()
	{
		Debug.Log("GameEnginePushNotification: no push service available");
	}

	public bool ArePushNotificationEnabled()
	{
		return false;
	}

	public void SendPushNotification(string playerID, string text)
	{
		Debug.Log("GameEnginePushNotification: not sent to " + playerID + ": " + text);
	}
}
