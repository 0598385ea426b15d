namespace Braveren.CloudManager
{
	/// <summary>
	/// Inactive is the value 0 and is set on jobs after deactivation; Ready jobs can be queued and
	/// Pending jobs are queued.
	/// </summary>
	enum FileTransferStatus
	{
		Inactive,				// No job
        Ready,                  // Job created but not active
        Pending,                // In queue for transfer
        Transferring,           // Active job transfer
        Paused,                 // Transfer paused
        Complete,               // Transfer complete
        ErrorAborted,           // Transfer aborted due to error
        Cancelled,              // File transfer cancelled by the client or metadata job failed
        Processing,             // Metadata transfer in processing state
        PartialCompletion
	}
}
