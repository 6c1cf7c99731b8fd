/// <summary>
/// One friend: player ID, display name and Facebook ID.
/// </summary>
public class GameEnginePlayerAccountFriendsListEntry
{
	public string playerID;
	public string userDisplayName;
	public string facebookID;
} // class GameEnginePlayerAccountFriendsListEntry
