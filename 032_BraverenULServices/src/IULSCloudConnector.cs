/*
 * Gives access to the cloud upload service: its connection settings, online and manager status
 * flags, a transfer item limit, and a shared job queue. It also creates provider lists and
 * transfer jobs.
 */
using Braveren.AppFramework;

namespace Braveren.ULServices
{
    /// <summary>
    /// The program's access to the cloud upload service, published by its extender.
    /// </summary>
    public interface IULSCloudConnector : IPublicInterface
    {
        int AppId { get; set; }
        string AppVersion { get; }
        string Culture { get; }
        BraverenWebServiceServer ConnectionServer { get; set; }
        bool InternetOnline { get; }
        bool CloudManagerActive { get; }
        int MaxTransferItemCount { get; }
        IULSFileTransferJobQueue FileTransferJobQueue { get; }
        /// <summary>
        /// InitCloudManager reports success as a bool, and ReleaseCloudManager is its counterpart.
        /// </summary>
        bool InitCloudManager();
        void ReleaseCloudManager();
        IULSProviderList CreateProviderList(ProviderListTypes listType);
        IULSFileTransferJob CreateFileTransferJob(IULSProvider provider, FileTransferDirection direction);
    }
}
