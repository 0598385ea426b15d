using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// External media with a media guid and lookup by category, stream and index.
    /// </summary>
    public interface IMediaExtern : IObjectSnapshot
    {
        /// <summary>
        /// returns the media guid
        /// </summary>
        Guid MediaGuid { get; }

        /// <summary> 
        /// Return media object for the requested source category, if any
        /// </summary>
        IMediaObject GetMediaObject(SourceCategories category);

        /// <summary> 
        /// Return media object for the requested source category and stream, if any
        /// </summary>
        IMediaObject GetMediaObject(SourceCategories category, uint stream);

        /// <summary> 
        /// Return media object for the requested source category, stream and index, if any
        /// </summary>
        IMediaObject GetMediaObject(SourceCategories category, uint stream, uint index);
    }
}
