/*
 * Holds a pixel byte array and its dimensions, and reallocates the array only when the total byte
 * count changes, so one buffer can be reused across resizes of differing shape.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A reusable pixel buffer with its width, height and bytes per pixel.
    /// </summary>
    internal class BufferSample
    {
        private int _width;
        private int _height;
        private int _bytePerPixel = 4;
        public byte[] Buf = new byte[] { };
      
        public BufferSample()
        {

        }
        public BufferSample(int width, int height)
        {
            ResizeBuf(width, height);

        }
        public BufferSample(int width, int height, int bpp)
        {
            ResizeBuf(width, height, bpp);
        }

        public void ResizeBuf(double width, double height)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes 2
            // and 3.5 becomes 4.
            System.Int32 iWidth =System.Convert.ToInt32( width);
            System.Int32 iHeight = System.Convert.ToInt32(height);
            ResizeBuf(iWidth, iHeight);
        }
        public void ResizeBuf(int width, int height)
        {
            // default use 32 bits/pixel.
            ResizeBuf(width, height, 4);
        }
        public void ResizeBuf(int width, int height, int bpp)
        {
            // Compares byte totals, not dimensions. Resizing 4x2 to 2x4 at 4 bpp keeps the same
            // 32-byte array with its old contents.
            if (width * height * bpp != _width * _height * _bytePerPixel)
            {
                Buf = new byte[width * height * bpp];
            }
            _width = width;
            _height = height;
            _bytePerPixel = bpp;
        }

        public void Clear()
        {
            Array.Clear(Buf, 0, Buf.Length);
        }

        public int Width { get { return _width; } }
        public int Height { get { return _height; } }
        /// <summary>
        /// Row length in bytes with no padding, so width 10 at 4 bpp gives 40.
        /// </summary>
        public int Stride { get { return _width * _bytePerPixel; } }

    }
}
