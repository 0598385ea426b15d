/*
 * Adds write access to the JPEG metadata that the base class reads. Each setter passes a small
 * edit to WriteMetaData. WriteMetaData first tries to change the metadata in place inside the open
 * read-write stream. If that fails, it clones the metadata, applies the edit and rewrites the
 * whole file through a temporary file. Files without padding are first rewritten once with
 * padding, so that later in-place writes have room. In preserveAllDates mode the original
 * timestamps are restored afterwards.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.IO;
using System.Globalization;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class WicWritableMetaData : WicReadOnlyMetaData, IFileMetaData
    {
        private FileMetaDataWriteMode _mode;

        internal WicWritableMetaData(string fileName, FileMetaDataWriteMode mode)
            : base(fileName)
        {
            _mode = mode;
        }

        #region IFileMetaData

        public new double Rating
        {
            get { return base.Rating; }
            set 
            {
                // The cast truncates toward zero, so a rating of 3.7 is stored as 3.
                WriteMetaData(delegate(BitmapMetadata md) { md.Rating = (int)value; });
            }
        }
        
        public new string Comment
        {
            get { return base.Comment; }
            set
            {
                WriteMetaData(delegate(BitmapMetadata md) { md.Comment = value; });
            }
        }

        public new string Title
        {
            get { return base.Title; }
            set
            {
                WriteMetaData(delegate(BitmapMetadata md) { md.Title = value; });
            }
        }

        public void SetDateTaken(DateTime dateTaken)
        {
            WriteMetaData(delegate(BitmapMetadata md)
            {
                // The time is written with a 12-hour clock and an invariant-culture AM/PM marker,
                // e.g. 14:05 becomes "02:05:00 PM".
                md.DateTaken = dateTaken.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
            });
        }
        #endregion

        #region Helpers
        private delegate void BMdDelegate(BitmapMetadata bmd);

        private void WriteMetaData(BMdDelegate callback)
        {
            // The timestamps are read before anything touches the file, because the padding step
            // or the fallback rewrite replaces the file.
            FileInfo dates = new FileInfo(MetaDataFileName);
            DateTime creationTime = dates.CreationTimeUtc;
            DateTime lastWriteTime = dates.LastWriteTimeUtc;
            DateTime lastAccessTime = dates.LastAccessTimeUtc;

            // When this step rewrites the file it also closes the stream, so the decoder fetched
            // next belongs to the new, padded file.
            PrepareForInPlaceOperation();

            BitmapDecoder dec = base.Decoder;
            if (dec != null)
            {
                bool inPlaceFailedOrNotSupported = false;

                try
                {
                    // This needs the read-write stream opened by the override below; TrySave
                    // returns false when the new values do not fit in the existing space.
                    InPlaceBitmapMetadataWriter md = dec.Frames[0].CreateInPlaceBitmapMetadataWriter();
                    callback(md);
                    if (!md.TrySave())
                        inPlaceFailedOrNotSupported = true;
                }
                catch (Exception)
                {
                    inPlaceFailedOrNotSupported = true;
                }

                // The same edit is applied again to a fresh clone, because the in-place writer's
                // changes were not saved.
                if (inPlaceFailedOrNotSupported)
                {
                    BitmapMetadata md = CloneMetaDataForWriting();
                    callback(md);
                    SaveAndReplaceFile(md);
                }
            }

            if (_mode == FileMetaDataWriteMode.preserveAllDates)
            {
                // The stream is closed first, so that no later write through it changes the dates.
                CloseStream();
                File.SetCreationTimeUtc(MetaDataFileName, creationTime);
                File.SetLastWriteTimeUtc(MetaDataFileName, lastWriteTime);
                File.SetLastAccessTimeUtc(MetaDataFileName, lastAccessTime);
            }
        }

        private void PrepareForInPlaceOperation()
        {
            const uint padding = 2048;

            if (Decoder == null || !Decoder.CodecInfo.FileExtensions.Contains("jpg"))
                return;

            // If any of the three blocks already has padding, the file is left unchanged, so a
            // padded file is not rewritten again.
            if (MetaData.GetQuery("/app1/ifd/PaddingSchema:Padding") != null ||
                MetaData.GetQuery("/app1/ifd/exif/PaddingSchema:Padding") != null ||
                MetaData.GetQuery("/xmp/PaddingSchema:Padding") != null)
                return;

            // check for empty metadata
            if (((Decoder.Frames[0]) == null) || ((Decoder.Frames[0].Metadata) == null))
                return;

            // Metadata taken from a decoder cannot be edited directly, so the padding is set on a
            // clone.
            BitmapMetadata md = CloneMetaDataForWriting();
            md.SetQuery("/app1/ifd/PaddingSchema:Padding", padding);
            md.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", padding);
            md.SetQuery("/xmp/PaddingSchema:Padding", padding);
            SaveAndReplaceFile(md);
        }

        private void SaveAndReplaceFile(BitmapMetadata metadata)
        {
            // The replacement uses the same container format and holds one frame made from the
            // first decoded frame's pixels, thumbnail and color contexts, together with the new
            // metadata.
            BitmapEncoder encoder = BitmapEncoder.Create(Decoder.CodecInfo.ContainerFormat);
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)Decoder.Frames[0],
                                                   Decoder.Frames[0].Thumbnail,
                                                   metadata,
                                                  Decoder.Frames[0].ColorContexts));

            string tempFileName = System.IO.Path.GetTempFileName();
            using (Stream tempStream = System.IO.File.Open(tempFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                encoder.Save(tempStream);
            }
            // The stream is closed after the encoder has finished reading from the old file and
            // before the replacement, so the file is no longer held open.
            CloseStream();

            // SafeReplace receives the temporary file, the target, and the target name with an
            // underscore appended; when it returns false, the temporary file is deleted.
            if (!FileUtil.SafeReplace(tempFileName, MetaDataFileName, MetaDataFileName + "_"))
                System.IO.File.Delete(tempFileName);
        }

        private BitmapMetadata  CloneMetaDataForWriting()
        {
            return Decoder.Frames[0].Metadata.Clone() as BitmapMetadata;
        }

        #endregion

        protected override void OpenStream()
        {
            // Read-write access, shared for both reading and writing, lets the in-place metadata
            // writer save back into the same stream.
            MetaDataStream = new FileStream(MetaDataFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

    }
}
