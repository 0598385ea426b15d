using System;

namespace Api
{
    /// <summary>
    /// A panel that asks the preview player to stop or move.
    /// </summary>
    public interface IPreviewPlayerStatusChangedEvent
    {
        event EventHandler<PreviewPlayerStatusChangedEventArgs> PreviewPlayerStatusChangedEvent;
    }
}
