using UnityEngine.Purchasing;

namespace briraTix.InApp
{
    /// <summary>
    /// A product to register with the store, with its id in each store.
    /// </summary>
    public class InAppProductData
    {
        public string productID;
        public string googleProductID;
        public string appleProductID;
        public string macProductID;
        public ProductType productType;
    }
}
