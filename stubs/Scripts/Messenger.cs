// Small working replacement of the third-party Messenger script (a static event hub), which can't be had; written from its callers.
// Listeners are kept per event name in the order added. A broadcast calls the listeners present
// when it starts, so a listener may remove itself (or another) during it; a broadcast with no
// listener does nothing. The table is cleared when a scene is unloaded, because the battle's
// objects never remove their listeners themselves when the scene goes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public delegate void Callback();
public delegate void Callback<T, U>(T arg1, U arg2);

public static class Messenger
{
    private static readonly Dictionary<string, List<Delegate>> _eventTable = new Dictionary<string, List<Delegate>>();

    static Messenger()
    {
        SceneManager.sceneUnloaded += OnSceneUnloaded;
    }

    private static void OnSceneUnloaded(Scene scene)
    {
        Cleanup();
    }

    // Forgets every listener.
    public static void Cleanup()
    {
        _eventTable.Clear();
    }

    public static void AddListener(string eventType, Callback handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Add(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        Remove(eventType, handler);
    }

    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Remove(eventType, handler);
    }

    public static void Broadcast(string eventType)
    {
        foreach (Delegate listener in Listeners(eventType))
        {
            Callback callback = listener as Callback;
            if (callback != null)
            {
                callback();
            }
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        foreach (Delegate listener in Listeners(eventType))
        {
            Callback<T, U> callback = listener as Callback<T, U>;
            if (callback != null)
            {
                callback(arg1, arg2);
            }
        }
    }

    private static void Add(string eventType, Delegate handler)
    {
        if (handler == null)
        {
            return;
        }
        List<Delegate> listeners;
        if (!_eventTable.TryGetValue(eventType, out listeners))
        {
            listeners = new List<Delegate>();
            _eventTable[eventType] = listeners;
        }
        listeners.Add(handler);
    }

    // Removes the last listener equal to the handler (same method on the same object); removing
    // one that isn't there does nothing.
    private static void Remove(string eventType, Delegate handler)
    {
        List<Delegate> listeners;
        if (handler == null || !_eventTable.TryGetValue(eventType, out listeners))
        {
            return;
        }
        int index = listeners.LastIndexOf(handler);
        if (index >= 0)
        {
            listeners.RemoveAt(index);
        }
        if (listeners.Count == 0)
        {
            _eventTable.Remove(eventType);
        }
    }

    private static Delegate[] Listeners(string eventType)
    {
        List<Delegate> listeners;
        if (!_eventTable.TryGetValue(eventType, out listeners))
        {
            return new Delegate[0];
        }
        return listeners.ToArray();
    }
}
