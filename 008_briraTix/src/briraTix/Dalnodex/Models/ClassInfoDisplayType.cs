/*
 * Two display kinds: TITLE is 0 and the default, PRODUCER is 1.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Models
{
    public enum ClassInfoDisplayType
    {
        TITLE,
        PRODUCER
    }
}
