// Stand-in for the cloud library's transfer item list: the files of one job.
using System.Collections.Generic;
using System.IO;

namespace UnifiedLibrary
{
    internal class TransferItemList : NativeObject
    {
        internal const int MaxItemCount = 100;

        private readonly List<TransferItem> _items = new List<TransferItem>();

        internal int Count
        {
            get { lock (_items) { return _items.Count; } }
        }

        internal TransferItem this[int index]
        {
            get { lock (_items) { return (index >= 0 && index < _items.Count) ? _items[index] : null; } }
        }

        /// <summary>
        /// Gives the new item's index, or -1 for a missing file or a full list.
        /// </summary>
        internal int Add(string localFilePath)
        {
            lock (_items)
            {
                if (_items.Count >= MaxItemCount || string.IsNullOrEmpty(localFilePath) || !File.Exists(localFilePath))
                {
                    return -1;
                }
                _items.Add(new TransferItem(Path.GetFullPath(localFilePath)));
                return _items.Count - 1;
            }
        }

        internal void ClearAll()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }

        internal ulong TotalFileSize
        {
            get
            {
                ulong total = 0;
                lock (_items)
                {
                    _items.ForEach(i => total += i.FileSize);
                }
                return total;
            }
        }

        internal ulong MaxFileSize
        {
            get
            {
                ulong max = 0;
                lock (_items)
                {
                    _items.ForEach(i => max = System.Math.Max(max, i.FileSize));
                }
                return max;
            }
        }
    }
}
