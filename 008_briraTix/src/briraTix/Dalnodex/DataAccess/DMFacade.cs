/*
 * Defines the common asynchronous contract that each per-model facade implements, where results
 * and failures come back through callbacks instead of return values, and every failure callback is
 * optional.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
namespace briraTix.Dalnodex.DataAccess
{
    public abstract class DMFacade<T>
    {
        public abstract void Get(string objID, Action<T> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null);
        public abstract void Set(T obj, Action<bool> p_callbackFailed = null);
        public abstract void Create(T obj, Action<bool> p_callbackFailed = null);
        public abstract void Remove(T obj, Action<bool> p_callbackFailed = null);
        /// <summary>
        /// Search takes its criteria as a string-keyed dictionary, so each implementation decides
        /// which keys it reads.
        /// </summary>
        public abstract void Search(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<List<T>> p_callbackSuccessFinish,
            Action<bool> p_callbackFailed = null);
        public abstract void Sync(T obj, Action<bool> p_callbackFailed = null);
    }
}
