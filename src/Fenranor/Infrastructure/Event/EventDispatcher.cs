/*
 * Maps event names to lists of listeners. AddEventListener creates a list on first use and appends
 * to it, Dispatch calls every listener registered under the event's name in registration order,
 * and RemoveEventListener drops one registration. A listener added twice is called twice and needs
 * two removals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenranor.Infrastructure.Event
{
    /// <summary>
    /// var dispatcher = new EventDispatcher();
    /// dispatcher.AddEventListener("testEvent", OnTestEventHandler);
    /// dispatcher.Dispatch( new EventBase("testEvent"));
    /// dispatcher.RemoveEventListener("testEvent", OnTestEventHandler);
    /// 
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        private readonly Dictionary<string, List<Action<EventBase>>> _dispatchers;

        public EventDispatcher()
        {
            _dispatchers = new Dictionary<string, List<Action<EventBase>>>();
        }

        public void Dispatch(EventBase evt)
        {
            // A null or empty name throws before any lookup; a name with no listeners just
            // returns.
            if (string.IsNullOrEmpty(evt.EventName))
            {
                throw new Exception("Event name is null or empty.");
            }

            if (!_dispatchers.ContainsKey(evt.EventName)) return;

            // Iterates over a copy, so listeners that add or remove listeners during dispatch do
            // not break the loop; such changes take effect on the next Dispatch.
            foreach (var a in _dispatchers[evt.EventName].ToArray())
            {
                a?.Invoke(evt);
            }
        }

        public void AddEventListener(string eventName, Action<EventBase> evt)
        {
            if (!_dispatchers.ContainsKey(eventName))
            {
                _dispatchers.Add(eventName, new List<Action<EventBase>>());
            }

            var action = _dispatchers[eventName];
            action.Add(evt);
        }

        public void RemoveEventListener(string eventName, Action<EventBase> e)
        {
            if (!_dispatchers.ContainsKey(eventName))
            {
                Debug.Log("Event not found by event name: " + eventName);
                return;
            }

            _dispatchers[eventName].Remove(e);
        }

        public void RemoveAllListeners()
        {
            _dispatchers.Clear();
        }
    }
}
