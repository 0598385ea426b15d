// Stand-in for the cloud library's transfer item: one local file of a job and the transfer state the cloud manager reports for it.
using System.IO;

namespace UnifiedLibrary
{
    internal class TransferItem : NativeObject
    {
        internal readonly string LocalFilePath;
        internal readonly ulong FileSize;
        internal MediaType FileType = MediaType.Generic;
        internal ParameterSet Metadata = new ParameterSet();
        internal FileTransferStatus Status = FileTransferStatus.none;
        internal ulong TotalBytes;
        internal ulong BytesTransferred;
        internal string FileId = string.Empty;
        internal string RemoteUrl = string.Empty;
        internal string ErrorReason = string.Empty;

        internal TransferItem(string localFilePath)
        {
            LocalFilePath = localFilePath;
            FileSize = (ulong)new FileInfo(localFilePath).Length;
            TotalBytes = FileSize;
        }

        internal string FileName
        {
            get { return Path.GetFileName(LocalFilePath); }
        }

        /// <summary>
        /// The site's address of a finished file, or the reason of a failed one.
        /// </summary>
        internal string TransferDetails
        {
            get
            {
                if (Status == FileTransferStatus.completed)
                {
                    return RemoteUrl;
                }
                return (Status == FileTransferStatus.error) ? ErrorReason : string.Empty;
            }
        }
    }
}
