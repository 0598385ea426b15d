// Stand-in for the cloud library's C++ job queue wrapper: a counted reference to a job queue and the position of its enumeration.
using UnifiedLibrary;

internal unsafe struct CULFileTransferJobQueueWrapper
{
    internal IULFileTransferJobQueue* _queue;
    internal int _position;
}
