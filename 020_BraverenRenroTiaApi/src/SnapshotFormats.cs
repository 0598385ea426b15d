namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The stored value is the index, so keep the order.
    /// </summary>
    public enum SnapshotFormats
    {
        jpg = 0, ///< jpg
        bmp, ///< bmp
        tif, ///< tif format
        tga, ///< tga
        png,
    };
}
