/*
 * Reads still frames from an AVI file and can also patch a file's frame-rate fields in place. The
 * constructor opens the file read-only and walks its RIFF chunk headers once to the frame index,
 * building a list of frame positions. GetFrame then seeks to a stored position and decodes those
 * bytes as a Bitmap. If the file can't be opened, or a header size points past the end of the
 * file, the list is null and GetFrame returns null. After Dispose closes the file, GetFrame also
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Import.Utils
{
    #region AviFramePos
    /// <summary>
    /// Position of one frame read from an index entry: Start is the offset added to the parser's
    /// frames offset, and Length is the number of bytes.
    /// </summary>
    public class AviFramePos
    {
        private int _start;
        private int _length;

        public AviFramePos(int frameStart, int frameLength)
        {
            _start = frameStart;
            _length = frameLength;
        }

        public int Start
        {
            get { return _start; }
        }

        public int Length
        {
            get { return _length; }
        }
    }
    #endregion
    #region AviParser
    public class AviParser : IDisposable
    {
        private string _path;
        private int _count;
        private FileStream _file;
        private List<AviFramePos> _framesList;
        /// <summary>
        /// Absolute file offset that the index offsets are added to; GetFrames sets it while
        /// walking the headers.
        /// </summary>
        private int _framesOffset;

        #region IDisposable
        public void Dispose()
        {
            if (_file != null)
            {
                _file.Close();
                _file.Dispose();
                _file = null;
            }
        }
        #endregion

        /// <summary>
        /// framesCount caps how many index entries are read; fewer are kept if the file ends first.
        /// </summary>
        public AviParser(string filePath, int framesCount)
        {
            _path = filePath;
            _count = framesCount;
            _framesOffset = 0;
            Init();
            _framesList = GetFrames();
        }

        public Bitmap GetFrame(int index)
        {
            if (_framesList != null && index >= 0 && _framesList.Count > index)
            {   
                    
                MemoryStream memoryStream = GetFrame(_framesList[index]);
                if (memoryStream == null)
                {
                    return null;
                }
                Bitmap image = new Bitmap(memoryStream);
                memoryStream.Close();
                memoryStream.Dispose();
                
                return image;
            }
            return null;
        }

        /// <summary>
        /// Writes microseconds per frame as a little-endian 32-bit integer at offset 32, then the
        /// frame rate the same way at offset 132. For 25 fps, 1000000 / 25 = 40000 = 0x9C40,
        /// written as the bytes 40 9C 00 00. framerate must be nonzero. If the file can't be
        /// opened, the failure is logged and the file is left unchanged.
        /// </summary>
        public static void AviFileSetFrameRate(string filePath, int framerate)
        {
            try
            {
                using(FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    int microSecPerFrame = (1000000) / framerate;
                    file.Seek(32, SeekOrigin.Begin);
                    for (int i = 0; i < 4; ++i)
                    {
                        byte currentByteValue = (byte)(microSecPerFrame % 256);
                        microSecPerFrame /= 256;
                        file.WriteByte(currentByteValue);
                    }

                    file.Seek(132, SeekOrigin.Begin);
                    // This loop consumes framerate by dividing it, which is why microSecPerFrame
                    // was computed from it beforehand.
                    for (int i = 0; i < 4; ++i)
                    {
                        byte currentByteValue = (byte)(framerate % 256);
                        framerate /= 256;
                        file.WriteByte(currentByteValue);
                    }
                }
            }
            catch (IOException)
            {
                ResDebug.wPrintf(0x393, 5, String.Format("StopMotion: AviParser Cannot open file IOException: {0}",filePath));
            }
            catch (UnauthorizedAccessException)
            {
                ResDebug.wPrintf(0x393, 5, String.Format("StopMotion: AviParser Cannot open file UnauthorizedAccessException: {0}",filePath));
            }
        }

        /// <summary>
        /// On an open failure _file stays null, and both GetFrames and GetFrame check for that
        /// before using the stream.
        /// </summary>
        private void Init()
        {
            try
            {
                _file = new FileStream(_path, FileMode.Open, FileAccess.Read);
            }
            catch (IOException)
            {
                _file = null;
                ResDebug.wPrintf(0x393, 5, String.Format("StopMotion: AviParser Cannot open file IOException: {0}",_path));
            }
            catch (UnauthorizedAccessException)
            {
                _file = null;
                ResDebug.wPrintf(0x393,5,String.Format("StopMotion: AviParser Cannot open file UnauthorizedAccessException: {0}",_path));
            }
        }

        private List<AviFramePos> GetFrames()
        {
            if (_file == null)
            {
                return null;
            }
            
            List<AviFramePos> arrPosInfo = new List<AviFramePos>();

            
            // 16 is where the size field of the first LIST chunk sits, after the 12-byte RIFF
            // header and the 4-byte LIST tag.
            int size = 16;
            // Each TryAdvance moves size from one size field to the next chunk's size field: 4 for
            // the field, then the chunk size, then 4 for the next tag. A field of 4096 at offset
            // 16 gives 16 + 4096 + 8 = 4120.
            _file.Seek(size, SeekOrigin.Begin);

            // "hdrl" = LIST (4 bytess)      |Size (not include size and type
            if (!TryAdvance(ref size, GetChunkSize(), 8))
            {
                return null;
            }
            _file.Seek(size, SeekOrigin.Begin);

            // "strl" = LIST (4 bytess)      |Size (not include size and type
            if (!TryAdvance(ref size, GetChunkSize(), 8))
            {
                return null;
            }

            // "movi" = LIST (4 bytes)
            if ((long)size + 12 > _file.Length)
            {
                return null;
            }
            // Index offsets are added to the point 12 bytes past the movi list's size field, which
            // is where GetFrame starts reading.
            _framesOffset = size + 12;
            _file.Seek(size, SeekOrigin.Begin);
            // A 12-byte header steps past the whole movi list and past the next chunk's tag and
            // size, so size lands on the first index entry.
            if (!TryAdvance(ref size, GetChunkSize(), 12))
            {
                return null;
            }
            _file.Seek(size, SeekOrigin.Begin);

            for (int frameNumber = 0; frameNumber < _count; frameNumber++)
            {
                // Each index entry is 16 bytes, so the loop stops once a whole entry no longer
                // fits in the file.
                if ((long)size + 16 > _file.Length)
                {
                    break;
                }
                // Skips the entry's first 8 bytes. The next two 32-bit values become the frame's
                // Start and Length, and the final += 8 moves on to the next entry.
                size += 8;
                _file.Seek(size, SeekOrigin.Begin);

                int frameSize = GetChunkSize();
                int paletteChange = GetChunkSize();

                arrPosInfo.Add(new AviFramePos(frameSize, paletteChange));

                size += 8;
            }
        
            return arrPosInfo;
        }

        /// <summary>
        /// Returns null for a negative position or a frame that would end past the file. Otherwise
        /// it copies Length bytes from _framesOffset + Start into a stream rewound to 0 for the
        /// Bitmap constructor.
        /// </summary>
        private MemoryStream GetFrame(AviFramePos pos)
        {
            if (_file == null)
            {
                return null;
            }
            
            long frameEnd = (long)_framesOffset + pos.Start + pos.Length;
            if (pos.Start < 0 || pos.Length < 0 || frameEnd > _file.Length)
            {
                return null;
            }

            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = new byte[pos.Length];
            _file.Seek(_framesOffset + pos.Start, SeekOrigin.Begin);
            _file.Read(buffer, 0, pos.Length);
            memoryStream.Write(buffer, 0, pos.Length);
            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// Sets size to size + chunkSize + headerSize and returns true. It returns false and leaves
        /// size unchanged when chunkSize is negative or the target lies beyond the file or the int
        /// range. The sum is done in long so a large chunk size can't wrap around before the check.
        /// </summary>
        private bool TryAdvance(ref int size, int chunkSize, int headerSize)
        {
            long next = (long)size + chunkSize + headerSize;
            if (chunkSize < 0 || next > _file.Length || next > int.MaxValue)
            {
                return false;
            }
            size = (int)next;
            return true;
        }

        /// <summary>
        /// Reads four bytes as a little-endian 32-bit integer; for example, 10 00 00 00 gives 16.
        /// ReadByte returns -1 at end of file, and ORing in a shifted -1 sets the high bits, so a
        /// short read gives a negative value that TryAdvance rejects.
        /// </summary>
        private int GetChunkSize()
        {
            int size = 0;
            for (int i = 0; i < 4; ++i)
            {
                size |= _file.ReadByte() << (i * 8);
            }
            return size;
        }
    }
    #endregion
}
