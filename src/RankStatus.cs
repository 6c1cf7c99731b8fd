using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A rank badge: the rank number on the picture of its league.
/// </summary>
public class RankStatus : MonoBehaviour
{
	public Text labelRank;
	public Image imageRank;

	// No rank known (yet): an empty badge.
	public void SetRank()
	{
		labelRank.text = string.Empty;
		imageRank.sprite = null;
	}

	public void SetRank(int rank)
	{
		labelRank.text = string.Empty + rank;

		RankDefinition rankDefinition = GameEngineSingleton<GameProfile>.Instance.rankDefinition;
		League league = rankDefinition != null ? rankDefinition.GetLeagueForRank(rank) : null;
		imageRank.sprite = league != null ? league.sprite : null;
	}

	public void SetRank(RankInfo rankInfo)
	{
		labelRank.text = string.Empty + rankInfo.rank;
		imageRank.sprite = rankInfo.league != null ? rankInfo.league.sprite : null;
	}
}
