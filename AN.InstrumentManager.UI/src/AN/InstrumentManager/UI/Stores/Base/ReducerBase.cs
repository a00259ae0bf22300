/*
 * Keeps handlers keyed by action type; Dispatch feeds the store through each handler registered
 * for that type, in registration order, and returns it unchanged if none match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AN.InstrumentManager.UI.Stores.Base
{
    public abstract class ReducerBase
    {
        private readonly List<(Type actionType, Func<object, Store, Store> func)> _actionHandlers
            = new List<(Type, Func<object, Store, Store>)>();
        public Store Dispatch<T>(T action, Store store)
        {
            // Matching uses the compile-time T exactly, not the action's runtime type.
            foreach (var (_, func) in _actionHandlers.Where(h => h.actionType == typeof(T)))
            {
                store = func(action, store);
            }

            return store;
        }

        protected void RegisterActionHandler<T>(Func<object, Store, Store> func)
        {
            _actionHandlers.Add(new ValueTuple<Type, Func<object, Store, Store>>(typeof(T), func));
        }
    }
}
