// Stand-in for Unity IAP (UnityEngine.Purchasing): the products a store was initialised with.
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		internal ProductCollection(Product[] products)
		{
			all = products;
		}

		public Product[] all { get; private set; }

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}
}
