/*
 * Describes one event collection from title data and answers, for the current player and time,
 * whether it has expired, is locked or disabled, and whether it is new. Expiry combines the
 * collection's own ResetNext with the expiry of each of its event configurations, and a debug list
 * of names can force it. SolveRule evaluates lock rules against the player's rank or coins, the
 * build type and the app version. Per-collection flags are kept in the storage plist under keys
 * built from Name, so two collections with the same Name share those flags.
 */
using System;
using System.Collections.Generic;

public class GameEnginePlayerAccountTitleDataEventCollection
{
	public class LockRule
	{
		public string Family;

		public string Type;

		public string Condition;

		public int Value;

		public string Version;
	}

	public string Name;

	public string Info;

	public DateTime? ResetNext;

	public string Reset;

	public int DisableRankLower;

	public int DisableRankHigher;

	public List<EventConfiguration> EventConfigurations;

	/// <summary>
	/// Starts true and is cleared only by HasJustExpired, so that method reports expiry at most
	/// once per instance.
	/// </summary>
	private bool hasJustExpired;

	/// <summary>
	/// NonSerialized keeps this runtime flag out of serialized data.
	/// </summary>
	[NonSerialized]
	public bool hasChanged;

	public bool HidePrizes;

	public bool HideLeaderboard;

	public bool HideChallenges;

	public List<GameEnginePlayerAccountTitleDataEventCollection.LockRule> LockRules;

	public GameEnginePlayerAccountTitleDataEventCollection()
	{
		this.hasJustExpired = true;
	}

	public bool HasResetTime()
	{
		// Any value other than "Never", null included, counts as having a reset time.
		return !(this.Reset == "Never");
	}

	public bool HasEventCollectionExpired()
	{
		// A name in the debug list forces expiry and overwrites ResetNext with DateTime.MinValue,
		// which also changes the value IsNewerThanLastPlayedResetTime compares against.
		if (GameEngineSingleton<PlayerAccount>.Instance.DEBUG_ExpireEvents.Contains(this.Name))
		{
			this.ResetNext = new DateTime?(DateTime.MinValue);
			return true;
		}
		// Without a ResetNext the collection itself never expires, though its configurations still
		// can.
		if (!this.ResetNext.HasValue)
		{
			return false;
		}
		DateTime dateTime = DateTime.UtcNow;
		// The collection counts as expired once ResetNext is at or before the current UTC time.
		if (this.ResetNext.Value.CompareTo(dateTime) <= 0)
		{
			return true;
		}
		return false;
	}

	public bool HasEventConfigurationExpired()
	{
		// Collections that never reset ignore the expiry of their configurations.
		if (!this.HasResetTime())
		{
			return false;
		}
		foreach (EventConfiguration current in this.EventConfigurations)
		{
			if (current.HasExpired())
			{
				return true;
			}
		}
		return false;
	}

	public bool HasExpired()
	{
		return this.HasEventCollectionExpired() || this.HasEventConfigurationExpired();
	}

	public bool HasJustExpired()
	{
		if (!this.HasExpired())
		{
			return false;
		}
		if (this.hasJustExpired)
		{
			this.hasJustExpired = false;
			return true;
		}
		return false;
	}

	public double GetTimeUntilExpiration(DateTime? utcTime, out string timeRemaining)
	{
		// Ignores the instance and returns GameEngineMisc's result and remaining-time string for
		// utcTime.
		return GameEngineMisc.GetTimeUntilString(utcTime, out timeRemaining);
	}

