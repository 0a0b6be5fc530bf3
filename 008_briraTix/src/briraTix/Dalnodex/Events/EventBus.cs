using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace briraTix.Dalnodex.Events
{
    public class EventBus
    {
        private readonly Dictionary<Type, List<object>> listeners;
        private List<Type> eventTypes;

        private static EventBus instance;
        /// <summary>
        /// Built on first access.
        /// </summary>
        public static EventBus Instance => instance ?? (instance = new EventBus());

        private EventBus()
        {
            listeners = new Dictionary<Type, List<object>>();
            CreateListOfTypes();
        }
    
        public void Initialize()
        {
        

        }

        /// <summary>
        /// Populate list with all event types from the event models
        /// </summary>
        void CreateListOfTypes()
        {
            // Only classes in this exact namespace of the executing assembly become event types;
            // structs or models elsewhere can never be subscribed to. The scan runs once, in the
            // constructor.
            var types = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && t.Namespace == "briraTix.Dalnodex.Events.Models");
            eventTypes = types.ToList();
        }


        /// <summary>
        /// Subscribe to an event, checks if object has valid declarations of IEventListener to add to event dictionary
        /// </summary>
        /// <param name="listener">The object to subscribe</param>
        public void Subscribe(object listener)
        {
            foreach (Type item in eventTypes)
            {
                Type type = typeof(IEventListener<>).MakeGenericType(item);
                // The match is on the exact closed interface, so a listener implementing
                // IEventListener for several models is entered once under each.
                if (listener.GetType().GetInterfaces().Contains(type))
                {
                    AddEntry(item, listener);
                }
            }
        }
        
        /// <summary>
        /// Add entry to dictionary for subscriber and create a list so it can contain multiple subscribers
        /// </summary>
        /// <param name="type"> Type of event</param>
        /// <param name="listener"> and subscriber of it</param>
        void AddEntry(Type type, object listener)
        {
            if (!listeners.ContainsKey(type))
            {
                listeners.Add(type, new List<object>());
            }

            // Subscribing the same object twice leaves one entry.
            if (!listeners[type].Contains(listener))
            {
                listeners[type].Add(listener);
            }
        }

        /// <summary>
        /// Remove subscriber from event
        /// </summary>
        /// <param name="listener">the object to remove</param>
        public void Unsubscribe(object listener)
        {
            foreach (var entry in listeners)
            {
                if (entry.Value.Contains(listener))
                {
                    entry.Value.Remove(listener);
                }
            }
        }

        /// <summary>
        /// Publish event request
        /// </summary>
        /// <typeparam name="TEvent">Type of event to publish</typeparam>
        /// <param name="message">Object of event</param>
        public void PostEvent<TEvent>(TEvent message) where TEvent:class
        {
            if (message == null)
            {
                Debug.LogError("Null Event!");
                return;
            }
            // With no subscriber ever added for this type, the event is dropped without logging.
            if (!listeners.ContainsKey(typeof(TEvent)))
                return;

            // Lookup uses the compile-time TEvent, so an event is delivered only to listeners
            // registered for that exact type. Handlers run in subscription order.
            listeners[typeof(TEvent)].ToList().ForEach(l =>
            {
                (l as IEventListener<TEvent>).HandleEvent(message);
            });
        }
    }

}
