using System;
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    [Flags]
    public enum FolderWatcherOptions
    {
        None = 0,
        Recursive = 0x1,
        ScanNow = 0x2,
        WatchAudioFiles = 0x4,
        WatchPictureFiles = 0x8,
        WatchVideoFiles = 0x10,
        /// <summary>
        /// Covers the three media bits only, 0x1C, and leaves out Recursive and ScanNow.
        /// </summary>
        WatchAllMediaFiles = WatchAudioFiles | WatchPictureFiles | WatchVideoFiles,
        EnableStartupQuery = 0x20,
        DeleteNonExistent = 0x40,
        WatchDefaultFolders = 0x80,
        RequireUniqueCrc = 0x100,
        RequireStillVideoFormat = 0x200,
        RequireStreamVideoFormat = 0x400,
        /// <summary>
        /// Kept by the watch-folder editor on its stored folders; the watcher does not read it.
        /// </summary>
        Preserve = 0x800,
        /// <summary>
        /// Set by the watch-folder editor on the folders it assigns; the watcher does not read it.
        /// </summary>
        DontAddItemsToDatabase = 0x1000,

        // Names the watchers use for the options above.
        ScanRecursive = Recursive,
        ScanInitialContent = ScanNow,
        Audio = WatchAudioFiles,
        Image = WatchPictureFiles,
        Video = WatchVideoFiles,
        // A folder watched for new media from now on, with no initial scan.
        Monitor = WatchAllMediaFiles,
    }

    [Flags]
    public enum FolderWatcherEvents
    {
        None = 0,
        FileAdd = 0x1,
        FileChange = 0x2,
        FileDelete = 0x4,
        FileMove = 0x8,
        FolderAdd = 0x10,
        FolderDelete = 0x20,
        FolderRename = 0x40,
        /// <summary>
        /// Files are handed on only once their writer has let go of them; the folder watcher
        /// always waits for that, so the flag only says so.
        /// </summary>
        Stable = 0x80,
        All = 0xFF,

        // Names the folder watcher uses for the events above.
        OnFileAdded = FileAdd,
        OnFileChanged = FileChange,
        OnFileDeleted = FileDelete,
        OnFileRenamed = FileMove,
        OnFolderAdded = FolderAdd,
        OnFolderDeleted = FolderDelete,
        OnFolderRenamed = FolderRename,
    }

    public enum FolderWatcherError
    {
        None,
        CantAddExistingFolder,
        CantAddSubFolder,

        // Names the folder watcher uses for the errors above.
        NoError = None,
        AlreadyWatching = CantAddExistingFolder,
        AlreadyWatchingRecursiveParentFolder = CantAddSubFolder,
    }

    /// <summary>
    /// Equality compares Path as an ordinal, case-sensitive string and needs Options to match too.
    /// GetHashCode is not overridden, so avoid using it as a hash key.
    /// </summary>
    public struct WatchFolder : IEquatable<WatchFolder>
    {
        public string Path;
        public FolderWatcherOptions Options;

        public WatchFolder(string path, FolderWatcherOptions options)
        {
            Path = path;
            Options = options;
        }

        public bool Equals(WatchFolder other)
        {
            return (Path == other.Path) && (Options == other.Options);
        }

    }

    public interface IFolderWatcher : IAssetWatcher
    {
        FolderWatcherEvents TrackedEvents { get; set; }

        /// <summary>
        /// Reports through FolderWatcherError instead of throwing when a folder or one of its
        /// subfolders is already watched.
        /// </summary>
        FolderWatcherError AddFolder(string folder, FolderWatcherOptions options);
        bool RemoveFolder(string folder);
        bool RemoveAllFolders();
        bool ReadFoldersFromStorage();
        bool WriteFoldersToStorage();
        IEnumerable<WatchFolder> Folders { get; }
        bool AlwaysUpdate { set; }
        void AddToIgnoredFiles(string filePath);
        bool RemoveFromIgnoredFiles(string filePath);
        void ReloadFolder();
        IDbObject GetSoundRecord(string path);

        /// <summary>
        /// curVer is the current storage version; these read or detect folder lists saved under an
        /// earlier one.
        /// </summary>
        bool ReadPreVersionFoldersFromStorage(int curVer);
        bool IsContainPreVersionFolders(int curVer);

        bool IsEnable { get; set; }
        void RemoveWatcherFolder(string folder);
    }
}
