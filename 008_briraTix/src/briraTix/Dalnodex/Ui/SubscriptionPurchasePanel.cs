/*
 * Lists the subscriptions on offer and runs a purchase when one is clicked. Setup subscribes the
 * panel to the event bus, and each OnInitializedSubscriptions event adds one pooled
 * SubscriptionPurchaseButton per priced product, wired back to PurchaseSubscription. The static
 * Show stores an optional close callback and activates the panel. PurchaseSubscription posts a
 * purchase request whose finish callback reports the result, closes the panel and shows a dialog;
 * Cancel reports false with no subscription.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using briraTix.Dalnodex.Analytics;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Purchase;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class SubscriptionPurchasePanel : BasePanel, IEventListener<OnInitializedSubscriptions>
    {

        [SerializeField] private Transform subscriptionsParent;

        private Action<bool, UserSubscription> onClosedPopUpWithSubscription;

        public  static void Show(Action<bool, UserSubscription> callback = null)
        {
            // If GuiManager returns no panel of this type, nothing happens and the callback is
            // never called.
            var panel = GuiManager.Instance.GetPanel<SubscriptionPurchasePanel>(PanelType.PurchaseSubscription);
            if(panel != null)
            {
                panel.Setup(callback);
                GuiManager.Instance.ActivatePanel(true, PanelType.PurchaseSubscription);
            }
        }

        public override void Setup()
        {
            base.Setup();
            EventBus.Instance.Subscribe(this);
        }

        private void Setup(Action<bool, UserSubscription> callback = null)
        {
            // Calling without a callback clears the one stored earlier, so a previous caller is no
            // longer notified.
            this.onClosedPopUpWithSubscription = callback;
        }

        public void PurchaseSubscription(SubscriptionProductInfo subscription)
        {

            // The blocker stays up until the request's finish callback runs, which hides it on
            // both outcomes.
            Blocker.Instance.Show("Loading");

            EventBus.Instance.PostEvent(new OnRequestSubscriptionPurchase()
            {
                subscriptionInfo = subscription,
                finishCallback = (sucess, userSubscription, responseType) =>
                {
                    Blocker.Instance.Hide();
                    // Only success reaches the close callback. On failure the panel closes and
                    // shows its dialog without invoking the callback.
                    if (sucess)
                    {
                        if (this.onClosedPopUpWithSubscription != null)
                        {
                            this.onClosedPopUpWithSubscription(true, userSubscription);
                        }
                        Close();
                        ModalPanel.Show("Subscribed", "You have now access to all premium songs. Enjoy!");
                    }
                    else
                    {
                        Close();
                        ModalPanel.Show("Failed", "Purchase failed, please try again");
                    }
                }
            });
        }

        [UsedImplicitly]
        public void Cancel()
        {
            if (this.onClosedPopUpWithSubscription != null)
            {
                this.onClosedPopUpWithSubscription(false, null);
            }
            Close();
        }

        [UsedImplicitly]
        public void ClickMoreIfo()
        {
            Application.OpenURL(DataTransferURL.SubscriptionFaqSite);
        }

        public void HandleEvent(OnInitializedSubscriptions message)
        {
            // Products are sorted by period before buttons are created, so buttons appear in
            // ascending period order; the event's list is replaced by the sorted copy.
            message.listSubscriptionProducts =message.listSubscriptionProducts.OrderBy(s => s.period).ToList();

            foreach (SubscriptionProductInfo subscription in message.listSubscriptionProducts)
            {
                // Products with a null or empty price get no button.
                if (!string.IsNullOrEmpty(subscription.price))
                {
                   
                    var poolItem = PoolManager.instance.Spawn(PoolManager.PoolType.SUBSCRIPTION_PURCHASE_BUTTON);
                    // Nothing here removes buttons added earlier, so each event adds a further set
                    // under subscriptionsParent.
                    poolItem.gameObject.SetActive(true);
                    poolItem.transform.SetParent(this.subscriptionsParent, false);
                    (poolItem.GetComponent<RectTransform>()).localScale = Vector3.one;
                    (poolItem.GetComponent<RectTransform>()).localPosition = Vector3.zero;
                    var subscriptionButtonScript = poolItem.GetComponent<SubscriptionPurchaseButton>();
                    subscriptionButtonScript.Setup(subscription);
                    // The handler is assigned with = rather than +=, which replaces any handler an
                    // earlier use of this pooled button set.
                    subscriptionButtonScript.onClicked = PurchaseSubscription;
                }
            }
        }
    }
}
