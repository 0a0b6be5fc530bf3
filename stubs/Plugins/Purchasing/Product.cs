// Stand-in for Unity IAP (UnityEngine.Purchasing): a store product, its definition and store texts. The
// stand-in store knows no prices or descriptions, so those texts are empty.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata();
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
		public string localizedPriceString
		{
			get { return string.Empty; }
		}

		public string localizedDescription
		{
			get { return string.Empty; }
		}
	}
}
