/*
 * Holds the per-sequence state that a shared CCommandExecuterWorker reads and writes: the command
 * now running with its result, callbacks and mode, and a single cued command guarded by cueLock.
 * Every execute, undo, redo and wait call is passed to the worker with this executer as the first
 * argument, so SetWorker must be called before any of them or _worker is null. Only cancelling a
 * simulation is done here, by clearing the cue under the lock and then waiting on the worker.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The executer of one command sequence. It holds the running and cued command for the
    /// shared worker thread, hands every request on to that worker and carries the weak events
    /// that the sequence and its sub-sequences listen to.
    /// </summary>
    public class CCommandExecuter : ICommandExecuter, ICommandExecuterControl, ICommandExecuterEvent
    {
        CCommandExecuterWorker _worker;

        public CCommandExecuter(string name)
        {
            this.name = name;
            // Nothing runs yet, so the first command may be taken at once.
            this.canUpdateCommand = true;
            // Lock object for the five Cue properties; CancelSimulation clears all five as one
            // step for any code that also locks it.
            this.cueLock = new Object();
            this.commandExecuting = new WeakEvent<CommandExecutingEventArgs>();
            this.commandExecutionProgressed = new WeakEvent<CommandExecutionProgressedEventArgs>();
            this.commandExecuted = new WeakEvent<CommandExecutedEventArgs>();
        }

        #region ICommandExecuter
        public void ExecuteAsync(CCommandInfo commandInfo, ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock)
        {
            _worker.ExecuteAsync(this, commandInfo, result, callback, commandProcessed, contextUnlock);
        }

        public void Execute(CCommandInfo commandInfo, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock)
        {
            _worker.Execute(this, commandInfo, commandProcessed, contextUnlock);
        }

        public void UndoAsync(CCommandInfo commandInfo, ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock)
        {
            _worker.UndoAsync(this, commandInfo, result, callback, commandProcessed, contextUnlock);
        }

        public void RedoAsync(CCommandInfo commandInfo, ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock)
        {
            _worker.RedoAsync(this, commandInfo, result, callback, commandProcessed, contextUnlock);
        }

        public bool Wait(int timeoutMiliseconds)
        {
            return _worker.Wait(timeoutMiliseconds);
        }

        /// <summary>
        /// Drops the simulation still waiting in the cue, so it never runs, and waits for the
        /// one being executed to end. The dropped command's waiters are released.
        /// </summary>
        public void CancelSimulation(CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock)
        {
            ExecutionAsyncResult droppedResult;
            lock (cueLock)
            {
                // The cued result is captured before the fields are cleared, so its waiters can
                // still be released after the lock is left.
                droppedResult = asyncResultCue;
                commandInfoCue = null;
                asyncResultCue = null;
                callbackCue = null;
                commandProcessedCue = null;
                contextUnlockCue = null;
            }

            // Completed outside the lock, so the lock is held only while the fields are cleared.
            if (droppedResult != null)
                droppedResult.SetCompleted();

            // Blocks until the worker ends the command it is running; a command already taken from
            // the cue is awaited, not stopped.
            _worker.WaitForCompletion();

            // contextUnlock runs only after that wait, once this sequence has no command
            // executing.
            if (contextUnlock != null)
                contextUnlock();
        }

        public void CancelSimulationAsync(ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock)
        {
            // The cancel runs synchronously on the calling thread; result and callback are
            // completed only afterwards, so the callback sees a finished cancel.
            CancelSimulation(commandProcessed, contextUnlock);

            if (result != null)
                result.SetCompleted();
            // The callback is invoked with result even when result is null.
            if (callback != null)
                callback(result);
        }

        public Int32 executionThreadId
        {
            get { return _worker.executionThreadId; }
        }
        #endregion

        #region ICommandExecuterControl
        public void SetWorker(CCommandExecuterWorker worker)
        {
            _worker = worker;
        }

        public string name { get; set; }
        public Boolean canUpdateCommand { get; set; }

        /// <summary>
        /// State of the command in execution; this class never sets these itself, apart from what
        /// the worker assigns through them.
        /// </summary>
        public CommandExecutionMode cmdExecMode { get; set; }
        public CCommandInfo commandInfo { get; set; }
        public ExecutionAsyncResult asyncResult { get; set; }
        public AsyncCallback callback { get; set; }
        public CommandProcessedCallback commandProcessed { get; set; }
        public ContextUnlockCallback contextUnlock { get; set; }

        public Object cueLock { get; set; }
        /// <summary>
        /// Holds at most one cued command at a time; storing another overwrites these fields, and
        /// CancelSimulation clears them.
        /// </summary>
        public CCommandInfo commandInfoCue { get; set; }
        public ExecutionAsyncResult asyncResultCue { get; set; }
        public AsyncCallback callbackCue { get; set; }
        public CommandProcessedCallback commandProcessedCue { get; set; }
        public ContextUnlockCallback contextUnlockCue { get; set; }
        #endregion

        #region ICommandExecuterEvent
        public WeakEvent<CommandExecutingEventArgs> commandExecuting { get; set; }
        public WeakEvent<CommandExecutionProgressedEventArgs> commandExecutionProgressed { get; set; }
        public WeakEvent<CommandExecutedEventArgs> commandExecuted { get; set; }
        #endregion
    }
}
