/*
 * Routes named events to listeners by name, and filters each listener by the payload type it
 * declares. Listeners are kept as plain delegates in per-name lists. Dispatch checks each
 * listener's parameter type against the event object before calling it. Any exception a listener
 * throws reaches the dispatcher's caller as that exception.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The event bus behind Reg.EventDispatcher: listeners are kept by event name and get every event of
/// that name whose payload fits the type they listen for.
/// </summary>
public class AppEventDispatcher
{
    private readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

    public void AddEventListener<T>(string type, Action<T> listener) where T : AppEvent
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(type, out list))
        {
            list = new List<Delegate>();
            listeners[type] = list;
        }
        // Adding the same delegate twice under one name keeps one entry, so it is still called
        // once per event.
        if (!list.Contains(listener))
        {
            list.Add(listener);
        }
    }

    public void RemoveEventListener<T>(string type, Action<T> listener) where T : AppEvent
    {
        List<Delegate> list;
        if (listeners.TryGetValue(type, out list))
        {
            list.Remove(listener);
        }
    }

    public void DispatchEvent(string type)
    {
        DispatchEvent(new AppEvent(type));
    }

    public void DispatchEvent<T>(T evt) where T : AppEvent
    {
        List<Delegate> list;
        // A null event, or a name nobody listens to, does nothing.
        if (evt == null || !listeners.TryGetValue(evt.type, out list))
        {
            return;
        }
        // The copy lets a listener add or remove listeners, even itself, while the event is being
        // delivered.
        foreach (Delegate listener in list.ToArray())
        {
            // Listeners can share a name but differ in type. For example, an AppEvent<int>
            // listener and an AppEvent<string> listener on one name each get only the payloads
            // that fit them.
            if (listener.Method.GetParameters()[0].ParameterType.IsInstanceOfType(evt))
            {
                try
                {
                    listener.DynamicInvoke(evt);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    // DynamicInvoke wraps a listener's exception, so the inner one is rethrown
                    // with its original stack trace.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public void DispatchEventWith<T>(string type, T data)
    {
        DispatchEvent(new AppEvent<T>(type, data));
    }

    public void DispatchEventWith<T, U>(string type, T first, U second)
    {
        DispatchEvent(new AppEvent<T, U>(type, first, second));
    }
}
