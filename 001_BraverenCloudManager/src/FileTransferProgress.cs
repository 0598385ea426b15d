/*
 * Holds the mutable state of one transfer: status, total and transferred byte counts, file id,
 * remote URL and error text.
 */
using System;

namespace Braveren.CloudManager
{
	class FileTransferProgress
	{
		public FileTransferStatus Status
		{
			get;
			set;
		}

		public ulong TotalBytes
		{
			get;
			set;
		}

		public ulong BytesTransferred
		{
			get;
			set;
		}

		public string FileId
		{
			get;
			set;
		}

		public string RemoteUrl
		{
			get;
			set;
		}

		public string ErrorReason
		{
			get;
			set;
		}

		// Constructor
		public FileTransferProgress()
		{
			// Strings start empty rather than null, and status starts as Pending.
			Status = FileTransferStatus.Pending;
			TotalBytes = 0;
			BytesTransferred = 0;
			FileId = String.Empty;
			RemoteUrl = String.Empty;
			ErrorReason = String.Empty;
		}

		// Clone an instance of FileTransferProgress
		public FileTransferProgress Clone()
		{
			// Every field is a value type or a string, so the copy is fully separate. Later
			// changes to either instance do not show in the other.
			FileTransferProgress progress = new FileTransferProgress();
			progress.Status = this.Status; 
			progress.TotalBytes = this.TotalBytes;
			progress.BytesTransferred = this.BytesTransferred;
			progress.FileId = this.FileId;
			progress.RemoteUrl = this.RemoteUrl;
			progress.ErrorReason = this.ErrorReason;
			return progress;
		}
	}
}
