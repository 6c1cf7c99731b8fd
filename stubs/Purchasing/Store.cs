// Stand-in for Unity IAP (UnityEngine.Purchasing): the billing store; it answers on a later frame, and every purchase fails unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	internal class Store : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
	{
		readonly IStoreListener listener;
		readonly ProductCollection collection = new ProductCollection();

		internal Store(IStoreListener listener) { this.listener = listener; }

		internal void Add(IEnumerable<ProductDefinition> definitions)
		{
			foreach (var d in definitions)
				if (collection.WithID(d.id) == null) collection.list.Add(new Product(d));
		}

		public ProductCollection products => collection;

		public void InitiatePurchase(string productId)
		{
			Product product = collection.WithID(productId);
			if (product == null)
			{
				Later(() => listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable));
				return;
			}
			Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}

		// Nothing is ever paid, so no purchase is pending.
		public void ConfirmPendingPurchase(Product product) { }

		public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
		{
			Later(() => { Add(additionalProducts); successCallback?.Invoke(); });
		}

		public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);

		// Nothing was ever paid, so there is nothing to restore.
		public void RestoreTransactions(Action<bool> callback) { Later(() => callback?.Invoke(true)); }

		// Delivery on a later frame of the player loop.
		internal static void Later(Action action)
		{
			if (frames == null)
			{
				var go = new GameObject("UnityPurchasing");
				Object.DontDestroyOnLoad(go);
				frames = go.AddComponent<Frames>();
			}
			frames.queue.Add((Time.frameCount, action));
		}
		static Frames frames;

		internal class Frames : MonoBehaviour
		{
			internal readonly List<(int frame, Action action)> queue = new List<(int, Action)>();
			void Update()
			{
				var due = queue.Where(q => q.frame < Time.frameCount).ToList();
				queue.RemoveAll(q => q.frame < Time.frameCount);
				foreach (var q in due) q.action();
			}
		}
	}
}
