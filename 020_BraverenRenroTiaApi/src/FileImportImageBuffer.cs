/*
 * Value type grouping an image's pixels, held in a stream, unmanaged memory or a byte array, with
 * size and row layout.
 */
using System;
using System.IO;

namespace Braveren.RenroTia.Api
{
    public struct FileImportImageBuffer
    {
        public MemoryStream MemoryStreamData;
        public IntPtr UnmanagedPixelData;
        public byte[] PixelData;
        public int PixelWidth;
        public int PixelHeight;
        public int BitsPerPixel;
        public int BufferSize;
        public int Stride;
    }
}
