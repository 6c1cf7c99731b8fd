/*
 * Holds the labels for one prize row: the prize amount, the rank and the name.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventPrizeMoney : MonoBehaviour
{
    public GameEnginePlayerAccountCurrencyLabelRepresentation labelPrize;
    public Text labelRank;
    public Text labelName;

    public EventPrizeMoney()
    {
    }
}
