/*
 * Opens a wave file for shared reading and walks its RIFF chunks once, in the constructor. It
 * records the format and the start and length of the data chunk. The file then stays open, and
 * each Read seeks into the data chunk. Positions and counts passed to Read are in frames of
 * BlockAlign bytes. If header parsing fails, the file is closed before the exception is rethrown,
 * because the caller never receives an object it could close.
 */
using System;
using System.IO;
using System.Text;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A PCM wave file opened for reading: its format and the samples of its data chunk.
    /// </summary>
    public class WaveStream
    {
        private FileStream _file;
        private long _dataStart;
        private long _dataLength;

        public WaveStream(string fileName)
        {
            _file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                ReadHeader(new BinaryReader(_file));
            }
            catch
            {
                Close();
                throw;
            }
        }

        public WaveFormat Format { get; private set; }

        /// <summary>
        /// The number of sample frames (one sample of every channel) in the data chunk.
        /// </summary>
        public long SampleCount
        {
            // The guard matters because BlockAlign can be zero, for example 4-bit mono gives 1*4/8
            // = 0.
            get { return BlockAlign == 0 ? 0 : _dataLength / BlockAlign; }
        }

        public int BlockAlign
        {
            // Stereo 16-bit gives 2*16/8 = 4 bytes per frame.
            get { return Format.nChannels * Format.wBitsPerSample / 8; }
        }

        private void ReadHeader(BinaryReader reader)
        {
            if (ReadTag(reader) != "RIFF")
                throw new InvalidDataException("Not a RIFF file.");
            // The RIFF size is skipped; the chunk walk is bounded by the real file length instead.
            reader.ReadUInt32();
            if (ReadTag(reader) != "WAVE")
                throw new InvalidDataException("Not a wave file.");
            // Each chunk header needs 8 bytes: a 4-byte tag and a 4-byte size.
            while (_file.Position + 8 <= _file.Length)
            {
                string tag = ReadTag(reader);
                long size = reader.ReadUInt32();
                // Chunks are padded to an even length, so a chunk of size 3 is followed by the
                // next one 4 bytes later.
                long next = _file.Position + size + (size & 1);
                if (tag == "fmt ")
                {
                    ushort formatTag = reader.ReadUInt16();
                    ushort channels = reader.ReadUInt16();
                    int samplesPerSec = reader.ReadInt32();
                    // The byte rate and the block align stored in the file are skipped; WaveFormat
                    // and BlockAlign recompute them from channels and bits.
                    reader.ReadUInt32();
                    reader.ReadUInt16();
                    ushort bitsPerSample = reader.ReadUInt16();
                    // 1 is integer PCM; 0xFFFE (extensible) carries PCM too.
                    if (formatTag != 1 && formatTag != 0xFFFE)
                        throw new InvalidDataException("Only PCM wave files are read.");
                    Format = new WaveFormat(samplesPerSec, bitsPerSample, channels);
                }
                else if (tag == "data")
                {
                    _dataStart = _file.Position;
                    // This clamps the length for a truncated file whose data chunk claims more
                    // bytes than the file holds.
                    _dataLength = Math.Min(size, _file.Length - _dataStart);
                    // The walk stops at the data chunk, so a fmt chunk placed after the data chunk
                    // is never read and the check below throws.
                    break;
                }
                _file.Position = next;
            }
            // Zero can serve as "no data chunk" because the 12-byte RIFF header means data can
            // never start at position 0.
            if (Format == null || _dataStart == 0)
                throw new InvalidDataException("The wave file has no format or no data.");
        }

        private static string ReadTag(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }

        /// <summary>
        /// Reads up to count sample frames from frame start; returns the bytes read.
        /// </summary>
        public int Read(byte[] buffer, long start, int count)
        {
            long offset = start * BlockAlign;
            if (offset >= _dataLength)
                return 0;
            // The read is bounded by the requested frames, the buffer and the remaining data. With
            // BlockAlign 4, start 10, count 100, a 256-byte buffer and 1000 data bytes: offset is
            // 40 and bytes is min(400, 256, 960) = 256. The result is a byte count, so a buffer
            // that is not a multiple of BlockAlign can end mid-frame.
            int bytes = (int)Math.Min((long)count * BlockAlign, Math.Min(buffer.Length, _dataLength - offset));
            _file.Position = _dataStart + offset;
            int read = 0;
            while (read < bytes)
            {
                // FileStream.Read may return fewer bytes than asked, so it is called repeatedly; a
                // return of 0 means end of file and the shorter count is returned.
                int n = _file.Read(buffer, read, bytes - read);
                if (n <= 0)
                    break;
                read += n;
            }
            return read;
        }

        public void Close()
        {
            // Close can be called more than once, because the field is nulled after disposal.
            if (_file != null)
                _file.Dispose();
            _file = null;
        }
    }
}
