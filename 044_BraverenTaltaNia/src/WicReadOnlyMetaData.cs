/*
 * Reads the comment, title, rating and date taken of a JPEG through WPF's imaging classes. Nothing
 * is opened at construction: the first property access opens a read-only stream, builds a decoder
 * and caches the first frame's metadata. Every getter swallows decoding and format errors and
 * returns a neutral value instead, such as an empty string, zero or a default DateTime. Closing
 * the stream drops the cached metadata, so the next access reopens the file and builds a new
 * decoder. Subclasses can change how the stream is opened.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Media.Imaging;

namespace Braveren.TaltaNia
{
    public class WicReadOnlyMetaData : IReadOnlyFileMetaData, IDisposable
    {
        private Stream _stream;
        private string _fileName;
        private BitmapMetadata _bitmapMetaData;
        private BitmapDecoder _bitmapDecoder;
        /// <summary>
        /// Makes Dispose idempotent, so the stream is closed at most once.
        /// </summary>
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal WicReadOnlyMetaData(string fileName)
        {
            _fileName = fileName;
        }

        ~WicReadOnlyMetaData()
        {
            Dispose(false); // parameter disposing=false
        }

        protected String MetaDataFileName
        {
            get { return _fileName; }
        }

        protected Stream MetaDataStream
        {
            get { return _stream; }
            set { _stream = value; }
        }

        protected virtual void OpenStream()
        {
            // FileShare.Read lets other readers open the file while it is held, but blocks
            // writers.
            _stream = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        protected void CloseStream()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
                // The file may be replaced while closed, so the metadata is read anew next time.
                _bitmapMetaData = null;
            }
        }

        #region IReadOnlyFileMetaData

        public string Comment
        {
            get 
            {
               // Null when no decoder could be built, for example for any name not ending in .jpg,
               // and the empty string is returned then.
               BitmapMetadata md = MetaData;
               if (md != null)
               {
                   try
                   {
                       return md.Comment;
                   }
                   catch (NotSupportedException) { }
               }
               return "";
            }
        }

        public string Title
        {
            get
            {
               BitmapMetadata md = MetaData;
               if (md != null)
               {
                   try
                   {
                      return md.Title;
                   }
                   catch (NotSupportedException) { }
               }
               return "";
            }
        }

        public double Rating
        {
            get 
            {
               BitmapMetadata md = MetaData;
               if (md != null)
               {
                   try
                   {
                       // BitmapMetadata gives an integer rating, which is widened to double here;
                       // unsupported or malformed data yields 0.
                       return md.Rating;
                   }
                   catch (NotSupportedException) { }
                   catch (ArgumentException) { }
                   catch (FileFormatException) { }
               }
               return 0;
            }
        }

        public DateTime GetDateTaken(out bool success)
        {
            // Success is reported only when a non-empty DateTaken string parses. A parse failure
            // resets it to false, and the failure paths return the default DateTime.
            success = false;

            try
            {
                BitmapMetadata md = MetaData;
                if (md != null && md.DateTaken != null && md.DateTaken.Length > 0)
                {
                    try
                    {
                        success = true;
                        // DateTime.Parse without a format provider uses the current culture's
                        // rules.
                        return DateTime.Parse(md.DateTaken);
                    }
                    catch
                    {
                        success = false;
                        return new DateTime();
                    }
                }
            }
            catch {}

            return new DateTime();
        }

        #endregion

        #region Helpers

        protected BitmapMetadata MetaData
        {
            get
            {
                // Only the first frame's metadata is read. A failed decode leaves the cache null,
                // so the next access tries again.
                if (_bitmapMetaData == null)
                {
                    try
                    {
                        BitmapDecoder dec = Decoder;
                        if (dec != null)
                            _bitmapMetaData = (BitmapMetadata)dec.Frames[0].Metadata;
                    }
                    catch (Exception) { }
                }
                return _bitmapMetaData;
            }
        }

        protected BitmapDecoder Decoder
        {
            get
            {
                // A null stream means the file was never opened or was closed by CloseStream, so
                // any decoder built on the old stream is discarded with it.
                if (MetaDataStream == null)
                {
                    OpenStream();
                    _bitmapDecoder = null;
                }

                if (_bitmapDecoder == null)
                {
                    try
                    {
                        // Only names ending in .jpg, in any letter case, get a decoder. For other
                        // names this returns null, and every getter falls back to its neutral
                        // value.
                        if (MetaDataFileName.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // PreservePixelFormat avoids converting the frame's pixels, and
                            // IgnoreColorProfile skips applying the embedded color profile.
                            _bitmapDecoder = BitmapDecoder.Create(MetaDataStream,
                                                                 BitmapCreateOptions.PreservePixelFormat |
                                                                 BitmapCreateOptions.IgnoreColorProfile,
                                                                 BitmapCacheOption.Default);
                        }
                    }
                    catch (Exception) { }
                }

                return _bitmapDecoder;
            }
        }
        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Runs for both Dispose and the finalizer; it closes the stream and clears the
                // cached metadata.
                CloseStream();
                _disposed = true;
            }
        }
        #endregion
    }
}
