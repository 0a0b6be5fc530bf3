// Stand-in for Unity IAP (UnityEngine.Purchasing): a store product, its definition and store texts. The
// stand-in store holds a price and description for the backend stand-in's subscription products; any other
// product has empty texts.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata(definition.id);
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase
		{
			get { return true; }
		}

		public string receipt { get; internal set; }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id)
		{
			this.id = id;
		}

		public string id { get; private set; }
	}

	public class ProductMetadata
	{
		private static readonly Dictionary<string, string[]> prices = new Dictionary<string, string[]>
		{
			{ "premium_monthly", new[] { "₹99.00", "Premium songs and lessons for a month" } },
			{ "premium_yearly", new[] { "₹999.00", "Premium songs and lessons for a year" } }
		};

		private readonly string[] texts;

		internal ProductMetadata(string id)
		{
			texts = prices.TryGetValue(id, out string[] known) ? known : new[] { string.Empty, string.Empty };
		}

		public string localizedPriceString
		{
			get { return texts[0]; }
		}

		public string localizedDescription
		{
			get { return texts[1]; }
		}
	}
}
