namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An element whose model (its DataContext) is followed by a ModelChangeTracker.
    /// </summary>
    public interface IModelChangeTrackerTarget<T> where T : IModelChangeTrackerTarget<T>
    {
        ModelChangeTracker<T> ChangeTracker { get; }
    }
}
