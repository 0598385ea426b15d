/*
 * Gives callers an `IAsyncResult` that is signalled by hand. `SetCompleted` sets `_completed` and
 * the event under `_lock`, which releases waiters on `AsyncWaitHandle` and makes `IsCompleted`
 * return true.
 */
using System;
using System.Threading;

public class PlayerAsyncResult : IAsyncResult
{
    private readonly object _lock;
    private  object _state;
    readonly ManualResetEvent _handle;
    private bool _completed;
    private object _result;

    public PlayerAsyncResult(object state)
    {
        _handle = new ManualResetEvent(false);
        _completed = false;
        _lock = new object();
        _state = state;
    }
    private PlayerAsyncResult() { }

    public void SetCompleted()
    {
        lock (_lock)
        {
            _completed = true;
            // A `ManualResetEvent` stays signalled once set, so waits that start after completion
            // return at once.
            _handle.Set();
        }
    }
    public virtual object AsyncState
    {
        get { lock (_lock) { return _state; } }

    }

    public virtual WaitHandle AsyncWaitHandle { get { return _handle; } }
    public virtual bool CompletedSynchronously { get { return false; } }
    public virtual bool IsCompleted { get { lock (_lock) { return _completed; } } }
    /// <summary>
    /// Unlike the completion flag and state, `Result` is read and written without taking `_lock`.
    /// </summary>
    public virtual object Result
    {
        get
        {
            return _result;
        }
        set
        {
            _result = value;
        }
    }
}
