using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells that a command has run.
    /// </summary>
    public abstract class CommandExecutedEventArgs : EventArgs
    {
        /// <summary>Whether the run got through; the command's own success is in CustomCommandInfo.</summary>
        public abstract bool ExecutionSuccess { get; }

        public abstract ICommandInfo CustomCommandInfo { get; }

        public abstract T GetAttachment<T>();
    }
}
