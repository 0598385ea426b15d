using System;
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// Options of a watched folder. The names of other spellings share the value of the kind they
    /// stand for: the media import's check of a file that no asset type claims accepts audio under
    /// RequireUniqueCrc, stills under RequireStillVideoFormat and stream video under
    /// RequireStreamVideoFormat, and the callers name those kinds Audio, Music and AudioSamples,
    /// Image, Still and StillImages, and Video; the watch-folder editor's choices are the three kinds,
    /// all of them, or none (NotAssigned). The sound effects' default folder, 7, is recursive, scanned
    /// at once and for audio.
    /// </summary>
    [Flags]
    public enum FolderWatcherOptions
    {
        None = 0,
        NotAssigned = None,
        Recursive = 0x1,
        ScanRecursive = Recursive,
        ScanNow = 0x2,
        ScanInitialContent = ScanNow,
        WatchAudioFiles = 0x4,
        Audio = WatchAudioFiles,
        Music = WatchAudioFiles,
        AudioSamples = WatchAudioFiles,
        AudioExtensions = WatchAudioFiles,
        RequireUniqueCrc = WatchAudioFiles,
        WatchPictureFiles = 0x8,
        Image = WatchPictureFiles,
        Still = WatchPictureFiles,
        StillImages = WatchPictureFiles,
        PictureExtensions = WatchPictureFiles,
        RequireStillVideoFormat = WatchPictureFiles,
        WatchVideoFiles = 0x10,
        Video = WatchVideoFiles,
        VideoExtensions = WatchVideoFiles,
        RequireStreamVideoFormat = WatchVideoFiles,
        /// <summary>
        /// Covers the three media bits only, 0x1C, and leaves out Recursive and ScanNow.
        /// </summary>
        WatchAllMediaFiles = WatchAudioFiles | WatchPictureFiles | WatchVideoFiles,
        Media = WatchAllMediaFiles,
        MediaExtensions = WatchAllMediaFiles,
        /// <summary>
        /// A folder the media import watches for new media from now on, with no initial scan; the
        /// import counts the folders below it as watched too, so it is recursive.
        /// </summary>
        Monitor = Recursive | WatchAllMediaFiles,
        /// <summary>
        /// The options of a folder stored without any: watched as a file in no stored folder is,
        /// recursive and for all media.
        /// </summary>
        WatchDefaultFolders = Recursive | WatchAllMediaFiles,
        EnableStartupQuery = 0x20,
        /// <summary>
        /// The start-up's default folders name it AutoClean. A file deleted from any watched folder
        /// has its record marked offline; the watcher reads no flag for that.
        /// </summary>
        DeleteNonExistent = 0x40,
        AutoClean = DeleteNonExistent,
        /// <summary>
        /// Kept by the watch-folder editor on its stored folders; the watcher does not read it.
        /// </summary>
        Preserve = 0x80,
        /// <summary>
        /// Set by the watch-folder editor on the folders it assigns; the watcher does not read it.
        /// </summary>
        DontAddItemsToDatabase = 0x100,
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
