namespace Braveren.AppFramework
{
    /// <summary>
    /// A cache of data made from sources by the generator registered for the source's type, kept
    /// in memory and in its folder.
    /// </summary>
    public interface ICache
    {
        /// <summary>The folder the persistable items are saved in; null keeps them in memory only.</summary>
        string Directory { get; set; }

        /// <summary>How many items are kept in memory.</summary>
        int MemCacheKeepRequestsCount { get; set; }

        /// <summary>How many asynchronous requests are worked on at once.</summary>
        int WorkerThreadCount { get; set; }

        /// <summary>Whether no asynchronous request is waiting or being worked on.</summary>
        bool IsIdle { get; }

        void RegisterGenerator<TSource>(ICacheDataGenerator generator);

        /// <summary>Drops every item, in memory and in the cache folder.</summary>
        void Clear();

        ICacheRequest RequestData(object srcObject, ICacheDataTarget target, object requestProps, CacheOptions options);

        ICacheRequest RequestDataAsync(object srcObject, ICacheDataTarget target, object requestProps, CacheRequestPriority priority, CacheOptions options, object state);
    }
}
