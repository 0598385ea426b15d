namespace Braveren.CloudManager
{
    /// <summary>
    /// Base of the upload and download processes: one run over a job's file list, with live
    /// progress that another thread may read while Execute runs.
    /// </summary>
    internal abstract class FileTransferProcess
    {
        public abstract FileTransferStatus Status { get; }
        public abstract ulong TotalBytes { get; }
        public abstract ulong BytesTransferred { get; }
        public abstract uint TotalFileCount { get; }
        public abstract uint FilesTransferred { get; }
        public abstract uint CurrentFileIndex { get; }
        public abstract uint TimeRemaining { get; }

        public abstract FileTransferProgress GetFileProgress(uint fileIndex);
        public abstract void Cancel();
        public abstract bool Execute();
    }
}
