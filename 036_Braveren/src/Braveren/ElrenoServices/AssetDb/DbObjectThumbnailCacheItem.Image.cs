/*
 * Holds a thumbnail as a multi-resolution image built from raw pixels and derives from it a 32-bit
 * pixel buffer of a requested size. Create replaces any earlier multi-resolution image and records
 * the original size and aspect ratio. SetToScaledImage then picks a level and fills a fresh
 * unmanaged buffer. AssureImageOnly drops the multi-resolution image and moves that buffer into a
 * managed array. The unmanaged buffer is always released through FreeUnmanagedPixels, which also
 * nulls the pointer so it is never freed twice.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using MRImage;

using Braveren.AppFramework;

namespace Braveren.ElrenoServices.AssetDb
{
    /// <summary>
    /// The item's image: an image source hands its pixels to Create, which keeps them as a
    /// multi-resolution image; SetToScaledImage makes the pixels of the requested size from it.
    /// </summary>
    partial class DbObjectThumbnailCacheItem
    {
        private const int LowestLevelSize = 32;

        public bool Read(string inputFile, object requestProps)
        {
            try
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException and
                // give false, while other exceptions such as UnauthorizedAccessException reach the
                // caller.
                return Read(File.OpenRead(inputFile), requestProps);
            }
            catch (IOException)
            {
                return false;
            }
        }

        public bool Write(string outputFile, object requestProps)
        {
            try
            {
                return Write(File.Create(outputFile), requestProps);
            }
            catch (IOException)
            {
                return false;
            }
        }

        public unsafe bool Create(ICacheRequest request, IntPtr pixels, object bufferDesc)
        {
            ThumbnailBufferDescription description = bufferDesc as ThumbnailBufferDescription;
            if (description == null || pixels == IntPtr.Zero)
            {
                return false;
            }
            if (_mrImage != null)
            {
                _mrImage.Dispose();
            }
            _mrImage = new MultiResJpgImage();
            _mrImage.BuildLevels(pixels.ToPointer(), description.BufferSize, description.PixelWidth, description.PixelHeight,
                description.BitsPerPixel, description.Stride, LowestLevelSize);
            _origWidth = description.OriginalWidth;
            _origHeight = description.OriginalHeight;
            // An original height of zero gives an aspect of 0 instead of a division by zero.
            _origAspect = description.OriginalHeight == 0 ? 0f : (float)description.OriginalWidth / description.OriginalHeight;
            return true;
        }

        /// <summary>
        /// Scales the smallest level that covers width x height to fit inside it, keeping the
        /// aspect ratio.
        /// </summary>
        public unsafe void SetToScaledImage(int width, int height)
        {
            if (_mrImage == null || _mrImage.LevelCount == 0 || width <= 0 || height <= 0)
            {
                return;
            }
            int level = 0;
            // Steps down while the next level still covers both dimensions; if level 1 is 256x192
            // and level 2 is 128x96, a 100x100 request stops at level 1.
            while (level + 1 < _mrImage.LevelCount && _mrImage.GetLevel(level + 1)->Width >= width && _mrImage.GetLevel(level + 1)->Height >= height)
            {
                level++;
            }
            SubImage* source = _mrImage.GetLevel(level);
            // Taking the smaller ratio keeps the aspect; for 256x192 into 100x100 the scale is
            // min(0.390625, 0.5208) = 0.390625, giving 100x75, and Math.Max keeps each side at
            // least 1.
            double scale = Math.Min((double)width / source->Width, (double)height / source->Height);
            int targetWidth = Math.Max(1, (int)(source->Width * scale));
            int targetHeight = Math.Max(1, (int)(source->Height * scale));

            FreeUnmanagedPixels();
            _stride = (short)(targetWidth * 4);
            _bufferSize = _stride * targetHeight;
            _unmanagedPixels = (sbyte*)Marshal.AllocHGlobal(_bufferSize);
            // Nearest-neighbour sampling maps each target row and column back to source row
            // y*Height/targetHeight and column x*Width/targetWidth, and copies one 4-byte pixel
            // from there.
            for (int y = 0; y < targetHeight; y++)
            {
                byte* src = source->Pixels + (y * source->Height / targetHeight) * source->Stride;
                uint* dst = (uint*)((byte*)_unmanagedPixels + y * _stride);
                for (int x = 0; x < targetWidth; x++)
                {
                    dst[x] = *(uint*)(src + (x * source->Width / targetWidth) * 4);
                }
            }
            _width = (short)targetWidth;
            _height = (short)targetHeight;
            _bpp = 32;
            // The new unmanaged buffer is now the only pixel data, which AssureImageOnly later
            // copies into managed memory.
            _managedPixels = null;
        }

        /// <summary>
        /// Keeps only the plain image: the multi-resolution source is dropped and the pixels move to
        /// managed memory.
        /// </summary>
        private unsafe void AssureImageOnly()
        {
            if (_mrImage != null)
            {
                _mrImage.Dispose();
                _mrImage = null;
            }
            if (_unmanagedPixels != null)
            {
                _managedPixels = new byte[_bufferSize];
                Marshal.Copy((IntPtr)_unmanagedPixels, _managedPixels, 0, _bufferSize);
                FreeUnmanagedPixels();
            }
        }

        private unsafe void FreeUnmanagedPixels()
        {
            if (_unmanagedPixels != null)
            {
                Marshal.FreeHGlobal((IntPtr)_unmanagedPixels);
                _unmanagedPixels = null;
            }
        }
    }
}
