using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Global type-keyed event bus. Each event type keeps one multicast delegate, and listeners are
/// matched by exact runtime type with no base-class dispatch.
/// </summary>
public static class EventManager
{
    // Base event
    public class BaseEvent { }

    // Event that has been delegated
    public class EventListenerHandle
    {
        public EventDelegate del;
        public Type type;

        public EventListenerHandle(EventDelegate _del, Type _type)
        {
            del = _del;
            type = _type;
        }

        public void Remove()
        {
            EventManager.RemoveListener(del, type);
        }
    }

    // Delegate function
    public delegate void EventDelegate(BaseEvent e, object target);
    public delegate void EventDelegate<T>(T e, object target) where T : BaseEvent;

    // Delegates triggered when event fires
    static Dictionary<Type, EventListenerHandle> delegates = new Dictionary<Type, EventListenerHandle>();

    // LUT for event delegates
    static Dictionary<Delegate, EventListenerHandle> delegateLookup = new Dictionary<Delegate, EventListenerHandle>();

    static void ValidateState()
    {
    }

    /// <summary>
    /// Adding the same delegate twice returns the first handle and does not subscribe it twice.
    /// </summary>
    public static EventListenerHandle AddListener<T>(EventDelegate<T> del) where T : BaseEvent
    {
        // Check if this is already in the lookup
        EventListenerHandle handle = null;
        if (delegateLookup.TryGetValue(del, out handle))
        {
            return handle;
        }

        // Create the stored delegate that casts the base event to the event type
        handle = new EventListenerHandle((e, target) => del((T)e, target), typeof(T));

        // add computed delegate to lookup for later removal
        delegateLookup[del] = handle;

        // Look up unified strongly-typed delegate
        // TryGetValue ensures that GetValue will not throw an exception if for some reason,
        // the key does not exist
        EventListenerHandle unifiedHandle;
        if (delegates.TryGetValue(typeof(T), out unifiedHandle))
        {
            unifiedHandle.del += handle.del;
            delegates[typeof(T)] = unifiedHandle;
        }
        else
        {
            // Stored as a separate handle object, so changing the shared multicast never changes
            // the handle given back to the caller.
            delegates[typeof(T)] = new EventListenerHandle(handle.del, handle.type);
        }

        ValidateState();

        return handle;
    }

    /// <summary>
    /// Returns true when the type had listeners at all, even if this delegate was not among them.
    /// </summary>
    static bool RemoveListener(EventDelegate internalDelegate, Type type)
    {
        EventListenerHandle handle;
        bool isConnected = false;

        // Attempts to get the value and get a bool to check if the key was found
        if (delegates.TryGetValue(type, out handle))
        {
            isConnected = true;

            // Remove delegate from unified
            handle.del -= internalDelegate;

            // Disconnect subscriber from this event
            if (handle.del == null)
            {
                // Remove value from dictionary if the key is not needed
                delegates.Remove(type);
            }
            else
            {
                // Set the value of the key to be the new resulting value
                delegates[type].del = handle.del;
            }
        }

        return isConnected;
    }

    public static void RemoveListener<T>(EventDelegate<T> del) where T : BaseEvent
    {
        EventListenerHandle handle;
        // get corresponding interal delegate from lookup
        if (delegateLookup.TryGetValue(del, out handle))
        {
            // remove internal delegate from multicast event
            RemoveListener(handle.del, handle.type);

            // remove delegate from lookup
            delegateLookup.Remove(del);

            ValidateState();
        }
    }

    public static void Raise(BaseEvent e, object target = null)
    {
        EventListenerHandle handle;
        // if delegates are registered for this event, call them
        if (delegates.TryGetValue(e.GetType(), out handle))
        {
            handle.del(e, target);
        }
    }

    /// <summary>
    /// Coroutine that finishes on the first event accepted by onEventFn, or on any event when
    /// onEventFn is null. It also finishes when terminateWhenTrueFn returns true. The listener is
    /// removed only if the coroutine runs to the end.
    /// </summary>
    public static IEnumerator WaitForEvent<T>(Func<bool> terminateWhenTrueFn = null, Func<T, object, bool> onEventFn = null) where T : BaseEvent
    {
        bool waiting = true;
        EventDelegate<T> handler = (T e, object target) =>
        {
            if (onEventFn != null)
            {
                if (onEventFn(e, target))
                {
                    waiting = false;
                }
            }
            else
            {
                waiting = false;
            }
        };

        bool terminateFnIsNull = terminateWhenTrueFn == null;
        AddListener(handler);

        //Wait until onEventFn delegate returns true, or terminateWhenTrueFn returns true
        while (waiting && (terminateFnIsNull || !terminateWhenTrueFn()))
        {
            yield return null;
        }

        RemoveListener(handler);
    }
}
