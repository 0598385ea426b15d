namespace Braveren.ULServices
{
    /// <summary>
    /// The same numbers as the cloud library's direction, which is cast across.
    /// </summary>
    public enum FileTransferDirection
    {
        upload = 0,
        download = 1
    }
}
