/*
 * Holds Windows SDK constants under their native header names, for use in platform calls.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.Win32DllImport
{
    class WinBase
    {
        internal const Int32 INVALID_HANDLE_VALUE = -1;
        /// <summary>
        /// 0x80000000 is larger than Int32.MaxValue, so unchecked keeps its bit pattern as
        /// int.MinValue, which is the value the native API receives.
        /// </summary>
        internal const Int32 GENERIC_READ = unchecked((Int32)0x80000000);
        internal const Int32 FILE_SHARE_READ = 0x00000001;
        internal const Int32 FILE_SHARE_WRITE = 0x00000002;

        internal const Int32 OPEN_EXISTING = 3;
    }

    class WinError
    {
        internal const Int32 ERROR_NO_MORE_ITEMS = 259;
        internal const Int32 ERROR_INSUFFICIENT_BUFFER = 122;
        internal const Int32 ERROR_INVALID_DATA = 13;
    }

    class Winioctl
    {
        internal const String GUID_DEVINTERFACE_VOLUME = "53f5630d-b6bf-11d0-94f2-00a0c91efb8b";
        internal const String GUID_DEVINTERFACE_DISK = "53f56307-b6bf-11d0-94f2-00a0c91efb8b";

        internal const Int32 IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS = 0x00560000;
    }
}
