using System.Collections.Generic;

namespace Braveren.ULServices
{
    /// <summary>
    /// The jobs handed to the cloud manager for transfer.
    /// </summary>
    public interface IULSFileTransferJobQueue : IEnumerable<IULSFileTransferJob>
    {
        uint Count { get; }
        bool AddJob(IULSFileTransferJob job);
    }
}
