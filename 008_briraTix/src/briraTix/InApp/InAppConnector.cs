/*
 * Single connector to Unity IAP, created on first use. Initialize registers each product with its
 * App Store, Google Play and Mac store IDs. Until the store calls OnInitialized, product lookups
 * return null and purchases fail at once. Purchase keeps one pending callback, which
 * ProcessPurchase or OnPurchaseFailed hands the result to and then clears. Restoring goes through
 * the Apple extension.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace briraTix.InApp
{
    /// <summary>
    /// The app's link to the store (Unity IAP): registers the products, buys one and restores what was bought.
    /// </summary>
    public class InAppConnector : IStoreListener
    {
        private static InAppConnector instance;
        private IStoreController storeController;
        private IExtensionProvider storeExtensions;
        /// <summary>
        /// Callback of the purchase in progress; a new Purchase call replaces it.
        /// </summary>
        private Action<bool, Product, string> purchaseCallback;

        /// <summary>
        /// Invoked once the store finishes initializing; initialization failure only logs.
        /// </summary>
        public Action onFinishInitialization;

        public static InAppConnector Instance
        {
            get { return instance ?? (instance = new InAppConnector()); }
        }

        public bool IsInitialized()
        {
            // Set only by OnInitialized, so before or after a failed initialization this stays
            // false.
            return storeController != null;
        }

        public void Initialize(List<InAppProductData> products)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (InAppProductData product in products)
            {
                builder.AddProduct(product.productID, product.productType, new IDs
                {
                    { product.appleProductID, AppleAppStore.Name },
                    { product.googleProductID, GooglePlay.Name },
                    { product.macProductID, MacAppStore.Name }
                });
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public Product GetProduct(string productID)
        {
            return IsInitialized() ? storeController.products.WithID(productID) : null;
        }

        public void Purchase(string productID, Action<bool, Product, string> callback)
        {
            Product product = GetProduct(productID);
            // An unknown or unavailable product, or an uninitialized store, fails synchronously
            // with the product (null if not found) and a message naming the ID.
            if (product == null || !product.availableToPurchase)
            {
                callback(false, product, "Product not available: " + productID);
                return;
            }
            purchaseCallback = callback;
            // The result arrives later through ProcessPurchase or OnPurchaseFailed.
            storeController.InitiatePurchase(product);
        }

        public void RestorePurchases(Action<bool> callback)
        {
            if (!IsInitialized())
            {
                callback(false);
                return;
            }
            // The callback receives the store's restore result.
            storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(callback);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;
            onFinishInitialization?.Invoke();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("In-app store initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Every purchase the store delivers is reported as a success and marked complete,
            // including one with no Purchase call pending; then no callback is told.
            FinishPurchase(true, e.purchasedProduct, null);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            FinishPurchase(false, product, failureReason.ToString());
        }

        private void FinishPurchase(bool success, Product product, string error)
        {
            // The callback is copied and cleared before it runs, so one that starts a new purchase
            // keeps that purchase's new callback.
            Action<bool, Product, string> callback = purchaseCallback;
            purchaseCallback = null;
            callback?.Invoke(success, product, error);
        }
    }
}
