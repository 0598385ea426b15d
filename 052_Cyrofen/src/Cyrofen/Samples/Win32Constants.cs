using System;
using System.Runtime.InteropServices;

namespace Cyrofen.Samples
{
    /// <summary>
    /// Win32 constants and structures the program passes to and gets from user32.
    /// </summary>
    public static class Win32Constants
    {
        public const int WM_COPYDATA = 0x004A;

        public enum SystemMetric
        {
            SM_REMOTESESSION = 0x1000,
        }

        /// <summary>
        /// What WM_COPYDATA carries from another process: here a file path as a string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }
    }
}
