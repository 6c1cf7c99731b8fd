/// <summary>
/// Handed to the purchase success callback; the purchase itself shows up in the inventory.
/// </summary>
public class GameEnginePurchaseItemResult
{
	public GameEnginePurchaseItemResult()
	{
	}
}
