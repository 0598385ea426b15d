/*
 * Declares static entry points into the native MultiPlayer.dll and keeps no state of its own.
 * Create returns a ulong handle, which the other player calls take as their first argument, and
 * Destroy takes it back. Because of CharSet.Unicode with LPTStr, every string parameter crosses as
 * a UTF-16 wide string.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MultiPlayer
    {
        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern ulong Create();

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void Destroy(ulong p);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern int IsMultiPlayerSupported([MarshalAs(UnmanagedType.LPTStr)] String fileName);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void SetTimelineFrameRate(ulong id, double framerate);

        /// <summary>
        /// The int result of the native call is handed back unchanged; nothing here interprets or
        /// checks it.
        /// </summary>
        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern int Open(ulong id, [MarshalAs(UnmanagedType.LPTStr)] String fileName, ulong startTime, ulong endTime, double dTLFrameRate);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void Seek(ulong id, ulong pos, int frameidx, [MarshalAs(UnmanagedType.LPTStr)] String effectProperty);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void Stop(ulong id);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern ulong GetCurrentSample(ulong id);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void ApplyEffect(byte[] source, byte[] dest, int width, int height, [MarshalAs(UnmanagedType.LPTStr)] String effectProperty, byte[] prev, byte[] next);

        /// <summary>
        /// This binds to the same native export as the byte[] overload but passes the source as a
        /// raw pointer, so the caller must keep that memory valid for the whole call.
        /// </summary>
        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void ApplyEffect(IntPtr source, byte[] dest, int width, int height, [MarshalAs(UnmanagedType.LPTStr)] String effectProperty, byte[] prev, byte[] next);

    }
}
