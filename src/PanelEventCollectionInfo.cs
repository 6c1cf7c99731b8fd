using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The info view of an event category in MenuOnlineChallenges (also shown for a locked category):
/// name, description, time left and what unlocks it.
/// </summary>
public class PanelEventCollectionInfo : MonoBehaviour
{
	public Text labelName;
	public Text labelInfo;
	public Text labelTime;
	public Text labelLocked;

	[HideInInspector] public EventCollection eventCollection;

	public void SetEventCollection(EventCollection eventCollection_)
	{
		eventCollection = eventCollection_;

		labelName.text = eventCollection.Name;
		labelInfo.text = eventCollection.Info;

		string timeText;
		eventCollection.GetTimeUntilExpiration(eventCollection.ResetNext, out timeText);
		labelTime.text = timeText;

		GameEnginePlayerAccountTitleDataEventCollection.LockRule lockRule;
		if (eventCollection.IsLocked(out lockRule))
		{
			labelLocked.gameObject.SetActive(true);
			switch (lockRule.Family)
			{
				case "Rank":
					labelLocked.text = "排名 " + lockRule.Value;
					break;
				case "Coins":
					labelLocked.text = "硬币 " + lockRule.Value.ToString("N0");
					break;
				default:
					labelLocked.text = "锁定";
					break;
			}
		}
		else
		{
			labelLocked.gameObject.SetActive(false);
		}
	}
}
