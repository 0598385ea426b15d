/*
 * Represents one file on a media device as an importable item. Size, name and creation time come
 * from a FileInfo over the source path, while the file metadata is captured once at construction.
 * Copy streams the source to a destination path in BufferSize chunks and follows pause, cancel and
 * low disk space. On any error it logs and deletes the partial copy, and PerformImport detects the
 * failure by the missing file. Import writes nothing and only reports the full size, because in
 * that mode the source itself is registered. Duplicate checks ask the import database and the
 * device's duplication container, keyed by the file's root-relative directory and name, which is
 * the same key AddIgnoreDuplicateItem records.
 */
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
    using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
    using Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;

    public class FileItem : ImportItem
    {
        private System.IO.FileInfo _fileInfo;
        private MediaImportFileMetaData _fileMetaData;

        /// <inheritdoc />
        public override MediaImportFileMetaData FileMetaData => _fileMetaData;

        public override ImportItemType ItemType
        {
            get { return ImportItemType.File; }
        }
        public override long Size
        {
            get 
            {
                // FileInfo caches Exists and Length until Refresh. The value therefore reflects
                // the state when first read or when Copy last refreshed, and a missing file
                // reports 0.
                if (_fileInfo.Exists)
                {
                    return _fileInfo.Length;
                }
                return 0;
            }
        }

        public override DateTime CreationTime
        {
            get
            {
                return GetFileCreationTime(_fileInfo);
            }
        }

        public override String FileName
        {
            get { return _fileInfo.Name; }
        }

        /// <summary>
        /// should the duplication container be checked when searching for duplicates
        /// </summary>
        public bool DuplicationContainerCheck { get; set; }

        /// <summary>
        /// should the database be checked when searching for duplicates
        /// </summary>
        public bool DuplicationDBCheck { get; set; }

        public FileItem(string inputPath, MediaDevice device, ImportSettings settings)
            : base(device, settings)
        {
            _fileInfo = new System.IO.FileInfo(inputPath);
            _fileMetaData = GetMetaData();

            // Both duplicate checks start switched on, and callers can turn either one off.
            DuplicationContainerCheck = true;
            DuplicationDBCheck = true;
        }

        public override Boolean ItemDuplicationCheck()
        {
            Boolean identicalInDuplicationDB = false;
            if (DuplicationDBCheck == true)
            {
                FileImportCheckResult importFlags = _mediaImportAccess.IsFileAlreadyImported(_fileInfo.FullName, true);
                // Either flag counts as a duplicate: a result with FileExists or DuplicateExists
                // set gives true.
                identicalInDuplicationDB = ((importFlags & (FileImportCheckResult.FileExists | FileImportCheckResult.DuplicateExists)) != 0);
            }

            // When the device has a container, its answer replaces the database answer. A database
            // hit followed by a container miss returns false.
            if (DuplicationContainerCheck == true)
            {
                DeviceDuplicationContainer duplicationContainer = _itemDuplicationChanger.GetDuplicationContainer(_device);
                if (duplicationContainer != null)
                {
                    String itemRelativeSourceDir = String.Empty;
                    // For "E:\DCIM\100\a.jpg" the directory is "E:\DCIM\100", the root is "E:\",
                    // and the relative directory is "DCIM\100". Without a root, the relative
                    // directory stays empty. Replace removes every occurrence of the root text,
                    // not only the leading one.
                    String itemDirWithoutRootPath = Path.GetDirectoryName(_fileInfo.FullName);
                    String root = Path.GetPathRoot(itemDirWithoutRootPath);
                    if (String.IsNullOrEmpty(root) == false)
                    {
                        itemRelativeSourceDir = itemDirWithoutRootPath.Replace(root, String.Empty);
                    }
                    String itemSourceName = Path.GetFileName(_fileInfo.FullName);
                    identicalInDuplicationDB = duplicationContainer.ItemExist(itemRelativeSourceDir, itemSourceName);
                }
            }

            return identicalInDuplicationDB;
        }

        public override void AddIgnoreDuplicateItem()
        {
            // A missing source records nothing.
            FileInfo fileInfo = new FileInfo(GetSourceFilePath());
            if (fileInfo.Exists == false)
                return;

            string itemName = Path.GetFileName(fileInfo.FullName);
            string itemRelativeDir = String.Empty;
                        
            if (fileInfo.Directory != null)
            {
                // Builds the same root-relative directory as ItemDuplicationCheck.
                // "E:\DCIM\100\a.jpg" is stored as "DCIM\100" and "a.jpg", so it matches a later
                // ItemExist lookup.
                DirectoryInfo itemDir = fileInfo.Directory;   
                if (itemDir.Root != null)
                    itemRelativeDir = itemDir.FullName.Replace(itemDir.Root.FullName, String.Empty);
            }
            _itemDuplicationChanger.AddImportedItem(_device, itemRelativeDir, itemName, _mediaImportAccess.CurrentImportFile);
        }

        public override String GetSourceFilePath()
        {
            return _fileInfo.FullName;
        }

        protected override MediaImportFilePostMetaData Import()
        {
            // Progress jumps to the whole file size in a single report.
            var metaData = new MediaImportFilePostMetaData();

            // file systems are not copied (with this method, file is directly imported through an external service)
            SetTransferedBytesCount(Size);

            return metaData;
        }

        /// <summary>
        /// Deletes the source file after a copy when DeleteOriginal is YES. Any failure is
        /// swallowed, and the original then stays in place.
        /// </summary>
        protected override void RemoveDeviceItem()
        {
            try
            {
                if (File.Exists(_fileInfo.FullName) == true)
                {
                    File.Delete(_fileInfo.FullName);
                }
            }
            catch (Exception)
            {

            }
        }

        private MediaImportFileMetaData GetMetaData()
        {
            MediaImportFileMetaData metaData = new MediaImportFileMetaData();
            // Captured once in the constructor, so a file missing at that moment keeps FileSize 0.
            if (_fileInfo.Exists)
            {
                metaData.FileSize = _fileInfo.Length;
            }
            else
            {
                metaData.FileSize = 0;
            }

            return metaData;
        }

        protected override MediaImportFilePostMetaData Copy()
        {
            MediaImportFilePostMetaData metaData = new MediaImportFilePostMetaData();

            string destFilePath = GetDestinationFilePath();

            // Checks up front for explicit Deny rules with Write rights for the current user or
            // owner. This fails early with a MediaImportException instead of failing on open. That
            // exception is thrown before the try, so it reaches the caller. Where the platform
            // keeps no access lists (Mono on Linux), no rule can deny the write.
            DirectorySecurity dirSecurity = null;
            try
            {
                dirSecurity = Directory.GetAccessControl(Path.GetDirectoryName(destFilePath));
            }
            catch (PlatformNotSupportedException)
            {
            }
            // Without an access list the rule scan is skipped, and the copy goes on to open the
            // file.
            if (dirSecurity != null)
            foreach (FileSystemAccessRule fsAccesRule in dirSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                if (fsAccesRule.AccessControlType == AccessControlType.Deny)
                {
                    // Only deny rules that name the current user's SID or the token owner SID
                    // count. Rules for groups are not matched.
                    if (WindowsIdentity.GetCurrent().User.Equals(fsAccesRule.IdentityReference) || fsAccesRule.IdentityReference.Equals(WindowsIdentity.GetCurrent().Owner))
                    {
                        // FileSystemRights.Write combines several write bits, and the rule must
                        // hold all of them. A deny on only some of those bits passes this check.
                        if ((fsAccesRule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                        {
                            throw new MediaImportException("Dst folder Access Denied: " + _fileInfo.FullName);
                        }
                    }
                }
            }

            FileStream fsDest = null;
            FileStream fsSrc = null;
            try
            {
                // We need to refresh in case we reused the item
                _fileInfo.Refresh();

                if (_fileInfo.Exists)
                {
                    using (fsDest = System.IO.File.Open(destFilePath, FileMode.Create))        // we allow overwriting the existing file
                    {
                        using (fsSrc = _fileInfo.OpenRead())
                        {
                            byte[] buffer = new byte[BufferSize];

                            Int32 bytesRead = 0;
                            long bytesTransferred = 0;

                            // Each pass waits out a pause, then reads and writes one chunk.
                            // Cancel, low disk space or a zero-byte read ends the loop.
                            do
                            {
                                while (IsPaused == true && IsCanceled == false)
                                    System.Threading.Thread.Sleep(20);

                                // On cancel no read happens, and the loop condition ends the copy.
                                // The partial file stays here and PerformImport removes it.
                                if (IsCanceled == false)
                                {
                                    // A read of 0 bytes ends the loop, as the do-while
                                    // condition shows. An empty file writes 0 bytes and
                                    // stops after one pass.
                                    bytesRead = fsSrc.Read(buffer, 0, BufferSize);
                                    fsDest.Write(buffer, 0, bytesRead);

                                    bytesTransferred += bytesRead;

                                    SetTransferedBytesCount(bytesTransferred);
                                }
                            }
                            while (bytesRead > 0 && IsCanceled == false && IsLowDiskSpace == false);

                            // After the loop, a non-zero last read with no cancel means low disk
                            // space stopped the copy. The IOException sends control to the catch,
                            // which deletes the partial copy. A normal end leaves bytesRead at 0.
                            if (bytesRead > 0 && IsCanceled == false)
                            {
                                throw new IOException("Copy stopped on low disk space: " + destFilePath);
                            }
                        }
                    }
                }


                // Gives the copy the source's last write time. If the source was missing, no copy
                // exists, so this setter throws into the catch, which logs it.
                FileInfo fiDest = new FileInfo(destFilePath);
                fiDest.LastWriteTimeUtc = _fileInfo.LastWriteTimeUtc;
            }
            catch (Exception e)
            {
                // Copy errors are logged and the partial destination is removed. PerformImport
                // notices the failure only because no destination file exists.
                try
                {
                    if (File.Exists(destFilePath) == true)
                    {
                        File.Delete(destFilePath);
                    }
                }
                catch (Exception)
                {
                }
                var sb = new StringBuilder();
                sb.AppendFormat("ImportManagement.FileItem.Copy(): Files process exception: {0}\r\n", e.Message);
                sb.AppendLine(e.StackTrace);
                ResDebug.wPrintf(
                    915u,
                    6u,
                    sb.ToString());
            }
            finally
            {
                // On the normal path the using blocks have already disposed both streams, and a
                // second Close has no effect.
                if (fsDest != null)
                {
                    fsDest.Close();
                }
                if (fsSrc != null)
                {
                    fsSrc.Close();
                }
            }

            // Returns empty post metadata whether or not the copy succeeded.
            return metaData;
        }
    }
}
