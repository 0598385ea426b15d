namespace Braveren.AppFramework
{
    /// <summary>
    /// One request for cached data.
    /// </summary>
    public interface ICacheRequest
    {
        CacheRequestState State { get; }

        /// <summary>The object the requester handed in with an asynchronous request.</summary>
        object AsyncState { get; }
    }
}
