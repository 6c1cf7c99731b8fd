using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The info view of an event in MenuOnlineChallenges: name, fee, prize, XP, the prizes by place
/// and the player's place on the event's leaderboard.
/// </summary>
public class PanelEventInfo : MonoBehaviour
{
	public Text labelName;
	public GameEnginePlayerAccountCurrencyLabelRepresentation labelFee;
	public GameEnginePlayerAccountCurrencyLabelRepresentation labelPrize;
	public Text labelXP;
	public Text labelPrizes;
	public Text labelPosition;

	[HideInInspector] public EventConfiguration eventConfiguration;

	public void SetEventConfiguration(EventConfiguration eventConfiguration_)
	{
		eventConfiguration = eventConfiguration_;

		if (eventConfiguration == null)
		{
			labelName.text = string.Empty;
			labelXP.text = string.Empty;
			labelPrizes.text = string.Empty;
			labelPosition.text = string.Empty;
			return;
		}

		labelName.text = eventConfiguration.eventDefinition != null ? eventConfiguration.eventDefinition.eventName : eventConfiguration.EventID;
		labelFee.SetVirtualCurrency("CN", eventConfiguration.Fee);
		labelPrize.SetVirtualCurrency("CN", eventConfiguration.Prize);
		labelXP.text = "+" + eventConfiguration.XPWin + " / -" + eventConfiguration.XPLose + " XP";

		// One line a place, e.g. "1. 5,000".
		labelPrizes.text = string.Empty;
		bool hidePrizes = eventConfiguration.eventCollection != null && eventConfiguration.eventCollection.HidePrizes;
		if (eventConfiguration.Prizes != null && !hidePrizes)
		{
			for (int i = 0; i < eventConfiguration.Prizes.Count; i++)
			{
				if (eventConfiguration.Prizes[i] > 0)
				{
					labelPrizes.text += (i + 1) + ". " + eventConfiguration.Prizes[i].ToString("N0") + "\n";
				}
			}
		}
	}

	// Reads the cached leaderboard; MenuOnlineChallenges calls this again when it is refreshed.
	public void UpdateLeaderboard()
	{
		labelPosition.text = "-";

		if (eventConfiguration == null)
		{
			return;
		}

		GameEnginePlayerAccountLeaderboardResults results = GameEngineSingleton<PlayerAccount>.Instance.GetCachedLeaderboardEntries(eventConfiguration.Leaderboard);
		if (results != null && results.playerEntry != null)
		{
			labelPosition.text = string.Empty + results.playerEntry.position;
		}
	}
}
