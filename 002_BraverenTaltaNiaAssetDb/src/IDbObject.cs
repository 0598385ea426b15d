/*
 * Declares an image source that also exposes a DbRecord through Record.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    public interface IDbObject : IImageSource
    {
        DbRecord Record { get; }
    }
}
