using System;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public enum ImportFileStage
    {
        CheckingChanges,
        Adding,
        Updating,
        Finished,
        DetectingScenes,
        SceneDetectionFinished,
        InitiatedTranscode,
        FinishedTranscode,

        // Names the import uses for the stages above.
        Initializing = CheckingChanges,
        AddingToDatabase = Adding,
        MarkImportComplete = Updating,
        Completed = Finished,
        ImportComplete = Finished,
    }

    /// <summary>
    /// Flags, so a check can return several facts at once, e.g. DbEntryExists | FileExists = 0x3.
    /// NotImported is zero, so test it with equality, not HasFlag.
    /// </summary>
    [Flags]
    public enum AssetDbImportCheckResult
    {
        NotImported = 0,
        DbEntryExists = 0x1,
        FileExists = 0x2,
        DuplicateDbEntryExists = 0x4,

        // Names the import uses for the values above.
        ImportNotRequired = NotImported,
        DatabaseRecordFound = DbEntryExists,
        FileAlreadyImported = FileExists,
        DatabaseDuplicateFound = DuplicateDbEntryExists,
    }

    public interface IAssetDbImport : IPublicInterface
    {
        bool IsSupportedMediaFile(string fileName, FolderWatcherOptions options);
        /// <summary>
        /// The quick checksum is a cheap first test before the full checksum check.
        /// </summary>
        bool IsFileImportedQuickCrcCheck(Guid quickCrc);
        AssetDbImportCheckResult IsFileImportedFullCrcCheck(Guid fullCrc, bool checkFileExists);
        AssetDbImportCheckResult IsFileAlreadyImported(string fileName, bool checkDuplicates);
        AssetDbImportCheckResult IsFileAlreadyImported(string fileName);
        /// <summary>
        /// The record is passed by ref: an existing record is handed in, or a new one is handed
        /// back.
        /// </summary>
        bool ImportFile(string fileName, bool forceUpdate, ref DbFileRecord existingOrNewDbRecord);
        bool ImportFile(string fileName, bool forceUpdate, ImportInfo info, ref DbFileRecord existingOrNewDbRecord);
        /// <summary>
        /// bFindByCRC matches existing records by checksum instead of by path.
        /// </summary>
        bool ImportFile(string fileName, bool forceUpdate, ImportInfo info, bool bFindByCRC, ref DbFileRecord existingOrNewDbRecord);
        uint GetAssetTypeForFile(string fileName);

        /// <summary>
        /// Check whether the AF feature is locked or not, based on license key used while installing the application 
        /// </summary>
        bool IsMediaFileFeatureLocked(string fileName);
        /// <summary>
        /// Check whether the AF feature is locked or not, if the AF feature is locked,
        /// the cutomer needs to be warned by a message box to open the  media file in the application.
        /// </summary>
        bool IsMediaFileFeatureLockedWithUI(string fileName);

        void UpdateDbRecord(DbRecord record);

        event EventHandler<ImportFileStatusEventArgs> ImportStatusChanged;
    }
}
