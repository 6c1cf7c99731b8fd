/*
 * Settings for one event inside a collection, plus its runtime leaderboard state. Expiry depends
 * on leaderboardResetTime, which is filled either from the player account's cache by
 * SetCachedExpireTime or by a callback-based fetch in UpdateLeaderboardResetTime. Until one of
 * them supplies a future time, the event counts as expired.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;

public class GameEnginePlayerAccountTitleDataEventConfiguration
{
	public bool Disabled;

	public string EventID;

	public string UniqueEventID;

	public int Fee;

	public int Prize;

	public int XPWin;

	public int XPLose;

	public int LockRank;

	public string Leaderboard;

	public string PromotionText = string.Empty;

	public List<int> Prizes;

	public bool ShowVideoButton;

	public EventDefinition eventDefinition;

	public EventCollection eventCollection;

	[NonSerialized]
	public bool joinedLobby;

	public List<int> Tees;

	private DateTime? leaderboardResetTime;

	public bool updatingLeaderboard;

	public GameEnginePlayerAccountTitleDataEventConfiguration()
	{
	}

	public bool IsLocked()
	{
		// A LockRank of zero or less never locks. For example, LockRank 5 locks players below rank
		// 5.
		return this.LockRank > 0 && this.LockRank > GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
	}

	public void FetchLeaderboard()
	{
		GameEngineSingleton<PlayerAccount>.Instance.ClearAndUpdateLederboard(this.Leaderboard);
	}

	public bool HasExpired()
	{
		if (GameEngineSingleton<PlayerAccount>.Instance.DEBUG_ExpireEvents.Contains(this.Leaderboard))
		{
			return true;
		}
		DateTime dateTime = DateTime.UtcNow;
		// Only a known reset time later than now keeps the event live; a null reset time counts as
		// expired.
		if (this.leaderboardResetTime.HasValue && this.leaderboardResetTime.Value.CompareTo(dateTime) > 0)
		{
			return false;
		}
		return true;
	}

	public void UpdateLeaderboardResetTime()
	{
		// Prevents overlapping requests. Both callbacks clear the flag, and a failure also clears
		// the reset time, so the event then reads as expired.
		if (this.updatingLeaderboard)
		{
			return;
		}
		this.updatingLeaderboard = true;
		GameEngineSingleton<PlayerAccount>.Instance.GetResetTime(this.Leaderboard, delegate(DateTime? result)
		{
			this.updatingLeaderboard = false;
			this.leaderboardResetTime = result;
		}, delegate
		{
			this.updatingLeaderboard = false;
			this.leaderboardResetTime = null;
		});
	}

	public void SetCachedExpireTime()
	{
		this.leaderboardResetTime = GameEngineSingleton<PlayerAccount>.Instance.GetCachedResetTime(this.Leaderboard);
	}
}
