// Stand-in for Unity IAP (UnityEngine.Purchasing): the only way to mark a product as paid, for a test's own
// call; nothing in the app calls it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public static class TestStore
	{
		private static readonly HashSet<string> paidProductIds = new HashSet<string>();

		public static void SetPaid(string productId, bool paid)
		{
			if (paid)
				paidProductIds.Add(productId);
			else
				paidProductIds.Remove(productId);
		}

		internal static bool IsPaid(Product product)
		{
			return paidProductIds.Contains(product.definition.id);
		}

		internal static void GiveReceipt(Product product)
		{
			product.receipt = JsonConvert.SerializeObject(new { Store = "TestStore", TransactionID = Guid.NewGuid().ToString(), Payload = string.Empty });
		}
	}
}
