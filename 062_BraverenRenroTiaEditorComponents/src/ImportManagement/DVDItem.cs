/*
 * Represents one title on a DVD or Blu-ray disc as an importable item and copies it into a file.
 * The constructor reads the title's size and recording time once from the device's current disc
 * importer, and the size becomes the file metadata. PrepareForImport opens the title as a COM
 * IStream, and it must succeed before Copy runs, because the copy loop reads only from that
 * stream. Copy picks a free destination path and pulls the stream into a new file in fixed chunks.
 * While it copies, it reports progress, follows the base class pause and cancel flags, and deletes
 * the file if a read fails.
 */
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;

    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
    using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;

    using DiscImporter;

    public class DVDItem : ImportItem
    {
        #region Private Member Variables

        private string _fileName;
        private int _titleIndex;
        private long _titleSize;
        private DateTime _creationTime;
        private System.Runtime.InteropServices.ComTypes.IStream _titleStream;
        private DiscImporterWrapper _discImporter;
        private MediaImportFileMetaData _fileMetaData;
        /// <summary>
        /// _LBS is 2048, so with 16 per read the buffer in the copy loop holds 16 × 2048 = 32768
        /// bytes.
        /// </summary>
        private int _LBS = 2048;

        #endregion  // Private Member Variables

        #region Public Properties

        /// <summary>
        /// Asks the disc importer on every read, so nothing is cached here.
        /// </summary>
        public bool IsValid => _discImporter.IsTitleValid(_titleIndex);

        #endregion  // Public Properties

        #region Construction/Destruction

        public DVDItem(DVDBDDevice device, string itemName, int titleIndex, ImportSettings settings)
            : base(device, settings)
        {
            _titleIndex = titleIndex;
            _discImporter = device.GetCurrentDiscImporter();
            _fileName = itemName;
            // Size and recording time are read once here, so Size and CreationTime do not see
            // later changes on the disc.
            _titleSize = _discImporter.GetTitleSize(_titleIndex);
            _creationTime = _discImporter.GetTitleRecordingTime(_titleIndex);
            _fileMetaData = GetMetaData();
        }

        #endregion  // Construction/Destruction

        #region ImportItem Members

        public override ImportItemType ItemType
        {
            get { return ImportItemType.DVD; }
        }

        public override String FileName
        {
            get { return _fileName; }
        }

        public override long Size
        {
            get { return GetSizeLong(); }
        }

        public override DateTime CreationTime
        {
            get { return _creationTime; }
        }

        /// <inheritdoc />
        public override MediaImportFileMetaData FileMetaData => _fileMetaData;

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public override string GetDestinationFilePath()
        {
            // GenerateFilePath(true) already asks for a unique name. IncrementFilePathIfExist then
            // keeps stepping the name until no file exists at that path.
            var destFilePath = GenerateFilePath(true);
            IncrementFilePathIfExist(ref destFilePath);
            return destFilePath;
        }

        protected override MediaImportFilePostMetaData Copy()
        {
            var metaData = new MediaImportFilePostMetaData();
            // Copy works out its own path through GetDestinationFilePath and returns empty post
            // metadata.
            var destFilePath = GetDestinationFilePath();

            PerformCopyingLoop(destFilePath);

            return metaData;
        }

        public bool PrepareForImport()
        {
            // The importer's object is cast to IStream. Any other type gives null and a false
            // result, and Copy must not run in that case.
            _titleStream = _discImporter.GetTitleStreamObject(_titleIndex) as System.Runtime.InteropServices.ComTypes.IStream;
            return _titleStream != null;
        }

        public void SetFileName(string fileName)
        {
            _fileName = fileName;
        }

        public void SetFileNameExtension(string extension)
        {
            // Replaces the extension and also drops any directory part: "Video\Title1.vob" with
            // ".mpg" becomes "Title1.mpg".
            _fileName = System.IO.Path.GetFileNameWithoutExtension(_fileName) + extension;
        }

        /// <inheritdoc />
        public override void AddIgnoreDuplicateItem()
        {

        }

        #endregion

        #region Private Methods

        private Int32 PerformCopyingLoop(string destFilePath)
        {
            Int32 mediaImportStatus = (Int32)MediaImportStatus.Success;

            // FileMode.Create truncates any file already at the path.
            FileStream destFileStream = new FileStream(destFilePath, FileMode.Create);

            // Count the number of bytes transferred.
            long bytesTransferred = 0;

            // Read the title in chunks of 16 logical blocks until the end is reached.
            int BlockSizeReadInLBS = 16;

            int BufferSize = BlockSizeReadInLBS * _LBS;

            byte[] buffer = new byte[BufferSize];
            // Four bytes of unmanaged memory receive the byte count that IStream.Read writes. They
            // are freed after the loop.
            IntPtr cbPtr = Marshal.AllocHGlobal(sizeof(Int32)); 
            bool readFailed = false;
            while (true)
            {
                // Checked before each read, so cancel or low disk space stops the copy between
                // chunks. The partial file is left for PerformImport to delete.
                if (IsCanceled == true || IsLowDiskSpace == true)
                {
                    mediaImportStatus = (Int32)MediaImportStatus.Canceled;
                    break;
                }

                // While paused, the loop sleeps 20 ms and checks again. Cancel clears the pause,
                // so this wait ends.
                if (IsPaused == false)
                {
                    try
                    {
                        _titleStream.Read(buffer, BufferSize, cbPtr);
                    }
                    catch (COMException e)
                    {
                        // E_FAIL from the title stream ends the copy. Any other COMException
                        // fails it, and the partial file is removed below.
                        if (e.ErrorCode != unchecked((int)0x80004005))
                        {
                            readFailed = true;
                        }
                        break;
                    }

                    // Read the number of bytes returned by the native call
                    int bytesRead = Marshal.ReadInt32(cbPtr);

                    // A zero count marks the end of the title and ends the copy normally.
                    if (bytesRead == 0)
                    {
                        break;
                    }

                    // Write the number of bytes actually read in the last block.
                    destFileStream.Write(buffer, 0, bytesRead);
                    // Running total for progress: after three full reads it is 3 × 32768 = 98304
                    // bytes.
                    bytesTransferred += bytesRead;

                    // Specify the number of bytes transferred.
                    SetTransferedBytesCount(bytesTransferred);
                }
                else
                {
                    Thread.Sleep(20);
                }
            }
            destFileStream.Close();
            Marshal.FreeHGlobal(cbPtr);
            if (readFailed)
            {
                // PerformImport registers no title whose file is missing.
                File.Delete(destFilePath);
            }
            return mediaImportStatus;
        }

        private MediaImportFileMetaData GetMetaData()
        {
            var metaData = new MediaImportFileMetaData
            {
                FileSize = GetSizeLong()
            };

            return metaData;
        }

        private long GetSizeLong()
        {
            return _titleSize;
        }

        #endregion  // Private Methods
    }
}
