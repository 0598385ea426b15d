/*
 * Wraps one native sample handle and forwards each query to MultiPlayer.dll with it. The handle is
 * stored exactly as given and never checked. Release hands it back to the native side, and later
 * calls on the instance would pass the same handle again.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MultiPlayerInlaySample
    {
        private ulong _sampleID;

        public MultiPlayerInlaySample(ulong sampleID)
        {
            _sampleID = sampleID;
        }

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void InlayBuffer_ReadBuffer(ulong pSample, IntPtr pBuf);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern void InlayBuffer_Release(ulong pSample);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern double InlayBuffer_GetTime(ulong pSample);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern int InlayBuffer_GetWidth(ulong pSample);

        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern int InlayBuffer_GetHeight(ulong pSample);

        /// <summary>
        /// With no MarshalAs attribute, the bool return is read as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("MultiPlayer.dll", CharSet = CharSet.Unicode)]
        public static extern Boolean InlayBuffer_GetSeek(ulong pSample);

        public double GetTime()
        {
            // The raw native time is divided by 10,000,000, so a raw 25,000,000 gives 2.5. The
            // float literal is exact, and the division is done in double.
            return InlayBuffer_GetTime(_sampleID) / 10000000.0f;
        }

        public int GetWidth()
        {
            return InlayBuffer_GetWidth(_sampleID);
        }

        public int GetHeight()
        {
            return InlayBuffer_GetHeight(_sampleID);
        }

        public bool GetSeek()
        {
            return InlayBuffer_GetSeek(_sampleID);
        }

        /// <summary>
        /// No size goes to the native side, so the caller must allocate pBuf large enough and owns
        /// that memory.
        /// </summary>
        public void ReadBuffer(IntPtr pBuf)
        {
            InlayBuffer_ReadBuffer(_sampleID, pBuf);
        }

        public void Release()
        {
            InlayBuffer_Release(_sampleID);
        }
    }
}
