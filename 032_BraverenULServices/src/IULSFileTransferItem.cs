namespace Braveren.ULServices
{
    /// <summary>
    /// One file of a transfer job with its metadata and transfer state.
    /// </summary>
    public interface IULSFileTransferItem
    {
        string FileName { get; }
        string LocalFilePath { get; }
        MediaType FileType { get; set; }
        IULSParameterSet Metadata { get; set; }
        ulong TotalTransferSize { get; }
        ulong CurrentTransferSize { get; }
        FileTransferStatus Status { get; }
        string StatusLocalizedMessage { get; }
        string TransferDetails { get; }
        string ErrorReason { get; }
        void SetMetadataParameter(string key, string value);
        void AppendMetadataParameter(string key, string value, string separator);
    }
}
