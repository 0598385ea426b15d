/*
 * IAsyncResult that is completed from outside: SetCompleted sets the flag and signals the wait
 * handle together under one lock, so a reader never sees IsCompleted true while the handle is
 * still unsignalled.
 */
using System;


namespace Braveren.TaltaNia
{
    public class ExecutionAsyncResult : IAsyncResult
    {
        object _state;
        bool _completed;
        object _lock = new object(); // Object to lock on

        /// <summary>
        /// Manual-reset, so every waiter wakes after SetCompleted; IsCompleted stays true for
        /// everyone as well.
        /// </summary>
        private System.Threading.ManualResetEvent _handle = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Hiding the parameterless constructor forces callers to pass a state object, even if that
        /// object is null.
        /// </summary>
        private ExecutionAsyncResult() { }

        public ExecutionAsyncResult(object state)
        {
            _state = state;
        }

        public void SetCompleted()
        {
            lock (_lock)
            {
                _completed = true;
                _handle.Set();
            }
        }

        #region IAsyncResult Members

        public object AsyncState
        {
            get { lock (_lock) { return _state; } }
        }

        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get { lock (_lock) { return _handle; } }
        }

        public bool CompletedSynchronously
        {
            // Always false, because completion is reported only later through SetCompleted.
            get { return false; }
        }

        public bool IsCompleted
        {
            get { lock (_lock) { return _completed; } }
        }

        #endregion
    }
}
