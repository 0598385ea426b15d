namespace Braveren.AppFramework
{
    /// <summary>The cache of thumbnails.</summary>
    public interface IThumbnailCache : ICache
    {
    }
}
