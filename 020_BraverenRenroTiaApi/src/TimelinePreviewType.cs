namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Explicit values keep stored numbers stable.
    /// </summary>
    public enum TimelinePreviewType
    {
        Timeline = 0,
        Title = 1,
        ImgCrop = 2,
        // The preview of a clip's media while it is ingested.
        ClipMediaIngest = 3,
    }
}
