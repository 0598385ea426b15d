/*
 * Exposes one shared, read-only string value, set once when the type initializes.
 */
namespace Braveren.RenroTia.Api
{
    public static class MediaLibrary2Settings
    {
        public static readonly string Path = "MediaLibrary2";
    }
}
