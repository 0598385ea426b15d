namespace Braveren.AppFramework.WPF.EventAggregator
{
    /// <summary>
    /// Hands out one instance of each event type, for loosely coupled publishers and subscribers.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
