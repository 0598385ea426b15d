using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells that a command is about to run.
    /// </summary>
    public abstract class CommandExecutingEventArgs : EventArgs
    {
        public abstract ICommandInfo CustomCommandInfo { get; }

        /// <summary>
        /// An object of type T that the command attached, or default(T).
        /// </summary>
        public abstract T GetAttachment<T>();
    }
}
