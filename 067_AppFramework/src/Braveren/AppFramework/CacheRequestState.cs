namespace Braveren.AppFramework
{
    /// <summary>
    /// Where a cache request stands; the names of a delivered request all stand for Complete.
    /// </summary>
    public enum CacheRequestState
    {
        Pending,
        Complete,
        Completed = Complete,
        Done = Complete,
        Finished = Complete,
        Success = Complete,
        AllDataReceived = Complete,
        Failed,
    }
}
