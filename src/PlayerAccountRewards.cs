/*
 * A plain holder for one reward: its item, texts, currency, amount and item definition.
 */
using PlayFab;
using PlayFab.ClientModels;

public class PlayerAccountRewards {

	public string item;
	public string rewardText;
	public string rewardHeader;
	public string currency;
	public int value;
	public GameEngineItemDefinition itemDefinition;
	
}
