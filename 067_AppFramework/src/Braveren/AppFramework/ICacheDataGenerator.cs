namespace Braveren.AppFramework
{
    /// <summary>
    /// Makes the cached data of one kind of source and hands it to targets.
    /// </summary>
    public interface ICacheDataGenerator
    {
        CacheKey CreateCacheKey(object srcObject, object requestProps);

        /// <summary>An empty item, for loading from the cache folder.</summary>
        ICacheItem CreateCacheItem();

        bool NeedUpdate(object srcObject, object requestProps, ICacheItem cacheItem);

        /// <summary>Makes the item anew from the source.</summary>
        void UpdateCacheData(object srcObject, object requestProps, ref ICacheItem cacheItem);

        bool Deliver(ICacheRequest request, object srcObject, object requestProps, ICacheItem cacheItem, ICacheDataTarget target);

        void Shutdown();
    }
}
