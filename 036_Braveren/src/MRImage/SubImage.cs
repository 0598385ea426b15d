using System.Runtime.InteropServices;

namespace MRImage
{
    /// <summary>
    /// One resolution level of a MultiResJpgImage: 32 bits per pixel, rows Stride bytes apart.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SubImage
    {
        public int Width;
        public int Height;
        public int Stride;
        public byte* Pixels;
    }
}
