using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A bitmap in shared memory: the engine writes its pixels through RawData, WPF shows them
    /// through IoBitmap after IoBitmap.Invalidate(). Four bytes a pixel.
    /// </summary>
    public class IopBitmap : IDisposable
    {
        private const uint PAGE_READWRITE = 0x04;
        private const uint FILE_MAP_ALL_ACCESS = 0xF001F;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll")]
        private static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        private IntPtr _section;
        private IntPtr _view;

        /// <summary>
        /// With alpha the pixels are premultiplied BGRA, otherwise BGR with an unused byte.
        /// </summary>
        public IopBitmap(int width, int height, bool alpha)
            : this(width, height, alpha ? PixelFormats.Pbgra32 : PixelFormats.Bgr32)
        {
        }

        public IopBitmap(int width, int height, PixelFormat format)
        {
            Width = width;
            Height = height;
            uint size = (uint)(width * height * 4);
            _section = CreateFileMapping(new IntPtr(-1), IntPtr.Zero, PAGE_READWRITE, 0, size, null);
            if (_section == IntPtr.Zero)
            {
                throw new OutOfMemoryException("No memory section for a bitmap of " + width + "x" + height + ".");
            }
            _view = MapViewOfFile(_section, FILE_MAP_ALL_ACCESS, 0, 0, new UIntPtr(size));
            IoBitmap = (System.Windows.Interop.InteropBitmap)Imaging.CreateBitmapSourceFromMemorySection(_section, width, height, format, Stride, 0);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// The bytes of one row.
        /// </summary>
        public int Stride
        {
            get { return Width * 4; }
        }

        /// <summary>
        /// The first byte of the pixels, row by row from the top.
        /// </summary>
        public IntPtr RawData
        {
            get { return _view; }
        }

        public System.Windows.Interop.InteropBitmap IoBitmap { get; private set; }

        public void Dispose()
        {
            if (_view != IntPtr.Zero)
            {
                UnmapViewOfFile(_view);
                _view = IntPtr.Zero;
            }
            if (_section != IntPtr.Zero)
            {
                CloseHandle(_section);
                _section = IntPtr.Zero;
            }
        }
    }
}
