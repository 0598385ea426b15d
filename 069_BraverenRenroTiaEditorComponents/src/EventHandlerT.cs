namespace Braveren.RenroTia.EditorComponents.Export
{
    /// <summary>
    /// An event that hands its handlers one value of type T and no sender.
    /// </summary>
    public delegate void EventHandlerT<T>(T e);
}
