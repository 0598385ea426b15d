using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// An event that holds its consumers weakly, so subscribing keeps none of them alive.
    /// "ev += consumer" subscribes, "ev -= consumer" unsubscribes.
    /// </summary>
    public class WeakEvent<T> where T : EventArgs
    {
        private readonly List<WeakReference> _consumers = new List<WeakReference>();

        public static WeakEvent<T> operator +(WeakEvent<T> ev, IWeakEventConsumer<T> consumer)
        {
            lock (ev._consumers)
            {
                ev._consumers.Add(new WeakReference(consumer));
            }
            return ev;
        }

        public static WeakEvent<T> operator -(WeakEvent<T> ev, IWeakEventConsumer<T> consumer)
        {
            lock (ev._consumers)
            {
                ev._consumers.RemoveAll(r => r.Target == null || ReferenceEquals(r.Target, consumer));
            }
            return ev;
        }

        /// <summary>
        /// Calls every consumer still alive; the collected ones are dropped.
        /// </summary>
        public void Raise(object sender, T e)
        {
            List<IWeakEventConsumer<T>> alive = new List<IWeakEventConsumer<T>>();
            lock (_consumers)
            {
                _consumers.RemoveAll(r => r.Target == null);
                foreach (WeakReference r in _consumers)
                {
                    IWeakEventConsumer<T> consumer = r.Target as IWeakEventConsumer<T>;
                    if (consumer != null)
                    {
                        alive.Add(consumer);
                    }
                }
            }
            foreach (IWeakEventConsumer<T> consumer in alive)
            {
                consumer.OnWeakEvent(sender, e);
            }
        }
    }
}
