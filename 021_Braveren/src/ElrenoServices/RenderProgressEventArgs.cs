using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Helps maintain the current state of the rendering processing..
    /// </summary>
    public abstract class RenderProgressEventArgs : EventArgs
    {
        public abstract double Progress { get; }

        public abstract double ProgressMax { get; }

        public abstract bool Active { get; }
    }
}
