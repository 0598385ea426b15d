using System;
using System.IO;
using Microsoft.Win32;

namespace Braveren.RenroTia.EditorComponents.Export.Tools
{
    /// <summary>
    /// Tells whether an exported file can be opened in the players the finish message offers:
    /// the player must be installed and play the file's type.
    /// </summary>
    public static class PlayerHelper
    {
        private static readonly string[] WMPTypes = { ".wmv", ".asf", ".avi", ".mpg", ".mpeg", ".m2ts", ".mts", ".mp4", ".m4v", ".mov", ".3gp", ".mp3", ".wma", ".wav", ".m4a", ".aac" };
        private static readonly string[] QuickTimeTypes = { ".mov", ".mp4", ".m4v", ".3gp", ".m4a", ".mp3", ".aac", ".wav" };

        public static bool CanWMPPlaying(string filePath)
        {
            return IsType(filePath, WMPTypes) && IsInstalled("wmplayer.exe");
        }

        public static bool CanQuickTimePlaying(string filePath)
        {
            return IsType(filePath, QuickTimeTypes) && IsInstalled("QuickTimePlayer.exe");
        }

        private static bool IsType(string filePath, string[] types)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;
            string extension = Path.GetExtension(filePath);
            return Array.Exists(types, t => string.Equals(t, extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A player is installed when Windows knows its program path (App Paths).
        /// </summary>
        private static bool IsInstalled(string program)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + program))
                {
                    string path = key == null ? null : key.GetValue(null) as string;
                    return !string.IsNullOrEmpty(path) && File.Exists(path.Trim('"'));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
