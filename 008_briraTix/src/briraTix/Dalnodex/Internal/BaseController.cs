/*
 * Base for controllers, giving subclasses a shorthand that posts an event on the shared EventBus.
 */
using UnityEngine;
using briraTix.Dalnodex.Events;

namespace briraTix.Dalnodex.Internal
{
    public class BaseController
    {
        public BaseController()
        {
        }

        protected void PostEvent<TEvent>(TEvent message) where TEvent : class
        {
            EventBus.Instance.PostEvent(message);
        }
    }
}
