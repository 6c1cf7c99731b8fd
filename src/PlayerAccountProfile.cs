/*
 * Exposes one player's statistics and currency balances as read-only int properties. Each value is
 * fetched from the PlayerAccount singleton on every access, with this profile passed along.
 * Nothing is cached in this class.
 */
using PlayFab;
using PlayFab.ClientModels;

public class PlayerAccountProfile : GameEnginePlayerAccountProfile {
	
	
	public PlayerAccountProfile(bool _isLocalUser = false) : base(_isLocalUser) {
		
	}
	
	public int xp{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("XP", 0, this);
		}
	}
	
	/// <summary>
	/// Returns the constant 99 whatever the player data holds.
	/// </summary>
	public int rank{
		get{
			return 99;
		}
	}
	
	/// <summary>
	/// Balances are looked up by two-letter codes: CN for coins and CA for cash.
	/// </summary>
	public int coins{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance("CN", this);
		}
	}
	
	public int cash {
		get {
			return GameEngineSingleton<PlayerAccount>.Instance.GetVirtualCurrencyBalance("CA", this);
		}
	}	
			
	public int winsTotal{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("Wins", 0, this);
		}
	}
	
	/// <summary>
	/// Sums three tournament statistics. For example, 2 weekly, 5 daily and 1 league win give 8.
	/// </summary>
	public int wonTournaments{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("WonWeeklyTournaments", 0, this)
				 + GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("WonDailyTournaments", 0, this) 
				 + GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("WonLeagueTournaments", 0, this);
		}
	}
	
	public int wonEvents{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("WonEvents", 0, this);
		}
	}
	
	public int losesTotal{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("Loses", 0, this);
		}
	}
	
	public int wonCoinsTotal{
		get{
			return GameEngineSingleton<PlayerAccount>.Instance.GetPlayerStatisticValue("WonCoinsTotal", 0, this);
		}
	}
	
}
