// Stand-in for the cloud library's C++ job wrapper: a counted reference to a job.
using UnifiedLibrary;

internal unsafe struct CULFileTransferJobWrapper
{
    internal IULFileTransferJob* _job;
}
