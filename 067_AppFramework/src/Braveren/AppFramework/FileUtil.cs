using System;
using System.Collections.Generic;
using System.IO;

namespace Braveren.AppFramework
{
    /// <summary>
    /// File name and file helpers.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>The longest file name the program gives a file.</summary>
        public const int MaxFileNameLength = 255;

        private static readonly HashSet<string> _usedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The path itself when no file has it, otherwise the first free "name (n).ext" beside it.
        /// Paths handed out with rememberPathAsUsed count as taken even before their file exists.
        /// </summary>
        public static string AutonameFile(string path, bool rememberPathAsUsed = false)
        {
            return AutonameFile(path, " ({0})", rememberPathAsUsed);
        }

        /// <summary>
        /// As AutonameFile, the number written after the name by the format, e.g. "({0})" for
        /// "name(1).ext".
        /// </summary>
        public static string AutonameFile(string path, string numberFormat, bool rememberPathAsUsed = false)
        {
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string candidate = path;
            lock (_usedPaths)
            {
                for (int n = 1; File.Exists(candidate) || Directory.Exists(candidate) || _usedPaths.Contains(candidate); n++)
                {
                    candidate = Path.Combine(folder, name + string.Format(numberFormat, n) + extension);
                }
                if (rememberPathAsUsed)
                {
                    _usedPaths.Add(candidate);
                }
            }
            return candidate;
        }

        /// <summary>
        /// The size of a file, or of all files below a folder, in bytes; 0 for a missing path.
        /// </summary>
        public static long GetPathSize(string path)
        {
            if (File.Exists(path))
            {
                return new FileInfo(path).Length;
            }
            if (!Directory.Exists(path))
            {
                return 0;
            }
            long size = 0;
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                size += new FileInfo(file).Length;
            }
            return size;
        }

        /// <summary>
        /// A path in the folder, with a random name and the extension, that no file has.
        /// </summary>
        public static string GetRandomName(string folder, string extension)
        {
            string path;
            do
            {
                path = Path.Combine(folder, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + extension);
            }
            while (File.Exists(path));
            return path;
        }

        /// <summary>
        /// Whether the path is rooted on a drive that is there and ready.
        /// </summary>
        public static bool IsDrivePathValid(string path)
        {
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
            {
                return false;
            }
            try
            {
                return new DriveInfo(Path.GetPathRoot(path)).IsReady;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public static bool IsUncPath(string path)
        {
            return !string.IsNullOrEmpty(path) && new Uri(path, UriKind.RelativeOrAbsolute).IsAbsoluteUri && new Uri(path).IsUnc;
        }

        /// <summary>
        /// Deletes the file if it is there; a file that cannot be deleted is left.
        /// </summary>
        public static bool SafeRemoveFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the source file in place of the destination, keeping the old destination as the
        /// backup; false when it could not be done.
        /// </summary>
        public static bool SafeReplace(string source, string destination, string backup)
        {
            try
            {
                if (File.Exists(destination))
                {
                    File.Replace(source, destination, backup);
                }
                else
                {
                    File.Move(source, destination);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
