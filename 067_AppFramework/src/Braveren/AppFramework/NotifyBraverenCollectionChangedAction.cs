namespace Braveren.AppFramework
{
    /// <summary>
    /// How a collection changed.
    /// </summary>
    public enum NotifyBraverenCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Move,
        Reset,
    }
}
