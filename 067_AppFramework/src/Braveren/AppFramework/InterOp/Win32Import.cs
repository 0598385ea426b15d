/*
 * Declares the Windows API entry points and message constants that drive and device-arrival code
 * calls through P/Invoke; the wrappers share no state.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Braveren.AppFramework.InterOp
{
    /// <summary>
    /// The Windows functions and constants for drives and device notifications.
    /// </summary>
    public static class Win32Import
    {
        /// <summary>
        /// Compared against window messages and the device type in DEV_BROADCAST headers, so they
        /// must match the Windows SDK values.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219;
        public const int DBT_DEVTYP_VOLUME = 0x00000002;
        public const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        /// <summary>The device type of a volume in a DEV_BROADCAST header.</summary>
        public const int DEV_BROADCAST_VOLUME = DBT_DEVTYP_VOLUME;
        /// <summary>
        /// Compared with the result of GetDriveType.
        /// </summary>
        public const uint DRIVE_CDROM = 5;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint GetDriveType(string rootPathName);

        /// <summary>
        /// SetLastError lets callers read Marshal.GetLastWin32Error after a false return, and each
        /// StringBuilder needs at least the capacity passed as its size.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, uint volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer, uint fileSystemNameSize);

        /// <summary>
        /// Returns IntPtr.Zero on failure, and a non-zero handle must later go to
        /// UnregisterDeviceNotification.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, uint flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterDeviceNotification(IntPtr handle);
    }
}
