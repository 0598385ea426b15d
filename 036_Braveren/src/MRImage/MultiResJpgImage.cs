/*
 * Holds an image at several resolutions, with up to MAX_SUBIMAGECOUNT sub-images in unmanaged
 * memory and one JPEG-encoded stream per level. BuildLevels fills level 0 with the source pixels
 * and then builds the lower levels from it. Write and Append call one Write overload with
 * different arguments, and Read calls its overload with a zero long offset. The last file error is
 * kept for GetLastError.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace MRImage
{
    internal partial class MultiResJpgImage : IDisposable
    {
        private int _imageWidth;
        private int _imageHeight;
        private MRImageFileIOError _fileIOError;
        private unsafe SubImage* _mrImages;
        private MemoryStream[] _jpgEncodedBuffers;
        private int _mrImageCount;
        private static ImageCodecInfo _jpgEncoder;

        public unsafe MultiResJpgImage()
        {
            _imageWidth = 0;
            _imageHeight = 0;
            _fileIOError = default(MRImageFileIOError);
            _mrImageCount = 0;
            // Room for every level is allocated up front with AllocHGlobal; Dispose(true) calls
            // ReleaseImages.
            _mrImages = (SubImage*)Marshal.AllocHGlobal(MAX_SUBIMAGECOUNT * sizeof(SubImage));
            _jpgEncodedBuffers = new MemoryStream[MAX_SUBIMAGECOUNT];
        }

        public unsafe bool BuildLevels(void* imageBytes, int imageBufferSize, int width, int height, int bitsPerPixel, int stride, int lowSize)
        {
            // The order matters: level 0 must be allocated before the pixels are copied into it,
            // and the transform builds the lower levels from the copied level 0. The method always
            // returns true.
            AllocImage(0, width, height);
            CopyImageToMrBuffer(0, imageBytes, width, height, bitsPerPixel, stride);
            BuildTransform(lowSize);
            return true;
        }

        public unsafe bool Write(ushort* fileName)
        {
            return Write(fileName, 2, false);
        }

        public unsafe bool Append(ushort* filename)
        {
            return Write(filename, 3, true);
        }

        public MRImageFileIOError GetLastError()
        {
            return _fileIOError;
        }

        public unsafe bool Read(ushort* fileName, int byteOffset, int width, int height, int* widthUsed, int* heightUsed)
        {
            return Read(fileName, 0L, byteOffset, width, height, widthUsed, heightUsed);
        }

        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            if (_jpgEncoder == null)
            {
                // The result is stored in a static field and shared by all instances. It is found
                // by scanning the installed decoders for a FormatID equal to the format's Guid,
                // and the last match wins.
                ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
                foreach (ImageCodecInfo codec in codecs)
                {
                    if (codec.FormatID == format.Guid)
                        _jpgEncoder = codec;
                }
            }
            return _jpgEncoder;
        }

        private void DeleteEncodedBuffersLevel(int level)
        {
            MemoryStream buffer = _jpgEncodedBuffers[level];
            if (buffer != null)
                buffer.Dispose();
            // The slot is set to null after disposal, so calling this again for the same level
            // does nothing.
            _jpgEncodedBuffers[level] = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseImages();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A static field, not a constant; it sizes both the unmanaged sub-image block and the
        /// stream array in the constructor.
        /// </summary>
        private static int MAX_SUBIMAGECOUNT = 3;
    }
}
