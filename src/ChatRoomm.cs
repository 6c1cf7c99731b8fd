/// <summary>
/// Chat online status values passed to NetworkManager.SetChatOnlineStatus.
/// </summary>
public class ChatRoomm
{
	public static class OnlineStatus
	{
		// Shown while the player is in a game
		public const int Busy = 3;
	}
}
