using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A service interface for importing media clips.
    /// </summary>
    public interface IImportManager : IPublicInterface
    {
        /// <summary>
        /// Creates a media clip.
        /// </summary>
        /// <param name="filename">The absolute path to the file to be imported.</param>
        /// <returns>The created IClip object.</returns>
        IClip CreateClip(string filename);
    }
}
