/*
 * Keeps the watched folders and their option flags for one named settings section, and loads and
 * saves them through ISettings as two parallel arrays, "folders" and "folderOptions". All list
 * access locks the list itself, and Folders hands out a copy so callers can enumerate while the
 * list changes. AddFolder refuses duplicates and folders inside a recursive one, while the read
 * methods clear the list and fill it without those checks. The pre-cache methods look at settings
 * stored under the three versions before the current one. Only sections whose name contains
 * "watchfolders" persist the enabled flag.
 */
using System;

using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// One watched folder and its flags; the settings arrays store them at the same index.
    /// </summary>
    internal struct FolderDescription
    {
        public string Folder;
        public FolderWatcherOptions Options;

        public FolderDescription(string folder, FolderWatcherOptions options)
        {
            Folder = folder;
            Options = options;
        }
        public bool Recursive
        {
            get
            {
                // Tests a single flag bit, so other options do not affect it.
                return (Options & FolderWatcherOptions.Recursive) != 0;
            }
        }
    }
    internal class WatchFolderStorage
    {
        public System.Collections.Generic.IEnumerable<FolderDescription> Folders
        {
            get
            {
                lock (_folders)
                {
                    // A copy taken under the lock; later changes to the storage do not show in it.
                    return new System.Collections.Generic.List<FolderDescription>(_folders);
                }
            }
        }

        public bool IsEnable
        {
            get { return _isEnable; }
            set 
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                }
            }
        }

        private System.Collections.Generic.List<FolderDescription> _folders = new System.Collections.Generic.List<FolderDescription>();
        /// <summary>
        /// Starts true except for the "soundeffectfolders" section; Read may override it for
        /// watchfolders sections.
        /// </summary>
        private bool _isEnable = true;

        private string _StorageName;
        private ISettings _settings;

        /// <summary>
        /// Number of earlier versions scanned by the pre-cache methods.
        /// </summary>
        private const int SUPPORTVERSIONSPAN = 3;

        public WatchFolderStorage(string StorageName)
        {
            _settings = PublicInterface.Get<ISettings>();
            _StorageName = StorageName;
            if ( _StorageName == "soundeffectfolders")
            {
                _isEnable = false;
            }

        }
        public FolderWatcherError AddFolder(string folder, FolderWatcherOptions options)
        {
            lock (_folders)
            {
                string newFolder = folder.ToLower();
                foreach (FolderDescription FolderDesc in _folders)
                {
                    string someFolder = FolderDesc.Folder.ToLower();
                    // The match ignores case, so "C:\Media" and "c:\media" count as the same
                    // folder.
                    if (newFolder == someFolder) return FolderWatcherError.AlreadyWatching;

                    // Appending "\" stops "C:\Media2" from counting as inside "C:\Media", while
                    // "C:\Media\Clips" under a recursive "C:\Media" is refused.
                    if (FolderDesc.Recursive && (newFolder.StartsWith(someFolder + "\\")))
                        return FolderWatcherError.AlreadyWatchingRecursiveParentFolder;
                }
                // Stored with the caller's original casing.
                _folders.Add(new FolderDescription(folder, options));
            }
            return FolderWatcherError.NoError;
        }
        public bool RemoveFolder(string folder)
        {
            int erased = 0;
            lock (_folders)
            {
                // Removes every matching entry, ignoring case, and reports true if at least one
                // was removed.
                erased = _folders.RemoveAll((FolderDescription folderDesc) =>
                {
                    return string.Compare(folderDesc.Folder, folder,
                        StringComparison.InvariantCultureIgnoreCase) == 0;
                });
            }
            return erased > 0;
        }
        public bool RemoveAllFolders()
        {
            lock (_folders)
            {
                _folders.Clear();
            }
            return true;
        }

        public void Read()
        {
            lock (_folders)
            {
                // Cleared before the null check, so with no settings service the list ends up
                // empty.
                _folders.Clear();
                if (null == _settings) return;
                string[] folders = _settings.ReadObjectBin<string[]>(_StorageName, "folders", null);
                if (folders != null)
                {
                    int[] options = _settings.ReadObjectBin<int[]>(_StorageName, "folderOptions", null);
                    for (int i = 0; i < folders.Length; i++)
                    {
                        // Options pair with folders by index; if the options array is absent, each
                        // folder gets WatchDefaultFolders.
                        AddWatchFolderInternal(
                            new FolderDescription(folders[i],
                            options != null ? (FolderWatcherOptions)options[i] : FolderWatcherOptions.WatchDefaultFolders));
                    }
                }
                // The enabled flag is read only for watchfolders sections and defaults to true.
                if (_StorageName.Contains("watchfolders"))
                    _isEnable = _settings.ReadSettingBool(_StorageName, "isEnable", true);
            }
        }

        public bool IsContainPreCache(int curVer)
        {
            if (null == _settings) return false;
            // With curVer 10 this reads versions 7, 8 and 9; the current version itself is not
            // checked.
            for (int i = curVer - SUPPORTVERSIONSPAN; i < curVer; i++)
            {
                // A stored but empty folder array does not count.
                string[] folders = _settings.ReadObjectBin<string[]>(_StorageName, "folders", null, (uint)i);
                if ((null != folders) && (folders.Length > 0))
                    return true;
            }
            return false;
        }

        public void ReadPinnaclePreCache(int curVer)
        {
            lock (_folders)
            {
                // Replaces the current list; only the entries from the older versions are merged
                // with each other.
                _folders.Clear();
                if (null == _settings) return;
                for (int i = curVer - SUPPORTVERSIONSPAN; i < curVer; i++)
                {
                    string[] folders = _settings.ReadObjectBin<string[]>(_StorageName, "folders", null, (uint)i);
                    if (folders != null)
                    {
                        int[] options = _settings.ReadObjectBin<int[]>(_StorageName, "folderOptions", null, (uint)i);
                        for (int j = 0; j < folders.Length; j++)
                        {
                            FolderDescription FolderDesc = new FolderDescription(folders[j],
                                options != null ? (FolderWatcherOptions)options[j] : FolderWatcherOptions.WatchDefaultFolders);
                            // Skips an entry already taken from an earlier version with the same
                            // path and options, so "C:\A" and "c:/a/" collapse into one.
                            if (!IsWatchFolderExist(FolderDesc))
                                AddWatchFolderInternal(FolderDesc);
                        }
                    }
                }
            }
        }

        public void Write()
        {
            lock (_folders)
            {
                if (null == _settings) return;
                // Sized from the list so that index i in both arrays describes one folder, the
                // layout Read expects.
                string[] folders = new string[_folders.Count];
                int[] options = new int[_folders.Count];
                int ndx = 0;
                foreach (FolderDescription folderDesc in _folders)
                {
                    folders[ndx] = folderDesc.Folder;
                    options[ndx] = (int)folderDesc.Options;
                    ++ndx;
                }
                _settings.WriteObjectBin(_StorageName, "folders", folders, false);
                _settings.WriteObjectBin(_StorageName, "folderOptions", options, false);
                if (_StorageName.Contains("watchfolders"))
                    _settings.WriteSettingBool(_StorageName, "isEnable", _isEnable, false);
            }
        }

        private string CheckWatchFolderPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {                
                // Unifies separators and adds a trailing slash so different spellings of one path
                // compare equal; a null or empty path passes through unchanged.
                path = path.Replace("\\", "/");
                if (path[path.Length - 1] != '/')
                    path += "/";
            }
            return path;
        }

        private bool IsWatchFolderExist(FolderDescription folder)
        {
            foreach (FolderDescription outerFolder in _folders)
            {
                string tempOrignDir = CheckWatchFolderPath(folder.Folder);
                string tempSourceImporter = CheckWatchFolderPath(outerFolder.Folder);
                // The same folder with different options counts as distinct and is kept twice.
                if ((tempOrignDir.ToLower().CompareTo(tempSourceImporter.ToLower()) == 0) &&
                    (folder.Options == outerFolder.Options))
                    return true;
            }
            return false;
        }

        private void AddWatchFolderInternal(FolderDescription fd)
        {
            // C# locks are re-entrant, so calling this from inside the read methods' lock on the
            // same thread does not block; it adds without AddFolder's checks.
            lock (_folders)
            {
                _folders.Add(fd);
            }
        }
    }
}
