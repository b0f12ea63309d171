/*
 * Each event type maps to a handler list kept in priority order. Each entry keeps the caller's
 * delegate for Unregister, and a wrapper that casts the event back to its type. Dispatch walks a
 * copy of the list, so handlers may register or unregister while an event is being dispatched.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Common
{
    public enum HandlerPriority
    {
        Normal,
        Highest,
        /// <summary>
        /// A second name for Highest, so both sort the same.
        /// </summary>
        VERY_HIGH = Highest
    }

    /// <summary>
    /// Dispatches events by type to their handlers, higher priority first, then in registration
    /// order; a handler registered once is dropped before it runs.
    /// </summary>
    public class EventAggregator
    {
        private class Handler
        {
            public Delegate Callback;
            public Action<object> Invoke;
            public HandlerPriority Priority;
            public bool Once;
        }

        private readonly Dictionary<Type, List<Handler>> _handlers = new Dictionary<Type, List<Handler>>();

        public void Register<T>(Action<T> handler, HandlerPriority priority = HandlerPriority.Normal, bool once = false)
        {
            if (!_handlers.TryGetValue(typeof(T), out List<Handler> handlers))
            {
                handlers = new List<Handler>();
                _handlers.Add(typeof(T), handlers);
            }
            // Inserts before the first lower-priority handler, that is, after all handlers of
            // equal or higher priority. With [Highest, Normal], a new Highest goes to index 1 and
            // a new Normal goes to the end.
            int index = handlers.FindIndex(h => h.Priority < priority);
            handlers.Insert(index < 0 ? handlers.Count : index, new Handler
            {
                Callback = handler,
                Invoke = evt => handler((T)evt),
                Priority = priority,
                Once = once
            });
        }

        public void RegisterOnce<T>(Action<T> handler, HandlerPriority priority = HandlerPriority.Normal)
        {
            Register(handler, priority, true);
        }

        public void Unregister<T>(Action<T> handler)
        {
            if (_handlers.TryGetValue(typeof(T), out List<Handler> handlers))
            {
                // Matches by delegate equality, so every registration of that method on that
                // target is removed.
                handlers.RemoveAll(h => h.Callback.Equals(handler));
            }
        }

        public void Trigger<T>(T evt)
        {
            // Uses the static type T: a derived event triggered as its base type reaches only
            // base-type handlers.
            Dispatch(typeof(T), evt);
        }

        /// <summary>
        /// Creates the event with its parameterless constructor and dispatches it.
        /// </summary>
        public void Trigger(Type eventType)
        {
            Dispatch(eventType, Activator.CreateInstance(eventType));
        }

        private void Dispatch(Type eventType, object evt)
        {
            if (!_handlers.TryGetValue(eventType, out List<Handler> handlers))
            {
                return;
            }
            // A handler added during dispatch waits for the next trigger; one removed during
            // dispatch still runs if it was in the copy.
            foreach (Handler handler in handlers.ToArray())
            {
                if (handler.Once)
                {
                    // Removed before it runs, so a once-handler that triggers its own event again
                    // is not re-entered.
                    handlers.Remove(handler);
                }
                handler.Invoke(evt);
            }
        }
    }
}
