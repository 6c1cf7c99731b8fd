/// <summary>
/// Error subtype adding a flag for insufficient funds on purchase.
/// </summary>
public class GameEnginePlayerAccountErrorPurchase : GameEnginePlayerAccountError
{
	public bool insufficientFunds;
} // GameEnginePlayerAccountErrorPurchase
