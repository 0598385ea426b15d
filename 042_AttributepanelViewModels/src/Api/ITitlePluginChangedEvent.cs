using System;

namespace Api
{
    /// <summary>
    /// A panel that reports a plug-in chosen for the title.
    /// </summary>
    public interface ITitlePluginChangedEvent
    {
        event EventHandler<TitlePluginChangedEventArgs> TitlePluginChangedEvent;
    }
}
