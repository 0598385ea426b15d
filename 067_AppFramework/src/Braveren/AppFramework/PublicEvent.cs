/*
 * Pairs event publishers with handlers by delegate type across the whole process, so code can
 * subscribe before the publisher exists. One lock on _publishers guards both dictionaries. Attach
 * and Detach either queue or unqueue a handler under that lock, or forward it to the publisher.
 * Publish registers the publisher and drains the queue for its type, so handlers queued earlier
 * are attached in the order they came.
 */
using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The process-wide table of published events, one publisher per delegate type. Handlers
    /// attached before their event is published are handed to the publisher when it comes.
    /// </summary>
    public static class PublicEvent
    {
        /// <summary>
        /// Keyed by the delegate type T, so each type has at most one publisher, and a later
        /// Publish for the same T replaces the entry.
        /// </summary>
        private static readonly Dictionary<Type, IPublicEvent> _publishers = new Dictionary<Type, IPublicEvent>();
        /// <summary>
        /// Handlers waiting for a publisher; a type's list is removed once its publisher arrives.
        /// </summary>
        private static readonly Dictionary<Type, List<MulticastDelegate>> _waiting = new Dictionary<Type, List<MulticastDelegate>>();

        public static void Publish<T>(IPublicEvent publisher)
        {
            List<MulticastDelegate> waiting;
            lock (_publishers)
            {
                _publishers[typeof(T)] = publisher;
                if (_waiting.TryGetValue(typeof(T), out waiting))
                {
                    _waiting.Remove(typeof(T));
                }
            }
            // Queued handlers are attached outside the lock, so publisher code never runs while
            // the table is locked.
            if (waiting != null)
            {
                foreach (MulticastDelegate handler in waiting)
                {
                    publisher.Attach(handler);
                }
            }
        }

        public static void Attach<T>(T handler)
        {
            // Throws InvalidCastException when T is not a delegate type; a null handler passes
            // through as null.
            MulticastDelegate d = (MulticastDelegate)(object)handler;
            IPublicEvent publisher;
            lock (_publishers)
            {
                if (!_publishers.TryGetValue(typeof(T), out publisher))
                {
                    List<MulticastDelegate> waiting;
                    if (!_waiting.TryGetValue(typeof(T), out waiting))
                    {
                        waiting = new List<MulticastDelegate>();
                        _waiting.Add(typeof(T), waiting);
                    }
                    waiting.Add(d);
                    return;
                }
            }
            // Forwarded after the lock is released, like the queued handlers in Publish.
            publisher.Attach(d);
        }

        public static void Detach<T>(T handler)
        {
            MulticastDelegate d = (MulticastDelegate)(object)handler;
            IPublicEvent publisher;
            lock (_publishers)
            {
                if (!_publishers.TryGetValue(typeof(T), out publisher))
                {
                    List<MulticastDelegate> waiting;
                    if (_waiting.TryGetValue(typeof(T), out waiting))
                    {
                        // Removes the first queued delegate equal to d; the list itself stays even
                        // when it is empty.
                        waiting.Remove(d);
                    }
                    return;
                }
            }
            publisher.Detach(d);
        }
    }
}
