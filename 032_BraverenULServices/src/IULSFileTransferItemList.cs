/*
 * Enumerable list of files to transfer, with an unsigned count and index, 64-bit size totals, and
 * adding by local path.
 */
using System.Collections.Generic;

namespace Braveren.ULServices
{
    public interface IULSFileTransferItemList : IEnumerable<IULSFileTransferItem>
    {
        uint Count { get; }
        ulong TotalFileSize { get; }
        ulong MaxFileSize { get; }
        int AddFileTransferItem(string localFilePath);
        IULSFileTransferItem GetFileTransferItem(uint index);
        void ClearAll();
    }
}
