namespace Braveren.TaltaNia
{
    /// <summary>
    /// The file formats of the still-image exporter (the values of its image type parameter).
    /// </summary>
    public enum ImageType
    {
        JPEG = 0,
        BMP = 1,
        TIFF = 2,
        TGA = 3
    }
}
