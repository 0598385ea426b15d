/*
 * Declares two user32 imports, one for system metrics and one for a window's rectangle, with the
 * sequential Rect struct that GetWindowRect fills in place through its ref argument.
 */
using System;
using System.Runtime.InteropServices;
using Cyrofen.Samples;

namespace Cyrofen.WinSDKHelper
{
    /// <summary>
    /// The user32 calls the utilities make.
    /// </summary>
    public static class Win32Functions
    {
        /// <summary>
        /// The fields follow the native RECT layout in order: left, top, right, bottom, each a
        /// 32-bit int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(Win32Constants.SystemMetric nIndex);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Rect lpRect);
    }
}
