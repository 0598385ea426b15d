namespace Braveren.ULServices
{
    /// <summary>
    /// Media type of a transfer item; the same bits as the cloud library's media type.
    /// </summary>
    public enum MediaType
    {
        Video = 1,
        Audio = 2,
        Photo = 4,
        Project = 8,
        Generic = 1023
    }
}
