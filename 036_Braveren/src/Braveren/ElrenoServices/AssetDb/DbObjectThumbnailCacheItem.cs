/*
 * Holds one thumbnail's pixels together with its size, the original image's width, height and
 * aspect, bits per pixel and stride, so the thumbnail cache can keep it and write it to and read
 * it from a persistent stream. Read and Write share a fixed layout: width and height as Int16,
 * original width and height as Int32, aspect as Single, bits per pixel as a byte, buffer size as
 * Int32, stride as Int16, then the pixel bytes. The pixels are in a managed array or behind an
 * unmanaged pointer. Write uses the array when it is set and otherwise copies _bufferSize bytes
 * from the pointer. DisposeImage and both Dispose paths call AssureImageOnly.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using MRImage;

using Braveren.ElrenoServices;
using Braveren.AppFramework;


namespace Braveren.ElrenoServices.AssetDb
{
    partial class DbObjectThumbnailCacheItem : ICacheItem, ICacheDataTarget, IDisposable
    {
        MultiResJpgImage _mrImage;

        short _width;
        short _height;

        int _origWidth;
        int _origHeight;
        float _origAspect;
        byte _bpp;

        /// <summary>
        /// Only one of _managedPixels and _unmanagedPixels is used for the pixels; Write and the
        /// generator's Deliver check the managed array first.
        /// </summary>
        byte[] _managedPixels;
        unsafe sbyte* _unmanagedPixels;
        /// <summary>
        /// A value of 0 marks an item with no pixels; Write refuses such an item and Deliver does
        /// not hand it on.
        /// </summary>
        int _bufferSize;
        short _stride;

        /// <summary>
        /// Set by the generator from the record's ModificationTime and compared with it later to
        /// decide whether the item is stale.
        /// </summary>
        DateTime _modificationTime;

        public DbObjectThumbnailCacheItem() 
        {
        }

        void DisposeImage()
        {
            AssureImageOnly();
        }


        public bool IsPersistable
        {
            get { return true; }
        }

        public bool CanHandleStream
        {
            get { return false; }
        }

        public bool Read(Stream inputStream, object requestProps)
        {
            // Closing the BinaryReader also closes inputStream, on success and on failure alike.
            BinaryReader reader = new BinaryReader(inputStream);
            try
            {
                _width = reader.ReadInt16();
                _height = reader.ReadInt16();

                _origWidth = reader.ReadInt32();
                _origHeight = reader.ReadInt32();
                _origAspect = reader.ReadSingle();
                _bpp = reader.ReadByte();
                // A negative size read from a damaged stream makes ReadBytes throw, and the catch
                // below turns that into false.
                _bufferSize = reader.ReadInt32();
                _stride = reader.ReadInt16();
                // ReadBytes returns fewer bytes on a short stream without throwing, so
                // the length of _managedPixels is compared with _bufferSize.
                _managedPixels = reader.ReadBytes(_bufferSize);
                if (_managedPixels.Length != _bufferSize)
                    throw new EndOfStreamException();

                reader.Close();
            }
            catch (Exception)
            {
                reader.Close();
                // Any read error returns false, but the fields already read keep their new values.
                return false;
            }

            return true;
        }

        public unsafe bool Write(Stream outputStream, object requestProps)
        {
            // An item without pixels is never written, so the cache gets false for it.
            if (_bufferSize == 0)
                return false;

            // Closing the BinaryWriter also closes outputStream.
            BinaryWriter writer = new BinaryWriter(outputStream);

            try
            {
                writer.Write(_width);
                writer.Write(_height);

                writer.Write(_origWidth);
                writer.Write(_origHeight);
                writer.Write(_origAspect);
                writer.Write(_bpp);

                writer.Write(_bufferSize);
                writer.Write(_stride);
                byte[] managedPixels = _managedPixels;
                if (managedPixels != null)
                    writer.Write(managedPixels);
                else
                {
                    // The unmanaged pixels are copied into a temporary managed array, because
                    // BinaryWriter writes only from managed memory.
                    byte[] buffer = new byte[_bufferSize];
                    IntPtr src = new IntPtr(_unmanagedPixels);
                    Marshal.Copy(src, buffer, 0, _bufferSize);

                    writer.Write(buffer);
                }
                
                writer.Close();
            }
            catch(Exception)
            {  
                writer.Close();
                return false;
            }

            return true;
        }

        public CacheItemCreationHints CreationHints
        {
            get { return CacheItemCreationHints.None ; }
        }

        /// <summary>
        /// Every request is accepted.
        /// </summary>
        public bool NotifyNewRequest(ICacheRequest request)
        {
            return true ;
        }

        /// <summary>
        /// Always returns false, so no pixel data enters this item through this method.
        /// </summary>
        public bool Create( ICacheRequest request, byte[] buffer, object bufferDesc)
        {
            return false ;
        }

        public short Width
        {
            get { return _width ;}
        }

        public short Height
        {
            get { return _height; }
        }

        public int OriginalWidth
        {
            get { return _origWidth; }
        }
        public int OriginalHeight
        {
            get { return _origHeight; }
        }
        public float OriginalAspect
        {
            get { return _origAspect; }
        }
        public byte BitsPerPixel
        {
            get { return _bpp; }
        }

        public unsafe IntPtr UnmanagedPixels
        {
            get { return new IntPtr(_unmanagedPixels); }
        }
        public byte[] ManagedPixels
        {
            get { return _managedPixels; }
        }
        public int BufferSize
        {
            get { return _bufferSize; }
        }
        public short Stride
        {
            get { return _stride; }
        }

        /// <summary>
        /// The only field with a public setter; DbObjectThumbnailGenerator sets it when it creates
        /// the item.
        /// </summary>
        public DateTime ModificationTime
        {
            get { return _modificationTime; }
            set { _modificationTime = value; }
        }

        #region IDisposable Members

        /// <summary>
        /// Both branches do the same work, so finalization and explicit disposal release the same
        /// things.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.AssureImageOnly();
            }
            else
            {
                this.AssureImageOnly();
            }
        }
        ~DbObjectThumbnailCacheItem()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer does not run again.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
