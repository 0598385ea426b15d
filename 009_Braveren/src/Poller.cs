/*
 * Runs one shared background thread that polls registered IPollee objects, which are held only
 * through weak references so polling does not keep them alive. RegisterClient and UnregisterClient
 * edit the list under a lock on _pollees, start the thread lazily and signal it through two
 * events. On each round the thread waits on every live pollee's NeedStatusPollEvent plus the end
 * and changed events. When any pollee is signalled, it calls StartPoll on all pollees and then
 * FinishPoll on those that returned true, then pauses _pollInterval ms before the next round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public class Poller
{
    /// <summary>
    /// Guarded by locking the list itself; the same lock also covers _PollThread and every call to
    /// Exists.
    /// </summary>
    private static List<WeakReference> _pollees = new List<WeakReference>();
    private static Thread _PollThread;
    /// <summary>
    /// Auto-reset, so each Set wakes the poll thread once and then resets itself.
    /// </summary>
    private static AutoResetEvent _endPollThreadEvent = new AutoResetEvent(false);
    private static AutoResetEvent _polleesChangedEvent = new AutoResetEvent(false);
    private static int _pollInterval = 25; // 25 msec

    public static void RegisterClient(IPollee statusSource)
    {
        if (statusSource == null)
            throw new ArgumentNullException();

        lock (_pollees)
        {
            if (Exists(statusSource))
                throw new ArgumentException("Error: IPollee already registered!");
            // The second argument, true, makes the weak reference track the object through
            // finalization.
            _pollees.Add(new WeakReference(statusSource, true));
            if (_PollThread == null)
            {
                _PollThread = new Thread(new ThreadStart(ThreadProc));
                _PollThread.Name = "Poll Thread";
                _PollThread.IsBackground = true;	// won't prevent the exe to exit
                _PollThread.Start();
            }
            // Wakes the thread out of WaitAny so it rebuilds its handle array to include the new
            // pollee.
            _polleesChangedEvent.Set();
        }
    }

    public static void UnregisterClient(IPollee statusSource)
    {
        lock (_pollees)
        {
            if (Exists(statusSource))
            {
                // Removing inside the foreach is allowed only because the loop breaks immediately
                // afterwards, before the enumerator advances again.
                foreach (WeakReference wr in _pollees)
                {
                    if (((IPollee)wr.Target) == statusSource)
                    {
                        _pollees.Remove(wr);
                        break;
                    }
                }
                // With the last pollee gone, the thread is told to exit and _PollThread is
                // cleared, so the next RegisterClient starts a fresh thread.
                if (_pollees.Count == 0)
                {
                    _PollThread = null;
                    _endPollThreadEvent.Set(); // end the polling thread
                }
                else
                    _polleesChangedEvent.Set();
            }
        }
    }

    public static bool Test()
    {
        AutoResetEvent e1 = new AutoResetEvent(true);
        AutoResetEvent e2 = new AutoResetEvent(true);
        AutoResetEvent e3 = new AutoResetEvent(true);
        AutoResetEvent e4 = new AutoResetEvent(true);
        WaitHandle[] whs = new WaitHandle[] { e3, e4 };
        // All four events start signalled; WaitAny consumes e3 (returns 0), then e4 (returns 1),
        // and the third call times out after 10 ms because both are now reset.
        WaitHandle.WaitAny(whs); // returned 0
        WaitHandle.WaitAny(whs); // returned 1
        WaitHandle.WaitAny(whs, 10, false); // returned WaitHandle.WaitTimeout

        TestPollee tp = new TestPollee(30, 100);
        RegisterClient(tp);

        // Keeps the pollee registered for about 10 seconds so the poll thread has time to run.
        Module1.Sleep(10000);

        UnregisterClient(tp);

        return true;
    }

    private static void ThreadProc()
    {
        while (true)
        {
            try
            {
                IPollee p;
                List<WeakReference> deadweaks = null;
                List<WaitHandle> whs = null;
                WaitHandle[] wha;
                int n2;
                lock (_pollees)
                {
                    int n = _pollees.Count;
                    // look for dead pollees
                    deadweaks = new List<WeakReference>();
                    // Dead weak references are collected here and pruned below, so the list
                    // shrinks as pollees are garbage collected.
                    whs = new List<WaitHandle>();	// need to be allocated per iteration
                    for (int i = 0; i < n; i++)
                    {
                        p = (IPollee)_pollees[i].Target;
                        if (p != null)
                            whs.Add(p.NeedStatusPollEvent);
                        else
                            deadweaks.Add(_pollees[i]);
                    }

                    foreach (WeakReference wr in deadweaks)
                    {
                        _pollees.Remove(wr);
                    }
                    n2 = whs.Count;
                    // Layout example: with 3 live pollees, wha has 5 entries; indexes 0–2 are
                    // pollee events, 3 is the end event and 4 is the changed event. WaitAny
                    // returns the lowest signalled index, so a pollee's handle takes precedence
                    // over both control events. WaitAny accepts at most 64 handles; beyond 62 live
                    // pollees it throws, and the outer catch waits one interval and loops.
                    wha = new WaitHandle[n2 + 2];
                    whs.CopyTo(wha);
                    wha[n2] = _endPollThreadEvent;
                    wha[n2 + 1] = _polleesChangedEvent;
                }

                // wait for some pollee to need polling, or an ending event
                int index = WaitHandle.WaitAny(wha); // can't do this inside the lock!
                // With no live pollees, n2 is 0, so only the two control events can end the wait.
                if (index == n2)
                    break;	// _endPollThreadEvent signaled
                if (index == (n2 + 1)) //_polleesChangedEvent signaled
                    continue;	// need to loop again to get the updated _pollees list

                //get a copy of all the pollees, including the dead's 
                List<WeakReference> copyPollees;
                lock (_pollees)
                {
                    // Copied under the lock so polling can proceed without holding it; every
                    // pollee is polled, not only the one whose event fired.
                    copyPollees = _pollees.GetRange(0, _pollees.Count);
                }
                //start polling for all the pollees
                List<IPollee> polledPollees = new List<IPollee>();
                try
                {
                    foreach (WeakReference pr in copyPollees)
                    {
                        try
                        {
                            p = (IPollee)pr.Target;
                            if (p == null)
                            {
                                continue; // this pollee has died
                            }
                            // Only pollees whose StartPoll returns true receive FinishPoll, and
                            // each call is wrapped separately so one throwing pollee does not stop
                            // the others.
                            if (p.StartPoll())
                                polledPollees.Add(p);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                //finish polling for all the polled pollees
                try
                {
                    foreach (IPollee pp in polledPollees)
                    {
                        try
                        {
                            pp.FinishPoll();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                // sleep a short amount of time before going another round
                if (_endPollThreadEvent.WaitOne(_pollInterval, false))
                    break;
            }
            catch (Exception)
            {
                if (_endPollThreadEvent.WaitOne(_pollInterval, false))
                    break;
            }
        }
    }

    /// <summary>
    /// Uses reference equality, because == on the interface type cannot be overloaded; the caller
    /// must hold the _pollees lock.
    /// </summary>
    private static bool Exists(IPollee p)
    {
        foreach (WeakReference wr in _pollees)
        {
            if (((IPollee)wr.Target) == p)
                return true;
        }
        return false;
    }
}

/// <summary>
/// Its ManualResetEvent stays signalled until the poll count reaches the maximum, so the poll
/// thread wakes every round until then. With maxPollCount 100, the event is reset after the 100th
/// FinishPoll, and the pollee stops triggering rounds by itself.
/// </summary>
class TestPollee : IPollee
{
    ManualResetEvent _needPollEvent;
    int _pollCount;
    int _maxPollCount;
    int _pollingInterval;	// in msec
    int _lastPollTick;

    public TestPollee(int pollingInterval, int maxPollCount)
    {
        _needPollEvent = new ManualResetEvent(true);
        _pollCount = 0;
        _maxPollCount = maxPollCount;
        _pollingInterval = pollingInterval;
        _lastPollTick = 0;
    }

    #region IPollee Members

    public virtual WaitHandle NeedStatusPollEvent
    {
        get { return _needPollEvent; }
    }

    public virtual bool StartPoll()
    {
        return true;
    }

    public virtual bool FinishPoll()
    {
        // Only FinishPoll advances the count, and StartPoll always returns true, so each round
        // that includes this pollee increments it once.
        _lastPollTick = Environment.TickCount; ;
        _pollCount++;
        if (_pollCount == _maxPollCount)
            _needPollEvent.Reset();
        return true;
    }

    #endregion

    public int PollCount { get { return _pollCount; } }
    public int MaxPollCount { get { return _maxPollCount; } }
};
