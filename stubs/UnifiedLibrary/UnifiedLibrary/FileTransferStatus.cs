// Stand-in for the cloud library's transfer status; the same numbers as Braveren.ULServices.FileTransferStatus.
namespace UnifiedLibrary
{
    internal enum FileTransferStatus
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
