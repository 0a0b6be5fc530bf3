/*
 * Two search kinds for matching requests; EXISTING is 0 and the default.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Events.Models
{
    public enum MatchingRequestsSearchType
    {
        EXISTING, SIMILAR
    }
}
