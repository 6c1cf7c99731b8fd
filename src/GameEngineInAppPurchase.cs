using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Real-money purchases through the platform store (Unity IAP). The store starts with the products
/// of the build configuration; any other product id the game asks for is fetched from the store, so
/// a later request finds it. A purchase answers on a later frame through productPurchasedEvent or
/// productFailedEvent, and stays pending until ConfirmPurchase, after its receipt was validated.
/// </summary>
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase>, IStoreListener
{
	public static event Action<GameEngineInAppPurchaseProductResult> productPurchasedEvent;
	public static event Action<GameEngineInAppPurchaseProductResult> productFailedEvent;

	private IStoreController storeController = null;
	private IExtensionProvider storeExtensions = null;
	private bool initializing = false;

	// Product ids asked for that the store did not know yet
	private List<string> requestedProducts = new List<string>();

	// Purchases the store reported as paid and that are not confirmed yet
	private List<Product> pendingProducts = new List<Product>();

	void Awake()
	{
		InitializePurchasing();
	}

	public bool IsInitialized()
	{
		return storeController != null;
	}

	private void InitializePurchasing()
	{
		if (IsInitialized() || initializing)
		{
			return;
		}
		initializing = true;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		GameEngineInAppProductDefinition[] inAppProducts = GameEngine.buildConfiguration.inAppProducts;
		if (inAppProducts != null)
		{
			foreach (GameEngineInAppProductDefinition inAppProduct in inAppProducts)
			{
				builder.AddProduct(inAppProduct.productId, inAppProduct.consumable ? ProductType.Consumable : ProductType.NonConsumable);
			}
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		initializing = false;
		storeController = controller;
		storeExtensions = extensions;
		FetchRequestedProducts();
	}

	public bool ShouldShowInApps()
	{
		return GameEngine.buildConfiguration.inAppSupported && IsInitialized();
	}

	/// <summary>
	/// Null while the store does not know the product; the id is then fetched from the store.
	/// </summary>
	public GameEngineInAppPurchaseProduct GetProductByIdentifier(string productId)
	{
		if (string.IsNullOrEmpty(productId))
		{
			return null;
		}

		Product product = IsInitialized() ? storeController.products.WithID(productId) : null;
		if (product == null)
		{
			if (!requestedProducts.Contains(productId))
			{
				requestedProducts.Add(productId);
				FetchRequestedProducts();
			}
			return null;
		}

		GameEngineInAppPurchaseProduct inAppProduct = new GameEngineInAppPurchaseProduct();
		inAppProduct.formattedPrice = product.metadata.localizedPriceString;
		return inAppProduct;
	}

	private void FetchRequestedProducts()
	{
		if (!IsInitialized())
		{
			return;
		}

		HashSet<ProductDefinition> definitions = new HashSet<ProductDefinition>();
		foreach (string productId in requestedProducts)
		{
			if (storeController.products.WithID(productId) == null)
			{
				definitions.Add(new ProductDefinition(productId, ProductType.Consumable));
			}
		}
		if (definitions.Count > 0)
		{
			storeController.FetchAdditionalProducts(definitions, () => { }, (InitializationFailureReason error) =>
			{
				Debug.LogWarning("GameEngineInAppPurchase: products not available, " + error);
			});
		}
	}

	/// <summary>
	/// False with the error set when the purchase cannot start; otherwise the store answers later
	/// through productPurchasedEvent or productFailedEvent.
	/// </summary>
	public bool PurchaseProduct(string productId, ref string error)
	{
		if (string.IsNullOrEmpty(productId))
		{
			error = "No product";
			return false;
		}
		if (!IsInitialized())
		{
			error = "Store not available";
			InitializePurchasing();
			return false;
		}
		storeController.InitiatePurchase(productId);
		return true;
	}

	/// <summary>
	/// Buys the product at that index of the build configuration's in-app products.
	/// </summary>
	public bool PurchaseProduct(int index)
	{
		string error = string.Empty;
		GameEngineInAppProductDefinition[] inAppProducts = GameEngine.buildConfiguration.inAppProducts;
		if (inAppProducts == null || index < 0 || index >= inAppProducts.Length)
		{
			return false;
		}
		return PurchaseProduct(inAppProducts[index].productId, ref error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (!pendingProducts.Contains(e.purchasedProduct))
		{
			pendingProducts.Add(e.purchasedProduct);
		}
		OnProductPurchased(e.purchasedProduct);

		// Kept pending: ConfirmPurchase completes it once the receipt was validated.
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.LogWarning("GameEngineInAppPurchase: purchase of " + product.definition.id + " failed, " + reason);
		GameEngineInAppPurchaseProductResult result = new GameEngineInAppPurchaseProductResult(product);
		result.error = reason.ToString();
		if (productFailedEvent != null)
		{
			productFailedEvent(result);
		}
	}

	private void OnProductPurchased(Product product)
	{
		GameEngineInAppPurchaseProductResult result = new GameEngineInAppPurchaseProductResult(product);
		if (productPurchasedEvent != null)
		{
			productPurchasedEvent(result);
		}
	}

	/// <summary>
	/// Completes (consumes) a purchase; product may be null, then it is looked up by id.
	/// </summary>
	public void ConfirmPurchase(Product product, string productId)
	{
		if (product == null && IsInitialized())
		{
			product = storeController.products.WithID(productId);
		}
		if (product == null)
		{
			return;
		}
		pendingProducts.Remove(product);
		if (IsInitialized())
		{
			storeController.ConfirmPendingPurchase(product);
		}
	}

	/// <summary>
	/// Hands paid purchases that were never confirmed to the listeners again, so their receipts get
	/// validated.
	/// </summary>
	public void ProcessPendingPurchases()
	{
		foreach (Product product in new List<Product>(pendingProducts))
		{
			OnProductPurchased(product);
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			InitializePurchasing();
			return;
		}
		storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions((bool success) =>
		{
			Debug.Log("GameEngineInAppPurchase: restore purchases " + (success ? "done" : "failed"));
		});
	}
}
