using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine.Purchasing;

/// <summary>
/// The store's answer to one purchase. product goes back to GameEngineInAppPurchase.ConfirmPurchase;
/// receipt and signature are the Google Play purchase data that the receipt validation sends, and
/// error names the store's failure reason when the purchase did not go through.
/// </summary>
public class GameEngineInAppPurchaseProductResult
{
	public string productId;
	public Product product;
	public string error;
	public string receipt;
	public string signature;
	public string currencyCode;
	public decimal price;

	public GameEngineInAppPurchaseProductResult(Product product_)
	{
		product = product_;
		productId = product.definition.id;
		currencyCode = product.metadata.isoCurrencyCode;
		price = product.metadata.localizedPrice;

		// The store receipt is {"Store", "TransactionID", "Payload"}; on Google Play the payload holds
		// the purchase JSON and its signature.
		if (product.hasReceipt)
		{
			Dictionary<string, object> unifiedReceipt = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(product.receipt);
			receipt = product.receipt;
			if (unifiedReceipt != null && unifiedReceipt.ContainsKey("Payload") && unifiedReceipt["Payload"] != null)
			{
				Dictionary<string, object> payload = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(unifiedReceipt["Payload"].ToString());
				if (payload != null && payload.ContainsKey("json"))
				{
					receipt = payload["json"].ToString();
					signature = payload.ContainsKey("signature") && payload["signature"] != null ? payload["signature"].ToString() : string.Empty;
				}
			}
		}
	}
}
