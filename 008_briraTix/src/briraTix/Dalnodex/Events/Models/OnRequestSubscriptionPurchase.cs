/*
 * Event payload asking for a subscription purchase, carrying the product and a completion
 * callback.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestSubscriptionPurchase
	{
		public SubscriptionProductInfo subscriptionInfo;
		public Action <bool, UserSubscription, SubscriptionPurchaseResponseType> finishCallback;
	}
}
