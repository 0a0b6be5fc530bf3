// Stand-in for the Facebook SDK for Unity (a sign-in and payment service, not rebuilt): no app id is
// configured, and a canvas payment always answers cancelled.
namespace Facebook.Unity
{
	public static class FB
	{
		public static string AppId
		{
			get { return string.Empty; }
		}

		public static class Canvas
		{
			public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId,
				string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
			{
				if (callback != null)
					callback(new PayResult());
			}
		}

		private class PayResult : IPayResult
		{
			public bool Cancelled
			{
				get { return true; }
			}
		}
	}
}
