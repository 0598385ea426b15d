using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Receives the data of a cache request, e.g. the pixels of a thumbnail.
    /// </summary>
    public interface ICacheDataTarget
    {
        CacheItemCreationHints CreationHints { get; }

        /// <summary>Told of the request before its data comes.</summary>
        bool NotifyNewRequest(ICacheRequest request);

        bool Create(ICacheRequest request, byte[] buffer, object bufferDesc);

        bool Create(ICacheRequest request, IntPtr buffer, object bufferDesc);
    }
}
