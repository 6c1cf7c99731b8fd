/*
 * Holds the list of friend entries returned as one result.
 */
using System.Collections.Generic;

public class GameEnginePlayerAccountFriendsListResults
{
	public List<GameEnginePlayerAccountFriendsListEntry> entries;
} // class GameEnginePlayerAccountFriendsListResults
