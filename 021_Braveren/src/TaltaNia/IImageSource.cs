using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// An object that gives images through the cache; SupportedParameterUsages tells which image
    /// parameters it takes into account.
    /// </summary>
    public interface IImageSource
    {
        /// <summary>
        /// Asks for the image that parameters describe; target receives it and state is handed
        /// back with the request.
        /// </summary>
        ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state);

        ImageParameterUsageFlags[] SupportedParameterUsages { get; }
    }
}
