/*
 * Declares the Win32 SHGetFolderPath entry point in shfolder.dll, marshalling the path buffer as
 * Unicode; the call returns an HRESULT.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SHFolder
{
    class SHFolder
    {
        [DllImport("shfolder.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFolderPath(
          IntPtr owner,
          int folder,
          IntPtr token,
          int flags,
          StringBuilder path);
    }
}
