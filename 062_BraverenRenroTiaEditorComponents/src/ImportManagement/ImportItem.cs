/*
 * Base class for one item in an import run. Subclasses supply the name, size and creation time,
 * and the actual Copy or Import. PerformImport drives each item. It resolves the destination
 * folder from the media type and the settings, then copies the item there (in copy mode, and
 * always for DVD and Blu-ray devices) or registers the source in place. It then cleans up after
 * cancel or low disk space, applies date correction, tags and registers the file, and records it
 * as an ignored duplicate when asked. Subclass copy loops poll the cancel and pause flags held
 * here, so Cancel and IsPaused steer a copy that is already running. The media type is derived
 * from the file extension on first use and then cached.
 */
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.Api.Import.DeviceManagement;
    using Braveren.RenroTia.Api.Import.ImportManagement;
    using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
    using Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using DebugLog = Braveren.RenroTia.EditorComponents.Import.DebugLog;

    public abstract class ImportItem
    {
        #region Protected Members
        protected IMediaImportAccess _mediaImportAccess;
        protected IItemDuplicationChanger _itemDuplicationChanger;
        protected MediaDevice _device;
        private ImportSettings _importSettings;
        protected Boolean _paused;
        protected Int32 _bufferSize;
        protected Boolean _canceled;
        protected String _specifyFileName;
        protected ILowDiskSpaceObserver _lowDiskSpaceObserver;
        protected AssetImportFileType _mediaType;
        #endregion  // Protected Members

        #region Public Properties
        public abstract ImportItemType ItemType { get; }

        public abstract String FileName { get; }

        public abstract Int64 Size { get; }

        public abstract DateTime CreationTime { get; }

        public abstract MediaImportFileMetaData FileMetaData { get; }

        public abstract void AddIgnoreDuplicateItem();

        #endregion  // Public Properties

        protected Object _lockObj = new Object();

        #region Construction/Destruction

        public ImportItem(MediaDevice device, ImportSettings settings)
        {
            // All services are looked up once per item here, and the progress, duplicate and
            // registration calls below use these references.
            _lowDiskSpaceObserver = PublicInterface.Get<ILowDiskSpaceObserver>();

            _device = device;
            _importSettings = settings;
            _mediaImportAccess = PublicInterface.Get<IMediaImportAccess>();
            _itemDuplicationChanger = PublicInterface.Get<IItemDuplicationChanger>();

            // 1024 × 1024 = 1048576 bytes, the chunk size FileItem.Copy reads and writes.
            _bufferSize = 1024 * 1024; 
            _canceled = false;
            _paused = false;
        }

        #endregion  // Construction/Destruction

        #region Public Properties

        /// <summary>
        /// When set, PerformImport joins this name to the destination folder exactly as given,
        /// without making it unique.
        /// </summary>
        public string SpecifyFileName
        {
            get { return _specifyFileName; }
            set { _specifyFileName = value; }
        }

        public MediaDevice Device
        {
            get
            {
                return _device;
            }
        }

        public AssetImportFileType MediaType
        {
            get
            {
                // The result is cached only once a known type is found. While GetMediaType yields
                // Unknown, each read searches again.
                if (_mediaType == AssetImportFileType.Unknown)
                    _mediaType = GetMediaType();

                return _mediaType;
            }
        }

        public Boolean IsLowDiskSpace
        {
            get
            {
                // Project and Unknown items fall to the default case. They never report low disk
                // space, so their copies are not stopped by it.
                switch (MediaType)
                {
                    case AssetImportFileType.Video:
                        return _lowDiskSpaceObserver.VideoLowDiskSpace;
                    case AssetImportFileType.Audio:
                        return _lowDiskSpaceObserver.AudioLowDiskSpace;
                    case AssetImportFileType.Photo:
                        return _lowDiskSpaceObserver.PhotoLowDiskSpace;
                    default:
                        return false;
                }
            }
        }

        public ImportSettings Settings
        {
            get
            {
                return _importSettings;
            }
        }

        public Int32 BufferSize
        {
            get
            {
                return _bufferSize;
            }
        }

        public Boolean IsCanceled
        {
            get
            {
                return _canceled;
            }
        }

        public Boolean IsPaused
        {
            get
            {
                return _paused;
            }
            set
            {
                if (_paused != value)
                {
                    _paused = value;
                }
            }
        }

        #endregion  // Public Properties

        #region Public Methods

        /// <summary>
        /// Takes effect at the next check in a subclass copy loop, and PerformImport then deletes
        /// the partial destination.
        /// </summary>
        public virtual void Cancel()
        {
            _canceled = true;
            _paused = false;    // Allow the loop to exit.
        }

        /// <summary>
        /// Does nothing when the file is absent.
        /// </summary>
        private void RemoveFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Sends a progress update notification to our parent import manager.  Call this at regular intervals during the import
        /// to keep the user updated.
        /// </summary>
        /// <param name="bytes">Number of bytes that have been transferred so far in the current file being imported</param>
        protected void SetTransferedBytesCount(Int64 bytes)
        {
            _mediaImportAccess.ReportProgress(bytes);

        }

        /// <summary>
        /// The base version does nothing, while FileItem deletes the source file here.
        /// </summary>
        protected virtual void RemoveDeviceItem()
        {

        }

        /// <summary>
        /// The defaults return empty post metadata and write no file. In copy mode PerformImport
        /// then finds no destination and stops.
        /// </summary>
        protected virtual MediaImportFilePostMetaData Copy()
        {
            return new MediaImportFilePostMetaData();
        }

        protected virtual MediaImportFilePostMetaData Import()
        {
            return new MediaImportFilePostMetaData();
        }

        public virtual String GetSourceFilePath()
        {
            return null;
        }

        /// <summary>
        /// Asks GenerateFilePath for a unique name. DVDItem also steps past files that already
        /// exist.
        /// </summary>
        public virtual String GetDestinationFilePath()
        {
            String destFilePath = GenerateFilePath(true);

            return destFilePath;
        }

        public Boolean IsAlreadyImported()
        {
            // Checks a freshly generated destination path, and any non-zero result from the
            // service counts as already imported.
            String destFilePath = GetDestinationFilePath();

            return IsFileAlreadyImported(destFilePath);
        }

        public virtual Boolean ItemDuplicationCheck()
        {
            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catching everything here is OK, we need to make sure nothing bad happens.  Compared to a lamination cycle somewhere downstream of here, catching exceptions is the better way to go.")]
        public virtual void PerformImport()
        {
            String destDirectoryName = String.Empty;
            DirectoryInfo destDirectory = null;
            String destFilePath = String.Empty;
            String srcFilePath = String.Empty;
            MediaImportFilePostMetaData metaData;

            // Any exception while resolving paths is logged and the item is skipped. For example,
            // an empty folder setting for the media type makes GetDirectory return null, and new
            // DirectoryInfo(null) throws.
            try
            {
                destDirectoryName = GetDirectory(MediaType);
                destDirectory = new DirectoryInfo(destDirectoryName);

                if (SpecifyFileName != null)
                {
                    destFilePath = Path.Combine(destDirectoryName, SpecifyFileName);
                }
                else
                {
                    destFilePath = GetDestinationFilePath();
                }

                srcFilePath = GetSourceFilePath();
            }
            catch (Exception e)
            {
                DebugLog.Trace(DebugLog.PerformImport, 1u, e.Message);
                return;
            }

            metaData = null;

            // Disc devices always take the copy path, whatever ItemAction says.
            if (_importSettings.ItemAction == ItemActions.COPY || _device.Type == DeviceType.DVD || _device.Type == DeviceType.BluRay)
            {
                try
                {
                    // Only the two exceptions below are caught. Other IO errors while creating the
                    // folder propagate to the caller.
                    if (destDirectory.Exists == false)
                    {
                        Directory.CreateDirectory(destDirectory.FullName);
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    return;
                }
                catch (UnauthorizedAccessException)
                {
                    return;
                }

                _mediaImportAccess.PrepareFileImport(destFilePath, FileMetaData);
                metaData = Copy();

                // A copy that was canceled or ran short of disk space is deleted here, and the
                // existence check below then ends the import.
                if (IsCanceled == true || IsLowDiskSpace == true)
                {
                    RemoveFile(destFilePath);
                }
                else if (_importSettings.DeleteOriginal == DeleteOriginalType.YES && File.Exists(destFilePath))
                {
                    RemoveDeviceItem();
                }

                // Copies that failed, were canceled or never wrote a file stop here, before date
                // correction and registration.
                if (File.Exists(destFilePath) == false)
                {
                    return;
                }
            }
            else if (_importSettings.ItemAction == ItemActions.Import)
            {
                _mediaImportAccess.PrepareFileImport(srcFilePath, FileMetaData);
                metaData = Import();
                destFilePath = srcFilePath;
            }

            // Checked again after Import as well, so a cancel in import mode skips registration.
            if (IsCanceled == false && IsLowDiskSpace == false)
            {
                if (Settings.DateCorrectionSettings != null)
                {
                    if (Settings.DateCorrectionSettings.DateCorrectionType == DateCorrectionType.CorrectTimeZone)
                    {
                        // Date correction targets the registered file: the copy, or in import mode the source.
                        FileDateCorrection.CorrectFileDate(destFilePath, CreationTime, Settings.DateCorrectionSettings.CorrectTimeZone);
                    }
                    else if (Settings.DateCorrectionSettings.DateCorrectionType == DateCorrectionType.SpecificDateTime)
                    {
                        FileDateCorrection.CorrectFileDate(destFilePath, Settings.DateCorrectionSettings.SpecificDateTime);
                    }
                }

                // metaData stays null only when ItemAction was neither COPY nor Import on a
                // non-disc device.
                if (metaData != null)
                {
                    metaData.SystemTagsClassType = SystemTagsClass.ProjectBin;
                    // Items go to the project bin and, when JalreVia has a non-empty
                    // ImportProjectBinsTag, into that single collection as well.
                    if (String.IsNullOrEmpty(JalreVia.ImportProjectBinsTag) == false)
                    {
                        metaData.Collections = new List<String>(new String[] { JalreVia.ImportProjectBinsTag });
                    }
                }

                _mediaImportAccess.ImportFile(metaData);

                // Runs after ImportFile, so AddIgnoreDuplicateItem sees the service's current
                // import file.
                if (Settings.IgnoreDuplication == IgnoreDuplicationMode.YES)
                {
                    AddIgnoreDuplicateItem();
                }
            }
        }

        public String GetMediaFilePath(AssetImportFileType fileType)
        {
            return GetDirectory(fileType);
        }

        #endregion  // Public Methods

        #region Protected Methods

        /// <summary>
        /// Builds the path as folder, a backslash, then name and extension from the settings, and
        /// returns null when GetDirectory has no folder. Example: FilenameType not Original,
        /// FilePrefixType Shotdate, Filename "Trip", creation time 14:05:09 and source "clip.mp4"
        /// give base "Trip_14-05-09" and extension ".mp4". With uniqueName false and FilenameType
        /// not Custom, the result is the folder, a backslash and "Trip_14-05-09.mp4".
        /// </summary>
        protected virtual String GenerateFilePath(Boolean uniqueName)
        {
            String filePath = null;
            String directory = GetDirectory(MediaType);

            if (directory != null)
            {
                String fileName;
                // Names that ProjectFileTypes recognizes are split by its own helpers instead of
                // Path.
                if (ProjectFileTypes.IsProjectFileType(FileName) == false)
                {
                    fileName = Path.GetFileNameWithoutExtension(FileName);
                }
                else
                {
                    fileName = ProjectFileTypes.GetFileNameWithoutProjectExtension(FileName);
                }

                if (Settings.FilenameType != FilenameType.Original)
                {
                    // A FilePrefixType outside these cases keeps the source base name.
                    switch (Settings.FilePrefixType)
                    {
                        case FilePrefixType.None:
                            // None takes the custom name alone, minus any extension.
                            fileName = Path.GetFileNameWithoutExtension(Settings.Filename);
                            break;
                        case FilePrefixType.Shotdate:
                            {
                                DateTime creationTime = CreationTime;
                                String timeSuffix = String.Format("{0:D2}-{1:D2}-{2:D2}", creationTime.TimeOfDay.Hours, creationTime.TimeOfDay.Minutes, creationTime.TimeOfDay.Seconds);
                                fileName = String.Format("{0}_{1}", Settings.Filename, timeSuffix);
                            }
                            break;
                        case FilePrefixType.TimeOfDay:
                            {
                                // TimeOfDay uses the current clock, not the item's own time.
                                DateTime now = DateTime.Now;
                                String timeSuffix = String.Format("{0:D2}-{1:D2}-{2:D2}", now.TimeOfDay.Hours, now.TimeOfDay.Minutes, now.TimeOfDay.Seconds);
                                fileName = String.Format("{0}_{1}", Settings.Filename, timeSuffix);
                            }
                            break;
                    }
                }

                String extension;
                if (ProjectFileTypes.IsProjectFileType(FileName) == false)
                {
                    extension = Path.GetExtension(FileName);
                }
                else
                {
                    extension = ProjectFileTypes.GetProjectExtension(FileName);
                }

                // Unique naming goes through FileNameUtils with the folder, base name and
                // extension. Custom names always take this route.
                if (uniqueName == true || Settings.FilenameType == FilenameType.Custom)
                {
                    fileName = FileNameUtils.GenerateNextFileName(directory, fileName, extension);
                }
                else
                {
                    fileName = String.Format("{0}{1}", fileName, extension);
                }

                // Joined with a literal backslash, not Path.Combine.
                filePath = String.Format("{0}\\{1}", directory, fileName);
            }

            return filePath;
        }

        protected AssetImportFileType GetMediaType()
        {
            String extension = Path.GetExtension(FileName);
            AssetImportFileType mediaType = AssetImportFileType.Unknown;

            // Every enum value is tried in declared order, Unknown included, and the first whose
            // supported list holds the extension wins. Comparison ignores case, so ".JPG" and
            // ".jpg" are equal.
            foreach (AssetImportFileType fileType in Enum.GetValues(typeof(AssetImportFileType)))
            {
                List<String> supportedExtensions = new List<String>(_mediaImportAccess.GetSupportedFileExtensions(fileType));
                if (Array.Exists(supportedExtensions.ToArray(), ext => ext.Equals(extension, StringComparison.OrdinalIgnoreCase)))
                {
                    mediaType = fileType;
                    break;
                }
            }

            return mediaType;
        }

        protected void IncrementFilePathIfExist(ref String filePath)
        {
            // Recurses until File.Exists is false for the generated name.
            if (File.Exists(filePath))
            {
                filePath = FileNameUtils.GenerateNextFileName(filePath);
                IncrementFilePathIfExist(ref filePath);
            }
        }

        protected String GetDirectory(AssetImportFileType fileType)
        {
            String directory = null;
            String folder = null;
            String subfolder = null;
            SubfolderType subfolderType = SubfolderType.Default;

            // Any other type, such as Unknown, leaves folder null, and the method returns null.
            switch (fileType)
            {
                case AssetImportFileType.Video:
                    folder = Settings.VideoFolder;
                    subfolder = Settings.VideoSubfolder;
                    subfolderType = Settings.VideoSubfolderType;
                    break;
                case AssetImportFileType.Audio:
                    folder = Settings.AudioFolder;
                    subfolder = Settings.AudioSubfolder;
                    subfolderType = Settings.AudioSubfolderType;
                    break;
                case AssetImportFileType.Photo:
                    folder = Settings.PictureFolder;
                    subfolder = Settings.PictureSubfolder;
                    subfolderType = Settings.PictureSubfolderType;
                    break;
                case AssetImportFileType.Project:
                    folder = Settings.ProjectFolder;
                    subfolder = Settings.ProjectSubfolder;
                    subfolderType = Settings.ProjectSubfolderType;
                    break;
            }

            if (String.IsNullOrEmpty(folder) == false)
            {
                directory = folder;

                switch (subfolderType)
                {
                    // Default uses the shared ImportSubfolder: folder "D:\Media" with "Cam1" gives
                    // "D:\Media\Cam1". An empty ImportSubfolder leaves the folder alone.
                    case SubfolderType.Default:
                        {
                            directory = folder;
                            String importSubfolder = Settings.ImportSubfolder;
                            if (String.IsNullOrEmpty(importSubfolder) == false)
                            {
                                directory = Path.Combine(directory, importSubfolder);
                            }
                        }
                        break;
                    case SubfolderType.Custom:
                        // An empty custom subfolder leaves the folder itself.
                        if (String.IsNullOrEmpty(subfolder) == false)
                        {
                            directory = Path.Combine(folder, subfolder);
                        }
                        break;
                    case SubfolderType.Today:
                        {
                            DateTime today = DateTime.Today;
                            // Four-digit year, then two-digit month and day, joined by hyphens.
                            String dateFolder = String.Format("{0:d4}-{1:d2}-{2:d2}", today.Year, today.Month, today.Day);
                            directory = Path.Combine(folder, dateFolder);
                        }
                        break;
                    case SubfolderType.Shotdate:
                        {
                            // Uses the item's CreationTime, which for photos may come from the
                            // date taken.
                            DateTime creationTime = CreationTime;
                            String dateFolder = String.Format("{0:d4}-{1:d2}-{2:d2}", creationTime.Year, creationTime.Month, creationTime.Day);
                            directory = Path.Combine(folder, dateFolder);
                        }
                        break;
                    case SubfolderType.ThisMonth:
                        {
                            DateTime today = DateTime.Today;
                            // Year and month only, so every import in a month shares one folder.
                            String monthFolder = String.Format("{0:d4}-{1:d2}", today.Year, today.Month);
                            directory = Path.Combine(folder, monthFolder);
                        }
                        break;
                }

                // Path.Combine throws on a null StopMotionProjectName, so it must be set when
                // AddProjectName is on.
                if (Settings.AddProjectName)
                {
                    directory = Path.Combine(directory, Settings.StopMotionProjectName);
                }
            }

            return directory;
        }

        /// <summary>
        /// Prefers a valid date taken from photo metadata, then the file's creation time. It falls
        /// back to the last write time when the creation time equals the fixed timestamp tested
        /// below exactly.
        /// </summary>
        protected DateTime GetFileCreationTime(FileInfo fileInfo)
        {
            DateTime creationTime = DateTime.MinValue;
            IFileMetaDataAccess metaDataAccess = PublicInterface.Get<IFileMetaDataAccess>();

            if (MediaType == AssetImportFileType.Photo && metaDataAccess != null)
            {
                using (IReadOnlyFileMetaData metaData = metaDataAccess.GetReadOnlyMetaData(fileInfo.FullName))
                {
                    Boolean isValid = false;
                    DateTime dateTaken = metaData.GetDateTaken(out isValid);
                    if (isValid)
                    {
                        creationTime = dateTaken;
                    }
                }
            }

            if (creationTime == DateTime.MinValue)
            {
                creationTime = fileInfo.CreationTime;
                if (creationTime.Year == 1979 && creationTime.Month == 12 && creationTime.Day == 31 && creationTime.Hour == 23 && creationTime.Minute == 0 && creationTime.Second == 0)
                {
                    creationTime = fileInfo.LastWriteTime;
                }
            }

            // Times outside daylight saving time in the current zone get one hour added, so 10:00
            // becomes 11:00.
            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(creationTime) == false)
            {
                creationTime = creationTime.AddHours(1);
            }

            return creationTime;
        }

        #endregion  // Protected Methods

        #region Private Methods

        private Boolean IsFileAlreadyImported(String destinationFilePath)
        {
            // Any non-zero flag counts as imported.
            return _mediaImportAccess.IsFileAlreadyImported(destinationFilePath, false) != 0;
        }

        #endregion  // Private Methods
    }
}
