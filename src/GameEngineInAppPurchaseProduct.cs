/// <summary>
/// A store product as the shop shows it: its id and the price text the store gives for it.
/// </summary>
public class GameEngineInAppPurchaseProduct
{
	public string productId;
	public string formattedPrice;
}
