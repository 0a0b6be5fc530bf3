/*
 * The store a product is sold through; GooglePlay is 0 and the default.
 */
using UnityEngine;

namespace briraTix.Monetization
{
    public enum briraTixProductStores
    {
        GooglePlay,
        MacAppStore,
        AppSpecificServer
    }
}
