/*
 * A small dependency container. Types are registered as singletons or events. Create builds a type
 * from its first public constructor, recursively creating each parameter through Create by
 * reflection. It then fills properties marked Inject whose type is a registered event. Every
 * created object is cached by type, so later Create and GetInstance calls return the same
 * instance; GetInstance accepts only singleton types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using briraTix.Dalnodex.Exceptions;
using briraTix.Dalnodex.Utilities.Annotations;

namespace briraTix.Dalnodex.Setup
{
    public class Context
    {
        private readonly List<Type> singletonTypes;
        private readonly List<Type> eventTypes;
        /// <summary>
        /// Created objects keyed by their type; singleton and event types both land here.
        /// </summary>
        private readonly Dictionary<Type, object> instances;

        public Context()
        {
            instances = new Dictionary<Type, object>();
            singletonTypes = new List<Type>();
            eventTypes = new List<Type>();
        }

        protected void AddSingleton<T>()
        {
            singletonTypes.Add(typeof (T));
        }

        protected void AddEvent<T>()
        {
            eventTypes.Add(typeof (T));
        }

        public T Create<T>()
        {
            // An unregistered type throws TypeNotRegistered, including one reached as a
            // constructor parameter.
            if (!singletonTypes.Contains(typeof (T)) && !eventTypes.Contains(typeof (T)))
            {
                throw new TypeNotRegistered();
            }

            if (instances.ContainsKey(typeof (T)))
            {
                return (T) instances[typeof (T)];
            }

            // GetConstructors lists only public instance constructors; with none, or a
            // parameterless first one, Activator builds the object directly.
            if (typeof (T).GetConstructors().Length == 0)
            {
                return CreateClass<T>(null);
            }

            // Only the first constructor returned is considered.
            var constructor = typeof (T).GetConstructors()[0];
            if (constructor.GetParameters().Length == 0)
            {
                return CreateClass<T>(null);
            }

            var parameterInfoList = constructor.GetParameters();
            var parameterList = new object[parameterInfoList.Length];
            for (int i = 0; i < parameterInfoList.Length; i++)
            {
                // Each parameter is resolved by invoking the public generic Create through
                // reflection, so dependencies are built or taken from the cache recursively.
                var methodInfo = GetType().GetMethod("Create").MakeGenericMethod(parameterInfoList[i].ParameterType);
                parameterList[i] = methodInfo.Invoke(this, null);
            }
            return CreateClass<T>(parameterList);
        }

        private T CreateClass<T>(object[] parameters)
        {
            T newObject;
            if (parameters == null)
            {
                newObject = Activator.CreateInstance<T>();
            }
            else
            {
                newObject = (T) Activator.CreateInstance(typeof (T), parameters);
            }

            // A property is filled only if it carries Inject and its type is a registered event
            // type.
            foreach (var instance in TypeDescriptor.GetProperties(typeof (T)).Cast<PropertyDescriptor>().ToList())
            {
                foreach (var attribute in instance.Attributes)
                {
                    if (eventTypes.Contains(instance.PropertyType) && attribute is Inject)
                    {
                        var newEvent = GetType().GetMethod("Create").MakeGenericMethod(instance.PropertyType);
                        var eventInstance = newEvent.Invoke(this, null);
                        typeof (T).GetProperty(instance.Name).SetValue(newObject, eventInstance, null);
                    }
                }
            }
            // Create checks this cache before building, so each type is normally stored here once.
            instances.Add(typeof (T), newObject);
            return newObject;
        }

        public T GetInstance<T>()
        {
            // Event types are reachable only through Create; this accepts singleton registrations
            // alone.
            if (!singletonTypes.Contains(typeof (T)))
            {
                throw new TypeNotRegistered();
            }

            if (!instances.ContainsKey(typeof (T)))
            {
                Create<T>();
            }
            return (T) instances[typeof (T)];
        }
    }
}
