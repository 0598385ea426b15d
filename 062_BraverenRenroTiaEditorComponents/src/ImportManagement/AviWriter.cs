using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    /// <summary>
    /// Writes a stop-motion video: a Motion-JPEG AVI whose frames are the captured images, each
    /// image file appended as one frame (JPEG files as they are, other formats encoded to JPEG).
    /// </summary>
    public class AviWriter
    {
        private FileStream _stream;
        private BinaryWriter _writer;
        private readonly List<KeyValuePair<uint, uint>> _index = new List<KeyValuePair<uint, uint>>(); // offset in movi, size
        private long _riffSizePos, _avihFramesPos, _strhLengthPos, _moviSizePos, _moviStart;
        private int _width, _height;
        private uint _maxFrameSize;

        /// <summary>
        /// Starts the file: frameRate frames a second at width x height. The prototype frame is
        /// the first image of the sequence; the frames themselves come through AppendFrame.
        /// </summary>
        public void Open(string path, string prototypeFramePath, uint frameRate, int width, int height)
        {
            _width = width;
            _height = height;
            _stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            _writer = new BinaryWriter(_stream);

            WriteFourCC("RIFF"); _riffSizePos = _stream.Position; _writer.Write(0u); WriteFourCC("AVI ");

            WriteFourCC("LIST"); _writer.Write(4u + 8 + 56 + 12 + 8 + 56 + 8 + 40); WriteFourCC("hdrl");
            WriteFourCC("avih"); _writer.Write(56u);
            _writer.Write(frameRate == 0 ? 0u : 1000000u / frameRate); // microseconds a frame
            _writer.Write(0u);          // max bytes a second
            _writer.Write(0u);          // padding granularity
            _writer.Write(0x10u);       // AVIF_HASINDEX
            _avihFramesPos = _stream.Position; _writer.Write(0u); // total frames
            _writer.Write(0u);          // initial frames
            _writer.Write(1u);          // streams
            _writer.Write(0u);          // suggested buffer size
            _writer.Write((uint)width); _writer.Write((uint)height);
            _writer.Write(new byte[16]); // reserved

            WriteFourCC("LIST"); _writer.Write(4u + 8 + 56 + 8 + 40); WriteFourCC("strl");
            WriteFourCC("strh"); _writer.Write(56u);
            WriteFourCC("vids"); WriteFourCC("MJPG");
            _writer.Write(0u);          // flags
            _writer.Write((ushort)0); _writer.Write((ushort)0); // priority, language
            _writer.Write(0u);          // initial frames
            _writer.Write(1u);          // scale
            _writer.Write(frameRate);   // rate: frames a second
            _writer.Write(0u);          // start
            _strhLengthPos = _stream.Position; _writer.Write(0u); // length in frames
            _writer.Write(0u);          // suggested buffer size
            _writer.Write(uint.MaxValue); // quality: default
            _writer.Write(0u);          // sample size
            _writer.Write((short)0); _writer.Write((short)0); _writer.Write((short)width); _writer.Write((short)height);
            WriteFourCC("strf"); _writer.Write(40u);
            _writer.Write(40u); _writer.Write(width); _writer.Write(height);
            _writer.Write((ushort)1); _writer.Write((ushort)24);
            WriteFourCC("MJPG"); _writer.Write((uint)(width * height * 3));
            _writer.Write(0); _writer.Write(0); _writer.Write(0u); _writer.Write(0u);

            WriteFourCC("LIST"); _moviSizePos = _stream.Position; _writer.Write(0u); _moviStart = _stream.Position; WriteFourCC("movi");
        }

        /// <summary>
        /// Appends the image file as the next frame.
        /// </summary>
        public void AppendFrame(string framePath)
        {
            byte[] data = ReadAsJpeg(framePath);
            uint offset = (uint)(_stream.Position - _moviStart);
            WriteFourCC("00dc");
            _writer.Write((uint)data.Length);
            _writer.Write(data);
            if ((data.Length & 1) != 0) _writer.Write((byte)0);
            _index.Add(new KeyValuePair<uint, uint>(offset, (uint)data.Length));
            _maxFrameSize = Math.Max(_maxFrameSize, (uint)data.Length);
        }

        /// <summary>
        /// Writes the index and the sizes and frame count into the headers, and closes the file.
        /// </summary>
        public void Close()
        {
            if (_writer == null) return;
            long moviEnd = _stream.Position;
            WriteFourCC("idx1");
            _writer.Write((uint)(_index.Count * 16));
            foreach (KeyValuePair<uint, uint> entry in _index)
            {
                WriteFourCC("00dc");
                _writer.Write(0x10u); // AVIIF_KEYFRAME
                _writer.Write(entry.Key);
                _writer.Write(entry.Value);
            }
            long end = _stream.Position;

            Patch(_riffSizePos, (uint)(end - 8));
            Patch(_moviSizePos, (uint)(moviEnd - _moviSizePos - 4));
            Patch(_avihFramesPos, (uint)_index.Count);
            Patch(_strhLengthPos, (uint)_index.Count);

            _writer.Close();
            _writer = null;
            _stream = null;
        }

        private byte[] ReadAsJpeg(string framePath)
        {
            byte[] bytes = File.ReadAllBytes(framePath);
            if (bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                return bytes;
            using (MemoryStream input = new MemoryStream(bytes))
            using (Bitmap image = new Bitmap(input))
            using (MemoryStream output = new MemoryStream())
            {
                image.Save(output, ImageFormat.Jpeg);
                return output.ToArray();
            }
        }

        private void Patch(long position, uint value)
        {
            _stream.Position = position;
            _writer.Write(value);
        }

        private void WriteFourCC(string fourCC)
        {
            _writer.Write(Encoding.ASCII.GetBytes(fourCC));
        }
    }
}
