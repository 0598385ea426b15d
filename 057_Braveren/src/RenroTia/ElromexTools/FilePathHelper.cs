using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Braveren.AppFramework.WPF.Shell; // needed for SHGetFileInfo
using System.IO;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Maps real folder paths to the names the shell shows for them, so display paths read the way
    /// Explorer shows them.
    /// </summary>
    public static class FilePathHelper
    {
        /// <summary>
        /// Pairs a lower-cased real folder prefix with the display path that replaces it.
        /// </summary>
        private class PathMapping : IComparable<PathMapping>
        {
            public string LoweredPath;
            public string DisplayPath;
            public PathMapping(string path, string displayPath)
            {
                LoweredPath = path;
                DisplayPath = displayPath;
            }

            /// <summary>
            /// Orders by the lowered path, with null sorting before any mapping.
            /// </summary>
            public int CompareTo(PathMapping other)
            {
                if (other == null)
                    return 1;
                else
                    return this.LoweredPath.CompareTo(other.LoweredPath);
            }
        }

        private static List<PathMapping> _specialFolders;

        static object _specialFoldersLock = new object();

        /// <summary>
        /// Get the original (root) path with UNC for the given path. SHGetFileInfo returns a trimmed path without the root if the drive is mapped to a root.
        /// For ex. if a folder in D: drive is mapped as Z: drive, the path that SHGetFileInfo returns will be Z:\TEST. This method will find the original path
        /// like X:\Root\Test\TEST. It uses SHGFI_DISPLAYNAME flag to find out the file names and put them back together.
        /// </summary>
        static string GetPathMapping(string path)
        {
            // Null or empty input yields null, which callers treat as "no mapping".
            if (string.IsNullOrEmpty(path))
                return null;

            string pathRoot = Path.GetPathRoot(path);
            string displayPath = "";
            var shFileInfo = new ShellAPI.SHFILEINFO();
            // Walks from the leaf up to the root, asking the shell for each component's display
            // name and prepending it.
            while (path != pathRoot)
            {
                IntPtr hImgSmall = ShellAPI.SHGetFileInfo(
                    path,
                    0,
                    ref shFileInfo,
                    Marshal.SizeOf(shFileInfo),
                    ShellAPI.SHGFI.DISPLAYNAME);

                // A zero return means the shell could not resolve this component, so the whole
                // mapping is abandoned.
                if (hImgSmall == IntPtr.Zero)
                    return null;
                try
                {
                    displayPath = Path.Combine(shFileInfo.szDisplayName, displayPath);
                }
                catch (ArgumentException)
                {
                    // A display name with characters invalid in a path makes the mapping unusable.
                    return null;
                }
                path = Path.GetDirectoryName(path);
            }
            // The root is kept as given; only the components below it are replaced by shell
            // display names.
            displayPath = Path.Combine(pathRoot, displayPath);
            return displayPath;
        }

        /// <summary>
        /// Each entry is resolved once, and only entries that yield both a path and a display name
        /// are kept.
        /// </summary>
        private static Environment.SpecialFolder[] SPECIAL_FOLDERS_LIST = new Environment.SpecialFolder[] 
        {
            Environment.SpecialFolder.CommonMusic,
            Environment.SpecialFolder.CommonPictures,
            Environment.SpecialFolder.CommonVideos,
            Environment.SpecialFolder.CommonDocuments,
            Environment.SpecialFolder.MyMusic,
            Environment.SpecialFolder.MyPictures,
            Environment.SpecialFolder.MyVideos,
            Environment.SpecialFolder.Personal,
            Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolder.CommonPrograms,
            Environment.SpecialFolder.CommonTemplates,
            Environment.SpecialFolder.CommonDesktopDirectory,
            Environment.SpecialFolder.DesktopDirectory,
            Environment.SpecialFolder.Desktop,
            Environment.SpecialFolder.UserProfile
        };

        /// <summary>
        /// These folder IDs are resolved through the shell known-folder API in addition to the
        /// special folders above.
        /// </summary>
        private static Guid[] KNOWN_FOLDERS_LIST = new Guid[]
        {	
            new Guid("859EAD94-2E85-48AD-A71A-0969CB56A6CD"),
            new Guid("C4900540-2379-4C75-844B-64E6FAF8716B"),
            new Guid("B250C668-F57D-4EE1-A63C-290EE7D1AA1F"),
            new Guid("E555AB60-153B-4D17-9F04-A5FE99FC15EC"),
            new Guid("48DAF80B-E6CF-4F4E-B800-0E69D84EE384"),
            new Guid("3D644C9B-1FB8-4f30-9B45-F670235F79C0"),
            new Guid("A990AE9F-A03B-4E80-94BC-9912D7504104"),
            new Guid("69D2CF90-FC33-4FB7-9A0C-EBB0F0FCB43C"),
            new Guid("2C36C0AA-5812-4b87-BFD0-4CD0DFB19B39"),
            new Guid("2112AB0A-C86A-4FFE-A368-0DE96E47012E"),
            new Guid("1B3EA5DC-B587-4786-B4EF-BD1DC332AEAE"),
            new Guid("374DE290-123F-4565-9164-39C4925E467B"),
            new Guid("7B0DB17D-9CD2-4A93-9733-46CC89022E7C"),
            new Guid("491E922F-5643-4AF4-A7EB-4E7A138D8174")
        };

        /// <summary>
        /// Get the paths for the special folders and the mapping with full path in UNC format.
        /// </summary>
        private static List<PathMapping> SpecialFolders
        {
            get
            {
                // The list is built once under the lock; later calls return the cached list
                // without rebuilding it.
                lock (_specialFoldersLock)
                {
                    if (_specialFolders == null)
                    {
                        _specialFolders = new List<PathMapping>(SPECIAL_FOLDERS_LIST.Length);
                        foreach (Environment.SpecialFolder specialFolder in SPECIAL_FOLDERS_LIST)
                        {
                            var folderPath = Environment.GetFolderPath(specialFolder);
                            var fullPath = GetPathMapping(folderPath);
                            var pathMapping = new PathMapping(folderPath.ToLower(), fullPath);

                            if (pathMapping != null && !string.IsNullOrEmpty(pathMapping.LoweredPath) && !string.IsNullOrEmpty(pathMapping.DisplayPath))
                            {
                                _specialFolders.Add(pathMapping);
                            }
                        }

                        // The parent of the user profile folder is added too, so paths of other
                        // profiles on the machine also get a display prefix.
                        string userFolderPath = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                        string userFolderFullPath = GetPathMapping(userFolderPath);
                        var userFolderPathMapping = new PathMapping(userFolderPath.ToLower(), userFolderFullPath);
                        
                        if (userFolderPathMapping != null && !string.IsNullOrEmpty(userFolderPathMapping.LoweredPath) && !string.IsNullOrEmpty(userFolderPathMapping.DisplayPath))
                        {
                            _specialFolders.Add(userFolderPathMapping);
                        }

                        foreach (Guid knownFolder in KNOWN_FOLDERS_LIST)
                        {
                            string knownFolderPath = ShellAPI.GetKnownFolderPath(knownFolder);
                            string userFolderKnownFullPath = GetPathMapping(knownFolderPath);
                            var userFolderKnownPathMapping = new PathMapping(knownFolderPath.ToLower(), userFolderKnownFullPath);

                            if (userFolderKnownPathMapping != null && !string.IsNullOrEmpty(userFolderKnownPathMapping.LoweredPath) && !string.IsNullOrEmpty(userFolderKnownPathMapping.DisplayPath))
                            {
                                _specialFolders.Add(userFolderKnownPathMapping);
                            }
                        }

                        // Longest prefix first, so GetDisplayPath matches the most specific folder
                        // before a shorter enclosing one such as the profile root.
                        _specialFolders.Sort((first, second) =>
                        {
                            return Math.Sign(second.LoweredPath.Length - first.LoweredPath.Length);
                        });
                    }
                }

                return _specialFolders;
            }
        }

        /// <summary>
        /// Check special folders and if the path begins with one of those mapping, return the corresponding path.
        /// </summary>
        private static string GetDisplayPath(string path, string defaultDisplayPath)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            string loweredPath = path.ToLower();
            foreach (PathMapping specialFolder in SpecialFolders)
            {
                // Matching is a case-insensitive prefix test on the lowered path; the first match
                // wins, so list order matters.
                if (loweredPath.IndexOf(specialFolder.LoweredPath) == 0)
                {
                    // Only the prefix is replaced; the remainder keeps the caller's original
                    // casing.
                    return specialFolder.DisplayPath + path.Substring(specialFolder.LoweredPath.Length);
                }
            }

            // No folder matched, so the caller-supplied default is returned unchanged.
            return defaultDisplayPath;
        }

        /// <summary>
        /// Returns the file name part of the display path of the input path.
        /// If the path is an UNC path, it returns only the file name using folder mappings from the client machine. If the folder name does not have a mapping it 
        /// returns the file name of the given default name.
        /// </summary>
        public static string GetDisplayName(string path, string defaultName)
        {
            return Path.GetFileName(GetDisplayPath(path, defaultName));
        }

        /// <summary>
        /// Returns the display path of the input path. If the path is an UNC path,
        /// it returns the corresponding UNC path using folder mappings from the client machine. If it is not possible to obtain any mapping it returns the given
        ///  default path.
        /// </summary>
        public static string GetDisplayPathName(string path, string defaultDisplayPath)
        {
            // Relative paths, bare roots and rootless separators skip the lookup and return the
            // default.
            if (!IsPathValid(path))
            {
                return defaultDisplayPath;
            }

            return GetDisplayPath(path, defaultDisplayPath); ;
        }

        public static string GetDisplayPathName(string path)
        {
            return GetDisplayPathName(path, path);
        }

        private static bool IsPathValid(string path)
        {
            try
            {
                // A path whose full form is just its root, for example "C:\", is rejected like an
                // unrooted one.
                if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path) || Path.GetPathRoot(path) == Path.DirectorySeparatorChar.ToString() || (Path.GetFullPath(path) == Path.GetPathRoot(path)))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception from the path APIs on malformed input counts as an invalid path.
                return false;
            }
            return true;
        }
    }
}
