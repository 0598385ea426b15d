/*
 * A process-wide registry that hands out one shared event object per event type, created the first
 * time that type is requested.
 */
using System;
using System.Collections.Generic;

namespace Braveren.AppFramework.WPF.EventAggregator
{
    /// <summary>
    /// The program's event aggregator.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private static readonly EventAggregator s_Instance = new EventAggregator();
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// This always returns the same single instance.
        /// </summary>
        public static IEventAggregator GetInstance()
        {
            return s_Instance;
        }

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    // Creation and lookup share one lock, so two threads asking for the same new
                    // type still get one instance.
                    existing = new TEventType();
                    _events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }
}
