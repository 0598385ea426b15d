using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Sent by a model when it shuts down.
    /// </summary>
    public class ModelShuttingDownEventArgs : EventArgs
    {
    }
}
