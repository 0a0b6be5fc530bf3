/*
 * Store product for a subscription, with one ID each for Apple, Google and Mac, plus a price
 * string and a period.
 */
namespace briraTix.Dalnodex.Models
{
	public class SubscriptionProductInfo
	{
		public string id;
		public string productID;
		public string appleID;
		public string googleID;
		public string macID;
		public string type;
		public string reference;
		public string name;
		public string price;
		public string description;
		public int period;
		public bool active;
	}
}
