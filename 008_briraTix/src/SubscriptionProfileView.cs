/*
 * Fills a profile card's title, description and purchase button from the user's subscription
 * state. The UserProfile overload first checks a stored free-period end date and otherwise falls
 * back to the UserSubscription overload. The purchase callback also ends in that overload, so
 * every path writes the same three widgets.
 */
using System;
using JetBrains.Annotations;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionProfileView : MonoBehaviour
{
        [SerializeField]
        private Text tittleText;

        [SerializeField]
        private Text descriptionText;
        
        [SerializeField]
        private Button premiumButton;

        public void UpdateSubscriptionStatus(UserProfile userProfile)
        {
                // When TestUserFlag is 0, an unexpired free period takes precedence over any paid
                // subscription. Any nonzero flag skips the date check entirely.
                if (userProfile.TestUserFlag == 0)
                {
                        // The current local time is shifted by ServerOffset before comparing, and
                        // the free period still counts as active on the exact tick of its end
                        // date.
                        if (PlayerPreferencesManager.GetSubscriptionFreeEndDate().Ticks >= DateTime.Now.Subtract(PlayerPreferencesManager.ServerOffset).Ticks)
                        {
                                tittleText.text = "Premium User";
                                descriptionText.text = "Enjoy access to all Premium content not available to regular users of dalnodex. Expires "+PlayerPreferencesManager.GetSubscriptionFreeEndDate().ToString("MMMM dd, yyyy");
                                premiumButton.gameObject.SetActive(false);
                        }
                        else
                        {
                                // An expired free period falls through to the latest active
                                // "Premium" subscription; a null result shows the regular-user
                                // text.
                                UpdateSubscriptionStatus(userProfile.GetLatestActiveSubscription("Premium"));
                        }
                }
                else
                {
                        UpdateSubscriptionStatus(userProfile.GetLatestActiveSubscription("Premium"));
                }
        }

        public void UpdateSubscriptionStatus(UserSubscription subscription)
        {
                // A null subscription means no active premium plan, and the purchase button is
                // shown only in that case.
                tittleText.text = subscription != null ? "Premium Subscriber" : "Regular User";
                descriptionText.text = subscription != null ? 
                        "Thank you for being a premium subscriber! Your support makes production of special content possible!" : 
                        "Thank you for using Dalnodex! By becoming a premium user you can access specially curated songs, albums and lesson plans!\nTry it FREE for a month!";
                premiumButton.gameObject.SetActive(subscription == null);
        }

        [UsedImplicitly]
        public void PurchaseSubscription()
        {
                // The callback passes a success flag and the new subscription; when the flag is
                // false the card is left unchanged.
                SubscriptionPurchasePanel.Show((purchasedSubscription, subscription) =>
                {
                        if (purchasedSubscription)
                        {
                                UpdateSubscriptionStatus(subscription);
                        }
                });
        }
}
