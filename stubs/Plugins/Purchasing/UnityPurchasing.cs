// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: the store lists the products it is
// given and answers unpaid — no product is owned, every purchase fails as cancelled and a restore finds
// nothing — unless a test's own call to TestStore.SetPaid says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store(listener, builder.products.Select(d => new Product(d)).ToArray());
			foreach (Product product in store.products.all.Where(TestStore.IsPaid))
				TestStore.GiveReceipt(product);
			listener.OnInitialized(store, store);
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener listener;

			public Store(IStoreListener listener, Product[] products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				if (product == null)
					listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				else if (!TestStore.IsPaid(product))
					listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
				else
				{
					TestStore.GiveReceipt(product);
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T extension ? extension : default(T);
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				List<Product> paid = products.all.Where(TestStore.IsPaid).ToList();
				foreach (Product product in paid)
				{
					TestStore.GiveReceipt(product);
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				if (callback != null)
					callback(paid.Count > 0);
			}
		}
	}
}
