/*
 * Reusable pixel buffer with four bytes per pixel: Resize keeps the byte array at width × height ×
 * 4 and records the dimensions that Width and Height report.
 */
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ImageData
    {
        private byte[] _array = new byte[0];
        private int _width;
        private int _height;
        public void Resize(uint width, uint height)
        {
            // The array is reallocated only when its length must change; at 1920×1080 it becomes
            // 8,294,400 bytes, and Array.Resize keeps existing bytes up to the new length.
            if (_array.Length != width * height * 4)
                Array.Resize(ref _array, Convert.ToInt32(width * height * 4));
            _width = Convert.ToInt32(width);
            _height = Convert.ToInt32(height);
        }
        public void Resize(int width, int height)
        {
            if (_array.Length != width * height * 4)
                Array.Resize(ref _array, width * height * 4);
            _width = Convert.ToInt32(width);
            _height = Convert.ToInt32(height);

        }
        public byte[] Data
        {
            get
            {
                return _array;
            }
        }
        public int Width
        {
            get
            {
                return _width;
            }
        }
        public int Height
        {
            get
            {
                return _height;
            }
        }
    }
}
