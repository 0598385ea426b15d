namespace Braveren.ULServices
{
    /// <summary>
    /// Status of a transfer job or of one of its items; the same numbers as the cloud library's
    /// status, which is cast across.
    /// </summary>
    public enum FileTransferStatus
    {
        none = 0,
        pending,
        waiting,
        active,
        completed,
        successful,
        error,
        failed,
        cancelled,
        moving,
        deleting
    }
}
