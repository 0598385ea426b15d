using System;
using System.IO;
using System.Text;
using Braveren.AppFramework.InterOp;

namespace Braveren.RenroTia.EditorComponents.Import.Win32DllImport
{
    /// <summary>
    /// Drive facts the disc detector needs beyond System.IO.DriveInfo.
    /// </summary>
    public static class DriveInfoEx
    {
        /// <summary>
        /// True when the optical drive holds a DVD or Blu-ray disc: those carry a UDF file system,
        /// an audio or data CD carries CDFS (or none).
        /// </summary>
        public static bool IsDvdType(string drive)
        {
            string fileSystem = GetFileSystemName(drive);
            return fileSystem != null && fileSystem.StartsWith("UDF", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The name a drive is shown by: its volume label and letter, as "Label (E:)", or the
        /// letter alone when the volume has no label.
        /// </summary>
        public static string GetDriveName(string drive)
        {
            string root = ToRoot(drive);
            string letter = root.TrimEnd('\\');
            StringBuilder label = new StringBuilder(256);
            StringBuilder fileSystem = new StringBuilder(256);
            uint serial, maxLength, flags;
            if (Win32Import.GetVolumeInformation(root, label, (uint)label.Capacity, out serial, out maxLength, out flags, fileSystem, (uint)fileSystem.Capacity)
                && label.Length > 0)
            {
                return String.Format("{0} ({1})", label, letter);
            }
            return letter;
        }

        private static string GetFileSystemName(string drive)
        {
            StringBuilder label = new StringBuilder(256);
            StringBuilder fileSystem = new StringBuilder(256);
            uint serial, maxLength, flags;
            if (!Win32Import.GetVolumeInformation(ToRoot(drive), label, (uint)label.Capacity, out serial, out maxLength, out flags, fileSystem, (uint)fileSystem.Capacity))
                return null;
            return fileSystem.ToString();
        }

        // "E:", "E:\" and "E:\folder" all give "E:\".
        private static string ToRoot(string drive)
        {
            return Path.GetPathRoot(drive.Length == 2 && drive[1] == ':' ? drive + "\\" : drive);
        }
    }
}
