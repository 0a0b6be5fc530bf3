/*
 * Initialization error codes; NONE comes last, so the zero default is AppNotKnown, not NONE.
 */
using UnityEngine;

namespace briraTix.Monetization
{
    public enum briraTixInitializationError
    {
        AppNotKnown,
        PurchasingUnavailable,
        NoProductsAvailable,
        NoUserSuplied,
        FindIfTestUserFailed,
        NONE
    }
}
