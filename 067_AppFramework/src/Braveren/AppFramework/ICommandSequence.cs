using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Runs commands one after another on one context, and winds the undo list back and forth.
    /// </summary>
    public interface ICommandSequence
    {
        event EventHandler<CommandExecutingEventArgs> CommandExecuting;
        event EventHandler<CommandExecutionProgressedEventArgs> CommandExecutionProgressed;
        event EventHandler<CommandExecutedEventArgs> CommandExecuted;
        event EventHandler<CommandWindingEventArgs> CommandWinding;
        event EventHandler<CommandWindingProgressedEventArgs> CommandWindingProgressed;
        event EventHandler<CommandWindedEventArgs> CommandWinded;

        uint UndoCount { get; }

        uint RedoCount { get; }

        uint Version { get; }

        bool HandleCommandErrors { get; set; }

        void ResetRedo();

        void RegisterErrorHandler(ICommandErrorHandler errorHandler);

        void UnregisterErrorHandler(ICommandErrorHandler errorHandler);

        bool Execute(ICommand cmd);

        IAsyncResult ExecuteAsync(ICommand cmd, AsyncCallback callback = null, object state = null);

        bool CancelSimulation();

        IAsyncResult CancelSimulationAsync(AsyncCallback callback, object state);

        IWindInfo QueryWindInfo(int relativeSteps);

        void ResetSimulate();

        /// <summary>Locks the command's context; the default timeout waits as long as it takes.</summary>
        bool TryLockContext(ICommand cmd, int timeout = -1);

        void UnlockContext();

        bool Wait(int timeoutMiliseconds);

        /// <summary>Undoes (negative) or redoes (positive) that many steps.</summary>
        bool Wind(int relativeSteps);

        bool UndoAll();

        ICommandSequence CreateCommandSubSequence(string name);

        int GetWindingLevel();
    }
}
