namespace Braveren.AppFramework.WPF.EventAggregator
{
    /// <summary>
    /// On which thread a subscriber hears an event: the publisher's, the thread it subscribed on
    /// (the UI thread for the program's views), or a pool thread.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
