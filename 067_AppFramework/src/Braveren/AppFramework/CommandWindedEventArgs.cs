using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells that an undo or redo has wound.
    /// </summary>
    public abstract class CommandWindedEventArgs : EventArgs
    {
        public abstract uint Version { get; }

        public abstract bool Success { get; }

        public abstract IWindInfo Info { get; }
    }
}
