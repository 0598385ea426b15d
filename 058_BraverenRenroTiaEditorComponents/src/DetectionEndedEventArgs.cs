using System;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Why a scene detection run, or one file of it, ended.
    /// </summary>
    internal class DetectionEndedEventArgs : EventArgs
    {
        public DetectionEndedEventArgs(DetectionEndedReason reason)
        {
            Reason = reason;
        }

        public DetectionEndedReason Reason { get; private set; }
    }
}
