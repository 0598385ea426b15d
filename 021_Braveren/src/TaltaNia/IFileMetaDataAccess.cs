using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>The published service that opens a media file's metadata.</summary>
    public interface IFileMetaDataAccess : IPublicInterface
    {
        IReadOnlyFileMetaData GetReadOnlyMetaData(string fileName);

        IFileMetaData GetWritableMetaData(string fileName);

        IFileMetaData GetWritableMetaData(string fileName, FileMetaDataWriteMode mode);
    }
}
