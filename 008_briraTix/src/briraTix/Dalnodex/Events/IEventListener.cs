/*
 * The in modifier makes this contravariant, so a listener for a base event type also serves
 * derived event types.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Events
{
    public interface IEventListener<in TEvent>
    {
        void HandleEvent(TEvent message);
    }
}
