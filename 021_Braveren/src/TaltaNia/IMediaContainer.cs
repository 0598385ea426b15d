using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Time vs media
    /// </summary>
    public interface IMediaContainer
    {
        /// <summary>
        /// False when the container holds no media.
        /// </summary>
        bool HasMedia { get; }

        /// <summary>
        /// Get all the media guid
        /// </summary>
        IList<Guid> GetMediaList();
        /// <summary>
        /// return if Guid file is exist in container
        /// </summary>
        bool Contains(Guid guid);
        /// <summary>
        /// Clip In and Out time is on the Sequence not the media(File In and File out)
        /// </summary>
        bool Contains(Guid guid, MTime clipIn, MTime clipOut);
    }
}
