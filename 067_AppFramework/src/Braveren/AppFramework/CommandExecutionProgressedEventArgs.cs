using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells how far a running command has got.
    /// </summary>
    public abstract class CommandExecutionProgressedEventArgs : EventArgs
    {
        public abstract double Progress { get; }

        public abstract ICommandInfo CustomCommandInfo { get; }

        public abstract T GetAttachment<T>();
    }
}
