/*
 * A process-wide registry mapping event names to handler lists, shared by every caller with no
 * locking. A trigger runs its handlers from a snapshot, and only those whose delegate type fits
 * the call: the parameterless trigger runs Action handlers, and TriggerEvent<T> runs handlers
 * usable as Action<T>.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 全局事件: 按事件名登记监听, TriggerEvent 调用该名下参数类型相符的监听.
/// </summary>
public static class EventDispatcher
{
    private static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

    public static void AddEventListener(string eventType, Action handler)
    {
        Add(eventType, handler);
    }

    public static void AddEventListener<T>(string eventType, Action<T> handler)
    {
        Add(eventType, handler);
    }

    public static void RemoveEventListener(string eventType, Action handler)
    {
        List<Delegate> list;
        if (listeners.TryGetValue(eventType, out list))
        {
            // Only parameterless handlers can be removed. List.Remove takes out the first equal
            // delegate, so a handler added twice needs two removals, and an emptied list stays in
            // the dictionary.
            list.Remove(handler);
        }
    }

    public static void TriggerEvent(string eventType)
    {
        foreach (Delegate d in Get(eventType))
        {
            Action handler = d as Action;
            if (handler != null)
            {
                handler();
            }
        }
    }

    public static void TriggerEvent<T>(string eventType, T arg)
    {
        foreach (Delegate d in Get(eventType))
        {
            Action<T> handler = d as Action<T>;
            // Handlers registered with another argument type fail the cast and are skipped without
            // any error.
            if (handler != null)
            {
                handler(arg);
            }
        }
    }

    private static void Add(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(eventType, out list))
        {
            list = new List<Delegate>();
            listeners[eventType] = list;
        }
        // Duplicates are allowed, and a handler added twice runs twice per trigger.
        list.Add(handler);
    }

    // 拷贝一份, 监听里增加监听不影响本次调用
    private static Delegate[] Get(string eventType)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(eventType, out list))
        {
            // An unknown event name yields no handlers, so triggering it does nothing.
            return new Delegate[0];
        }
        return list.ToArray();
    }
}
