using System;

namespace Api
{
    /// <summary>
    /// A panel that reports its attribute changes.
    /// </summary>
    public interface ITitleAttributeChangedEvent
    {
        event EventHandler<TitleAttributeChangedEventArgs> TitleAttributeChangedEvent;
    }
}
