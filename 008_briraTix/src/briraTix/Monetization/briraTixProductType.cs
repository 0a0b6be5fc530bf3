/*
 * Product kinds; Consumable is the zero default.
 */
using UnityEngine;

namespace briraTix.Monetization
{
    public enum briraTixProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
