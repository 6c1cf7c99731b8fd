/// <summary>
/// Chat online status values passed to NetworkManager.SetChatOnlineStatus.
/// </summary>
public class ChatRoomm
{
	public static class OnlineStatus
	{
		// Shown while the player is in a game (the free ride passes the same 3 with "Playing")
		public const int Busy = 3;
	}
}
