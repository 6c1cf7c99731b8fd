/// <summary>
/// A store product as the shop shows it: the price text the store gives for it.
/// </summary>
public class GameEngineInAppPurchaseProduct
{
	public string formattedPrice;
}