	public EventConfiguration GetEventConfigurationForUniqueEventID(string uniqueEventID)
	{
		foreach (EventConfiguration current in this.EventConfigurations)
		{
			// Ordinal string equality is used; the first match wins, and null means no
			// configuration matched.
			if (current.UniqueEventID == uniqueEventID)
			{
				return current;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns true when the rule applies to the current player. Type must equal type exactly,
	/// Family picks the value tested (rank, coins, or 0 for "Generic"), and Condition compares that
	/// value. A null or unknown Family or Condition yields false. Example: Family "Rank", Condition
	/// "Higher", Value 10 gives true at rank 12 and false at rank 10.
	/// </summary>
	public bool SolveRule(GameEnginePlayerAccountTitleDataEventCollection.LockRule rule, string type)
	{
		int num = 0;
		if (rule.Type != type)
		{
			return false;
		}
		if (rule.Family != null)
		{
			if (!(rule.Family == "Rank"))
			{
				if (!(rule.Family == "Coins"))
				{
					if (!(rule.Family == "Generic"))
					{
						return false;
					}
					num = 0;
				}
				else
				{
					num = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
				}
			}
			else
			{
				num = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
			}
		}
		else
		{
			return false;
		}
		if (rule.Condition == null)
		{
			return false;
		}
		if (!(rule.Condition == "Higher"))
		{
			if (!(rule.Condition == "Lower"))
			{
				if (!(rule.Condition == "True"))
				{
					if (!(rule.Condition == "False"))
					{
						if (!(rule.Condition == "DebugBuild"))
						{
							if (!(rule.Condition == "MinVersion"))
							{
								if (!(rule.Condition == "MaxVersion"))
								{
									return false;
								}
								// MaxVersion applies when IsVersionLowerOrEqual(rule.Version) is
								// false, and MinVersion mirrors this with IsVersionGreaterOrEqual.
								return !GameEngineMisc.IsVersionLowerOrEqual(rule.Version);
							}
							else
							{
								if (!GameEngineMisc.IsVersionGreaterOrEqual(rule.Version))
								{
									return true;
								}
								return false;
							}
						}
						else
						{
							// Compares the build flag with num read as a boolean. With "Generic"
							// (num 0) the rule applies to non-debug builds; with Rank or Coins,
							// any nonzero value matches debug builds.
							if (GameEngineSingleton<GameProfile>.Instance.isDebugBuild == Convert.ToBoolean(num))
							{
								return true;
							}
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}
			else
			{
				// Lower applies only when num is strictly below Value.
				if (num >= rule.Value)
				{
					return false;
				}
				return true;
			}
		}
		else
		{
			if (num <= rule.Value)
			{
				return false;
			}
			return true;
		}
	}

	public bool IsLocked()
	{
		GameEnginePlayerAccountTitleDataEventCollection.LockRule lockRule;
		return this.IsLocked(out lockRule);
	}

	public bool IsLocked(out GameEnginePlayerAccountTitleDataEventCollection.LockRule ruleLocked)
	{
		ruleLocked = null;
		// Debug builds are never locked, though disable rules still apply to them.
		if (GameEngineSingleton<GameProfile>.Instance.isDebugBuild)
		{
			return false;
		}
		if (this.LockRules != null)
		{
			// Rules are checked in list order, and the first match is returned through ruleLocked;
			// a null list means unlocked.
			foreach (GameEnginePlayerAccountTitleDataEventCollection.LockRule current in this.LockRules)
			{
				if (this.SolveRule(current, "Lock"))
				{
					ruleLocked = current;
					return true;
				}
			}
		}
		return false;
	}

	public bool IsDisabled()
	{
		GameEnginePlayerAccountTitleDataEventCollection.LockRule lockRule;
		return this.IsDisabled(out lockRule);
	}

	public bool IsDisabled(out GameEnginePlayerAccountTitleDataEventCollection.LockRule ruleDisabled)
	{
		ruleDisabled = null;
		if (this.LockRules != null)
		{
			foreach (GameEnginePlayerAccountTitleDataEventCollection.LockRule current in this.LockRules)
			{
				if (this.SolveRule(current, "Disable"))
				{
					ruleDisabled = current;
					return true;
				}
			}
		}
		return false;
	}

	public void SetCachedExpireTimeForEvents()
	{
		foreach (EventConfiguration current in this.EventConfigurations)
		{
			current.SetCachedExpireTime();
		}
	}

	public bool IsNew()
	{
		// Defaults to true, so a collection that was never marked counts as new.
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("EventCollectionNew_" + this.Name, true);
	}

	public void SetNew(bool isNew)
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("EventCollectionNew_" + this.Name, isNew);
		// The plist is saved immediately after each change.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	public bool IsNewerThanLastPlayedResetTime()
	{
		// True when the stored reset time differs from ResetNext, and also when ResetNext is null.
		// SetLastPlayedResetTime stores ResetNext under the same key for this comparison.
		return this.HasResetTime() && GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("EventCollectionLastPlayedResetTime_" + this.Name, DateTime.MinValue).ToUniversalTime().CompareTo(this.ResetNext) != 0;
	}

	public void SetLastPlayedResetTime()
	{
		// Nothing is stored for collections without a reset time or without a ResetNext.
		if (this.HasResetTime() && this.ResetNext.HasValue)
		{
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("EventCollectionLastPlayedResetTime_" + this.Name, this.ResetNext.Value.ToUniversalTime());
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
	}
}
