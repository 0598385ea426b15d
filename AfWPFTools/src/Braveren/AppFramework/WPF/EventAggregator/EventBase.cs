namespace Braveren.AppFramework.WPF.EventAggregator
{
    /// <summary>
    /// The base of the events that the EventAggregator hands out.
    /// </summary>
    public abstract class EventBase
    {
    }
}
