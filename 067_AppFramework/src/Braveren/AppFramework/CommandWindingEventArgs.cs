using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells that an undo or redo is about to wind.
    /// </summary>
    public abstract class CommandWindingEventArgs : EventArgs
    {
        public abstract IWindInfo Info { get; }
    }
}
