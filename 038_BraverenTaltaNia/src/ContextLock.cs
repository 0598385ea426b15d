/*
 * Grants exclusive, re-entrant locks on command contexts to owner objects. A static dictionary
 * maps each held context to a ContextLockInfo holding its weakly referenced owner, hold count and
 * thread, and one shared monitor guards that dictionary. TryLock takes a context when neither it
 * nor an overlapping context is held by another owner; otherwise it waits on the holder's event
 * and retries. Unlock decrements the count and, at zero, removes the entry and signals waiters. An
 * empty context is never tracked, so both calls return at once for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Per-context lock state; the owner is held weakly, so a holder collected without unlocking
    /// shows up as a null Owner.
    /// </summary>
    class ContextLockInfo
    {
        WeakReference _owner;
        int _count;
        int _threadId;

        ManualResetEvent _changedEvent;

        private ContextLockInfo() { }

        public ContextLockInfo(object owner)
        {
            _owner = new WeakReference(owner);
            _count = 1;
            _threadId = Thread.CurrentThread.ManagedThreadId;
            _changedEvent = new ManualResetEvent(false);
        }

        public object Owner
        {
            get { return _owner.Target; }
            set { _owner.Target = value; }
        }

        /// <summary>
        /// Clears owner, count and thread, then sets the event, which wakes any thread waiting on
        /// this instance in TryLock so it can retry.
        /// </summary>
        public void Release()
        {
            _owner.Target = null;
            _count = 0;
            _threadId = 0;

            _changedEvent.Set();
        }
        
        public int Count
        {
            get {return _count;}
            set { _count = value; }
        }

        public int ThreadId
        {
            get { return _threadId; }
        }

        public WaitHandle ChangedEvent
        {
            get { return _changedEvent; }
        }
    }

    static class CommandContextLock
    {
        static object _lock = new object();

        static Dictionary<CommandContext, ContextLockInfo> _contextLocks = new Dictionary<CommandContext, ContextLockInfo>();

        /// <summary>
        /// Returns true when the lock is newly taken or re-entered by the same owner, and false
        /// when the monitor or the holder's event is not obtained in time; timeout is in
        /// milliseconds.
        /// </summary>
        internal static bool TryLock(CommandContext context, object owner, int timeout)
        {  
            int startTime = Environment.TickCount;
            ContextLockInfo contextLock;
            bool locked;

            
            if(context.IsEmpty)
                return true;

            while ((timeout == 0) || (Environment.TickCount < startTime + timeout))
            {
                if(false == Monitor.TryEnter(_lock, (timeout == 0) ? Timeout.Infinite : timeout))
                    return false;
                
                contextLock = null;

                try
                {
                    locked = false;
                    contextLock = null;
                    
                    // An exact key match is checked first; only when none exists are held contexts
                    // scanned, and an overlap marks the context as taken by another holder.
                    if (!_contextLocks.TryGetValue(context, out contextLock))
                    {
                        foreach (CommandContext c in _contextLocks.Keys)
                        {
                            if (c.Overlaps(context))
                            {
                                contextLock = _contextLocks[c];
                                locked = true;
                                break;
                            }
                        }
                    }

                    if (!locked)
                    {
                        if (contextLock != null)
                        {
                            object o = contextLock.Owner;
                            if (o != null)
                            {
                                // Re-entry by the same owner only bumps the count, e.g. from 1 to
                                // 2, so two Unlock calls are then needed.
                                if (o == owner)
                                {
                                    contextLock.Count++;
                                    return true;
                                }
                            }
                            else
                            {
                                // Did not get released.
                                _contextLocks.Remove(context);
                                // Releasing the stale record sets its event, so the wait below
                                // returns at once; the loop retries, finds no entry and creates
                                // one.
                                contextLock.Release();
                            }
                        }

                        if (contextLock == null)
                        {
                            contextLock = new ContextLockInfo(owner);
                            _contextLocks.Add(context, contextLock);
                            return true;
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(_lock);
                }

                // The event stays set once released, so every waiter wakes per release and
                // retries.
                int timeLeft = startTime + timeout - Environment.TickCount;
                // The wait runs outside the monitor so the holder can call Unlock meanwhile; a
                // wait that fails within the remaining time ends with false.
                if ((timeLeft > 0) && (false == contextLock.ChangedEvent.WaitOne(timeLeft, false)))
                    break;
            }
            
            return false;
        }

        /// <summary>
        /// Only an exact key can be unlocked; an overlapping or unknown context throws
        /// InvalidOperationException, as does any owner other than the holder.
        /// </summary>
        internal static void Unlock(CommandContext context, object requestor)
        {
            ContextLockInfo contextLock = null;
            
            if (context.IsEmpty)
            {
                return;
            }
            
            lock (_lock)
            {
                if (!_contextLocks.TryGetValue(context, out contextLock))
                {
                    foreach (CommandContext c in _contextLocks.Keys)
                    {
                        if (c.Overlaps(context))
                            throw new InvalidOperationException("The CommandContext cannot be locked, a different intersecting context holds the lock!");
                    }
                    throw new InvalidOperationException("The CommandContext is not currently locked");
                }
                else
                {
                    object owner = contextLock.Owner;
                    if (owner != null)
                    {
                        if (owner == requestor)
                        {
                            // While the count stays above zero, contextLock is nulled, so no
                            // Release fires and waiters keep waiting.
                            contextLock.Count--;
                            if (contextLock.Count == 0)
                                _contextLocks.Remove(context);
                            else
                                contextLock = null;
                        }
                        else
                        {
                            throw new InvalidOperationException("Attempted to release lock for non-legitimate owner!");
                        }
                    }
                    else
                    {
                        // release happens, but lock holder was garbage collected without releasing...
                        _contextLocks.Remove(context);
                    }
                }
            }

            // release outside lock because this triggers waiters
            if (contextLock != null)
                contextLock.Release();
        }
    }
}
