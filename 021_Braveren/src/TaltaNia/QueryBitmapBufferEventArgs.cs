/*
 * Lets a raiser describe a bitmap through BitmapData and ask handlers to return a pointer to a
 * buffer for it. BitmapData itself cannot be changed once built.
 */
using System;

namespace Braveren.TaltaNia
{

    public class QueryBitmapBufferEventArgs : System.EventArgs
    {
        BitmapData _bitmapData;
        IntPtr _bitmapBuffer;

        public QueryBitmapBufferEventArgs(BitmapData bitmapData)
        {
            this._bitmapData = bitmapData;
            // Starts as IntPtr.Zero, so a raiser that still sees Zero after the event knows no
            // handler supplied a buffer.
            this._bitmapBuffer = IntPtr.Zero;
        }

        public BitmapData BitmapData
        {
            get
            {
                return this._bitmapData;
            }
        }

        public IntPtr BitmapBuffer
        {
            get
            {
                return this._bitmapBuffer;
            }

            set
            {
                this._bitmapBuffer = value;
            }
        }
    }

    public class BitmapData
    {
        /// <summary>
        /// Values are stored as given, with no check that Stride, Width, Height and PixelFormat
        /// agree with BufferLength.
        /// </summary>
        public BitmapData(int width, int height, double dpiX, double dpiY, int stride, System.Windows.Media.PixelFormat pixelFormat, long bufferLength)
        {
            this.Width = width;
            Height = height;
            DpiX = dpiX;
            DpiY = dpiY;
            Stride = stride;
            PixelFormat = pixelFormat;
            BufferLength = bufferLength;
        }

        public double DpiX { get; private set; }

        public double DpiY { get; private set; }

        public int Width { get; private set; }

        /// <summary>
        /// Held as a long, unlike the int width, height and stride.
        /// </summary>
        public long BufferLength { get; private set; }

        public int Height { get; private set; }

        public int Stride { get; private set; }

        public System.Windows.Media.PixelFormat PixelFormat { get; private set; }
    }
}
