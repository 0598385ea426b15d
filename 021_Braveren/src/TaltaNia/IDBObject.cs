/*
 * Taggable image source that can hand back its underlying media object.
 */
namespace Braveren.TaltaNia
{
    public interface IDBObject : ITaggable, IImageSource
    {
        IMediaObject GetMediaObject();
    }
}
