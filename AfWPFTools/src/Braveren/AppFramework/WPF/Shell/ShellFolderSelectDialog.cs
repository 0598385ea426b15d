/*
 * Shows the shell's folder browser with the owner and flags set on the object, and turns the
 * chosen item into a file-system path. ShowDialog blocks inside SHBrowseForFolder while a callback
 * raises OnInitialized with the dialog's window handle once the window exists. Handlers can pass
 * that handle to SetSelection to preselect a folder. Path changes only when a folder was chosen
 * and has a file-system path.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Braveren.AppFramework.WPF.Shell
{
    /// <summary>
    /// The shell's folder browse dialog.
    /// </summary>
    public class ShellFolderSelectDialog
    {
        /// <summary>
        /// The dialog's options; the callers name them by the shell's names or by plain names.
        /// </summary>
        [Flags]
        public enum BrowseInfoFlag : uint
        {
            BIF_RETURNONLYFSDIRS = 0x0001,
            BIF_VALIDATE = 0x0020,
            BIF_NEWDIALOGSTYLE = 0x0040,
            BIF_BROWSEFORCOMPUTER = 0x1000,
            ReturnFileSystemDirs = BIF_RETURNONLYFSDIRS,
            ValidateSelection = BIF_VALIDATE,
            NewDialogStyle = BIF_NEWDIALOGSTYLE,
            BrowseForComputer = BIF_BROWSEFORCOMPUTER
        }

        /// <summary>
        /// The dialog window has been made.
        /// </summary>
        public class InitializedEventArgs : EventArgs
        {
            public InitializedEventArgs(IntPtr hwnd)
            {
                this.hwnd = hwnd;
            }

            public readonly IntPtr hwnd;
        }

        public delegate void InitializedEventHandler(ShellFolderSelectDialog sender, InitializedEventArgs e);

        /// <summary>
        /// Native code calls this for dialog messages while SHBrowseForFolder runs.
        /// </summary>
        private delegate int BrowseCallbackProc(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr lpData);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public IntPtr pszDisplayName;
            public string lpszTitle;
            public uint ulFlags;
            public BrowseCallbackProc lpfn;
            public IntPtr lParam;
            public int iImage;
        }

        private const uint BFFM_INITIALIZED = 1;
        private const uint BFFM_SETSELECTIONW = 0x400 + 103;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO lpbi);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, string lParam);

        public event InitializedEventHandler OnInitialized;

        /// <summary>
        /// Passed unchanged as the dialog's flags.
        /// </summary>
        public BrowseInfoFlag DetailsFlags { get; set; }

        public IntPtr HwndOwner { get; set; }

        /// <summary>
        /// The chosen folder.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Shows the given folder selected in the dialog window.
        /// </summary>
        public void SetSelection(IntPtr hwnd, string path)
        {
            // A wParam of 1 says lParam is a path string rather than an item id list; the handle
            // must be the open dialog's, as given in InitializedEventArgs.
            SendMessage(hwnd, BFFM_SETSELECTIONW, new IntPtr(1), path);
        }

        /// <summary>
        /// True with Path set when a folder was chosen.
        /// </summary>
        public bool? ShowDialog()
        {
            // Answers 0 to every message and acts only on the initialization.
            BrowseCallbackProc callback = delegate(IntPtr hwnd, uint msg, IntPtr lParam, IntPtr data)
            {
                if (msg == BFFM_INITIALIZED && OnInitialized != null)
                {
                    OnInitialized(this, new InitializedEventArgs(hwnd));
                }
                return 0;
            };
            BROWSEINFO info = new BROWSEINFO();
            info.hwndOwner = HwndOwner;
            info.ulFlags = (uint)DetailsFlags;
            info.lpfn = callback;
            IntPtr pidl = SHBrowseForFolder(ref info);
            // The delegate is marshaled to native code that calls it until SHBrowseForFolder
            // returns; keeping it alive that long stops the collector from taking it mid-dialog.
            GC.KeepAlive(callback);
            // A zero result means the dialog was cancelled; the result is never null, and Path
            // keeps its old value.
            if (pidl == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                // Sized for the 260-character path limit that the call writes into.
                StringBuilder path = new StringBuilder(260);
                // Items without a file-system path, such as virtual shell folders, fail here and
                // give false.
                if (!SHGetPathFromIDList(pidl, path))
                {
                    return false;
                }
                Path = path.ToString();
                return true;
            }
            finally
            {
                // The shell allocates the id list with the COM task allocator; it is freed on both
                // outcomes.
                Marshal.FreeCoTaskMem(pidl);
            }
        }
    }
}
