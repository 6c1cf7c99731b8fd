/*
 * One tournament's settings; resetTime is filled at runtime by UpdateResetTimes for the weekly and
 * daily tournaments.
 */
using System;

public class PlayerAccountTitleDataTournamentConfiguration {

	public int[] Ranks;
	public string StatisticName;
	public DateTime? resetTime;
	public string ShortName;
	public bool ShowInHeader;
	
}
