/*
 * Loads the store's subscription list from the server and registers each active entry whose type
 * is not "points" with the in-app connector. When the connector reports that initialization has
 * finished, it copies the storefront's localized price and description onto those entries and
 * posts OnInitializedSubscriptions. A purchase runs in two stages: first the connector buys the
 * product, then the server validates the receipt, and the outcome is mapped to a response type for
 * the caller. The subscriptionProductsList field is shared state: it is set when the server list
 * arrives and is then changed in place with the storefront prices.
 */
using System;
using System.Collections.Generic;
using briraTix.InApp;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.Purchasing;

namespace briraTix.Dalnodex.InApp
{
    public class InAppController : BaseController
    {
        private List<SubscriptionProductInfo> subscriptionProductsList = new List<SubscriptionProductInfo>();

        public void Initialize()
        {
            // When the connector is already initialized, nothing happens. Otherwise all of the
            // setup runs later, inside the server callback.
            if (!InAppConnector.Instance.IsInitialized())
            {
                /// Get Products from Server
                DataManager.Instance.GetStoreSubscriptions((listSubscriptions) =>
                {
                    subscriptionProductsList = listSubscriptions;

                    /// Subscribe to the event to fill the needed parameters for the subscription
                    InAppConnector.Instance.onFinishInitialization -= HandleInitializationFinished;
                    InAppConnector.Instance.onFinishInitialization += HandleInitializationFinished;

                    // The converted list holds only active, non-"points" entries, so only
                    // subscriptions are registered with the store.
                    InAppConnector.Instance.Initialize(ConvertSubscriptionsToProducts(listSubscriptions));
                });
            }
        }

        public bool IsInitialized()
        {
            return InAppConnector.Instance.IsInitialized();
        }

        public void RestoreProducts(Action<bool> finishCallback)
        {
            InAppConnector.Instance.RestorePurchases(finishCallback);
        }

        private void HandleInitializationFinished()
        {
            // Prices are filled before the event is posted, so listeners receive entries that
            // already carry their store strings.
            FillSubscriptionProductsWithPrice();

            EventBus.Instance.PostEvent<OnInitializedSubscriptions>(new OnInitializedSubscriptions() { listSubscriptionProducts = subscriptionProductsList });
        }
        
        /// <summary>
        /// Builds a Subscription-type descriptor for each active entry whose type is not "points".
        /// A null or empty input gives an empty list. It also stores the input in the field, so the
        /// later price fill walks this same list.
        /// </summary>
        private List<InAppProductData> ConvertSubscriptionsToProducts(List<SubscriptionProductInfo> subscriptions)
        {
            List<InAppProductData> productList = new List<InAppProductData>();

            subscriptionProductsList = subscriptions;
            if(subscriptions != null && subscriptions.Count > 0)
            {
                foreach(SubscriptionProductInfo info in subscriptions)
                {
                    // Example: entries {type "points", active}, {another type, inactive} and
                    // {another type, active} yield one product, from the third entry.
                    if(info.type != "points" && info.active)
                    {
                        productList.Add(new InAppProductData()
                        {
                            productID = info.productID,
                            googleProductID = info.googleID,
                            appleProductID = info.appleID,
                            macProductID = info.macID,
                            productType = ProductType.Subscription
                        });
                    }
                }
            }

            return productList;
        }

        /// <summary>
        /// Uses the same filter as the conversion, so only products handed to the connector are
        /// looked up. Each entry is changed in place, so the objects posted in the event carry the
        /// localized strings. A product the store does not return keeps its earlier price and
        /// description, and only a log line is written.
        /// </summary>
        private void FillSubscriptionProductsWithPrice()
        {
            /// We need to fill the subscriptions products list with the price and description that we got from the storefront
            foreach(SubscriptionProductInfo info in subscriptionProductsList)
            {
                if(info.type != "points" && info.active)
                {
                    var product = InAppConnector.Instance.GetProduct(info.productID);
                    if(product != null)
                    {
                        info.price = product.metadata.localizedPriceString;
                        info.description = product.metadata.localizedDescription;
                    }
                    else
                    {
                        Debug.Log("Product is null in store: " + info.productID);
                    }
                }
            }
        }

        /// <summary>
        /// The callback receives one of three outcomes. If the store purchase fails, it gets
        /// (false, null, ERROR). If the server validates the receipt, it gets (true, subscription,
        /// PURCHASED). If validation fails, it gets (false, whatever subscription the server
        /// returned, FRAUDULENT_PURCHASED).
        /// </summary>
        public void PurchaseSubscription(UserProfile userProfile, SubscriptionProductInfo subscriptionProductInfo, Action<bool, UserSubscription, SubscriptionPurchaseResponseType> finishCallbackWithReceipt)
        {
            InAppConnector.Instance.Purchase(subscriptionProductInfo.productID, (isCompletedSucessfuly, purchasedProduct, errorResponse) =>
            {
                if (isCompletedSucessfuly)
                {
                    string walletID = string.Empty;
                    // The store purchase is keyed by productID, but validation sends the entry's
                    // id together with the receipt from the purchased product.
                    DataManager.Instance.ValidateSubscription(userProfile, subscriptionProductInfo.id, walletID, purchasedProduct.receipt, (p_validated, p_subscription, serverResponse) =>
                    {
                        if (p_validated)
                        {
                            finishCallbackWithReceipt(true, p_subscription, SubscriptionPurchaseResponseType.PURCHASED);
                        }
                        else
                        {
                            finishCallbackWithReceipt(false, p_subscription, SubscriptionPurchaseResponseType.FRAUDULENT_PURCHASED);
                        }
                    });
                }
                else
                {
                    finishCallbackWithReceipt(false, null, SubscriptionPurchaseResponseType.ERROR);
                }
            });
        }
    }
}
