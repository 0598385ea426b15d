using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells how far an undo or redo has got.
    /// </summary>
    public abstract class CommandWindingProgressedEventArgs : EventArgs
    {
        public abstract double Progress { get; }
    }
}
