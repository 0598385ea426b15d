// Stand-in for the cloud library's transfer direction; the numbers of the cloud manager's direction.
namespace UnifiedLibrary
{
    internal enum FileTransferDirection
    {
        Upload = 0,
        Download = 1
    }
}
