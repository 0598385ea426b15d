using System.IO;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Data kept in a cache, which it may save to and load from the cache folder: by stream where
    /// CanHandleStream, otherwise by file name.
    /// </summary>
    public interface ICacheItem
    {
        bool IsPersistable { get; }

        bool CanHandleStream { get; }

        bool Read(string inputFile, object requestProps);

        bool Read(Stream inputStream, object requestProps);

        bool Write(string outputFile, object requestProps);

        bool Write(Stream outputStream, object requestProps);
    }
}
