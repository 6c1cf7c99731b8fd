/// <summary>
/// Settings for each tournament: weekly, daily and ten league tiers, all using one configuration
/// type. PlayerAccountTitleData.UpdateResetTimes looks up resetTime only for WeeklyTournament and
/// DailyTournament; it leaves the league entries alone.
/// </summary>
public class PlayerAccountTitleDataTournamentsConfiguration {

	public PlayerAccountTitleDataTournamentConfiguration WeeklyTournament;
	public PlayerAccountTitleDataTournamentConfiguration DailyTournament;
	
	public PlayerAccountTitleDataTournamentConfiguration LeagueRookie;
	public PlayerAccountTitleDataTournamentConfiguration LeagueTalented;
	public PlayerAccountTitleDataTournamentConfiguration LeagueSkilled;
	public PlayerAccountTitleDataTournamentConfiguration LeagueIntermediate;
	public PlayerAccountTitleDataTournamentConfiguration LeagueSeasoned;
	public PlayerAccountTitleDataTournamentConfiguration LeagueProficient;
	public PlayerAccountTitleDataTournamentConfiguration LeagueExperienced;
	public PlayerAccountTitleDataTournamentConfiguration LeagueAdvanced;
	public PlayerAccountTitleDataTournamentConfiguration LeagueSenior;
	public PlayerAccountTitleDataTournamentConfiguration LeagueExpert;
	
}
