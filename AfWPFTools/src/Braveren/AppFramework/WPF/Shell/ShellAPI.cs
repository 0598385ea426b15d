/*
 * Declares shell32 calls along with the structs, enums and constants they need, and wraps two of
 * them. DeleteFileOperation fills a SHFILEOPSTRUCT for one path and reads both the result and the
 * abort flag. GetKnownFolderPath turns the returned native string into a managed one and frees it.
 * Each enum holds a single value.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Braveren.AppFramework.WPF.Shell
{
    /// <summary>
    /// Calls of the Windows shell.
    /// </summary>
    public static class ShellAPI
    {
        [Flags]
        public enum SHGFI : uint
        {
            DISPLAYNAME = 0x000000200
        }

        public enum CSIDL
        {
            MYVIDEO = 0x000e
        }

        /// <summary>
        /// The field order, the Unicode char set and the fixed buffers of 260 and 80 characters
        /// mirror the native layout that SHGetFileInfo fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            /// <summary>
            /// pFrom is a list of paths that ends with an empty one, so it needs an extra
            /// terminating null.
            /// </summary>
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        private const uint FO_DELETE = 0x0003;
        private const ushort FOF_SILENT = 0x0004;
        private const ushort FOF_NOCONFIRMATION = 0x0010;
        private const ushort FOF_ALLOWUNDO = 0x0040;
        private const ushort FOF_NOERRORUI = 0x0400;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, CSIDL nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);

        /// <summary>
        /// Moves the file to the recycle bin, so that the delete can be undone; false when the
        /// shell could not.
        /// </summary>
        public static bool DeleteFileOperation(string path)
        {
            SHFILEOPSTRUCT operation = new SHFILEOPSTRUCT();
            operation.wFunc = FO_DELETE;
            // The added nulls end the list after the single path; without them the shell would
            // read past it.
            operation.pFrom = path + "\0\0";
            // Allowing undo sends the file to the recycle bin; the other flags suppress the
            // confirmation, the progress window and error dialogs.
            operation.fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT | FOF_NOERRORUI;
            // The shell can return zero yet report an aborted operation, which counts as failure
            // here.
            return SHFileOperation(ref operation) == 0 && !operation.fAnyOperationsAborted;
        }

        /// <summary>
        /// The path of a known folder; null when it has none.
        /// </summary>
        public static string GetKnownFolderPath(Guid knownFolder)
        {
            IntPtr buffer;
            if (SHGetKnownFolderPath(knownFolder, 0, IntPtr.Zero, out buffer) != 0)
            {
                return null;
            }
            try
            {
                // The shell allocates the string with the COM task allocator, so it is freed the
                // same way once copied.
                return Marshal.PtrToStringUni(buffer);
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }
    }
}
