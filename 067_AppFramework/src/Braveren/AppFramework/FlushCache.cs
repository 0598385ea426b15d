namespace Braveren.AppFramework
{
    /// <summary>
    /// The event that the caches are to be emptied.
    /// </summary>
    public delegate void FlushCache(object Hint);
}
