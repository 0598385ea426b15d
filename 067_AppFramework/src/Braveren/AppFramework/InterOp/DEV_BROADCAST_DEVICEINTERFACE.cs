using System;
using System.Runtime.InteropServices;

namespace Braveren.AppFramework.InterOp
{
    /// <summary>
    /// The device interface form of the WM_DEVICECHANGE message data; given to
    /// Win32Import.RegisterDeviceNotification and read back from the message's lParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class DEV_BROADCAST_DEVICEINTERFACE
    {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
        public Guid dbcc_classguid;
        public short dbcc_name;
    }
}
