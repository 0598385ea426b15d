using System;

namespace Braveren.ULServices
{
    /// <summary>
    /// A transfer job with one provider: made by the connector, confirmed on the provider's web
    /// page (WebAppUrl), then queued and followed through UpdateTransferStatus.
    /// </summary>
    public interface IULSFileTransferJob
    {
        Guid JobId { get; }
        IULSProvider Provider { get; }
        string WebAppUrl { get; }
        FileTransferDirection TransferDirection { get; }
        uint Priority { get; set; }
        IULSFileTransferItemList FileTransferItemList { get; }
        IULSParameterSet DefaultParameters { get; set; }
        IULSParameterSet TransferParameters { get; }
        FileTransferStatus Status { get; }
        ulong TotalTransferSize { get; }
        ulong CurrentTransferSize { get; }
        uint TotalTransferCount { get; }
        uint CurrentTransferCount { get; }
        uint CurrentTransferFileIndex { get; }
        uint TimeRemaining { get; }
        bool ProcessWebSessionResult();
        bool UpdateTransferStatus();
        bool Cancel();
        bool Deactivate();
    }
}
