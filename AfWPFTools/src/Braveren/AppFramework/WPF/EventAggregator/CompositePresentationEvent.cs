/*
 * A publish/subscribe event for one payload type. Subscribe stores each handler with its thread
 * option and the caller's SynchronizationContext, either strongly or as a weak reference to its
 * target plus its method. Publish first works under the lock: it drops subscriptions whose target
 * has been collected and rebuilds the live delegates. It then leaves the lock and calls each
 * handler in subscription order, on the thread its option asks for.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Braveren.AppFramework.WPF.EventAggregator
{
    /// <summary>
    /// An event with a payload. A subscriber not kept alive is held weakly: once it is collected
    /// it no longer hears the event.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private class Subscription
        {
            public Action<TPayload> Strong;
            public WeakReference Target;
            public MethodInfo Method;
            public ThreadOption Thread;
            public SynchronizationContext Context;

            /// <summary>
            /// A weak subscription builds a fresh delegate from the live target each time it is
            /// read. A null result means the target is gone.
            /// </summary>
            public Action<TPayload> GetAction()
            {
                if (Strong != null)
                {
                    return Strong;
                }
                object target = Target.Target;
                if (target == null)
                {
                    return null;
                }
                return (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, Method);
            }
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            Subscription subscription = new Subscription();
            // A static method has no target to hold weakly, so it is always kept strongly.
            if (keepSubscriberReferenceAlive || action.Target == null)
            {
                subscription.Strong = action;
            }
            else
            {
                subscription.Target = new WeakReference(action.Target);
                subscription.Method = action.Method;
            }
            subscription.Thread = threadOption;
            // The context is taken from the subscribing thread and is later used to reach that
            // thread for UIThread delivery.
            subscription.Context = SynchronizationContext.Current;
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
        }

        public void Publish(TPayload payload)
        {
            List<KeyValuePair<Subscription, Action<TPayload>>> live = new List<KeyValuePair<Subscription, Action<TPayload>>>();
            lock (_subscriptions)
            {
                // Walking backwards lets RemoveAt drop dead entries without skipping any.
                // Inserting at the front keeps the subscription order in live.
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<TPayload> action = _subscriptions[i].GetAction();
                    if (action == null)
                    {
                        _subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        live.Insert(0, new KeyValuePair<Subscription, Action<TPayload>>(_subscriptions[i], action));
                    }
                }
            }
            // Handlers run only after the lock is released, from the separate live list, so a
            // handler that subscribes or publishes does not change the list being read.
            foreach (KeyValuePair<Subscription, Action<TPayload>> entry in live)
            {
                Action<TPayload> action = entry.Value;
                switch (entry.Key.Thread)
                {
                    case ThreadOption.UIThread:
                        // The call is posted only when a context was captured and it differs from
                        // the current one. Otherwise the call falls through and runs here at once.
                        if (entry.Key.Context != null && entry.Key.Context != SynchronizationContext.Current)
                        {
                            entry.Key.Context.Post(delegate { action(payload); }, null);
                            continue;
                        }
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(delegate { action(payload); });
                        continue;
                }
                action(payload);
            }
        }
    }
}
