/*
 * Holds one list of SubscriptionProductInfo, which stays null unless assigned.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnInitializedSubscriptions
	{
		public List<SubscriptionProductInfo> listSubscriptionProducts;
	}
}
