namespace Braveren.CloudManager
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Class to manage the reading and writing of pipes.
    /// </summary>
    public class StreamString
    {
        /// <summary>
        /// The stream to be read.
        /// </summary>
        private Stream ioStream;

        /// <summary>
        /// Pipe encoding type.
        /// </summary>
        private UnicodeEncoding streamEncoding;

        /// <summary>Initializes a new instance of the <see cref="StreamString"/> class.</summary>
        /// <param name="ioStream">The io stream.</param>
        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UnicodeEncoding();
        }

        /// <summary>
        /// Read the a packet from the pipe stream.
        /// </summary>
        /// <returns>unpacked data</returns>
        public string ReadString()
        { 
            int len = 0;

            // ReadByte returns -1 at end of stream, so the four checks below catch a missing or
            // short prefix.
            int fileByte1 = ioStream.ReadByte();
            int fileByte2 = ioStream.ReadByte();
            int fileByte3 = ioStream.ReadByte();
            int fileByte4 = ioStream.ReadByte();

            if (fileByte1 >= 0 && 
                fileByte2 >= 0 && 
                fileByte3 >= 0 && 
                fileByte4 >= 0)
            {
                // Low byte first: bytes 0x0A,0,0,0 give 10 bytes, which is 5 UTF-16 characters. A
                // last byte of 0x80 or above makes len negative, and that reads as empty.
                len = fileByte1 + (fileByte2 << 8) + 
                      (fileByte3 << 16) + (fileByte4 << 24);
                if (len > 0)
                {
                    using (var inBuffer = new MemoryStream())
                    {
                        // The buffer is capped at 4096 bytes so a large prefix does not allocate
                        // it all up front.
                        var chunk = new byte[Math.Min(len, 4096)];
                        int remaining = len;
                        while (remaining > 0)
                        {
                            int read = ioStream.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                            if (read <= 0)
                            {
                                break;
                            }

                            inBuffer.Write(chunk, 0, read);
                            remaining -= read;
                        }

                        // GetBuffer may be longer than the data written, so only Length bytes are
                        // decoded.
                        return streamEncoding.GetString(inBuffer.GetBuffer(), 0, (int)inBuffer.Length);
                    }
                }
            }

            // An empty message and a failed read look the same to the caller.
            return "";
        }

        /// <summary>
        /// Packs the string into a wire ready
        /// string that is length prefixed.
        /// </summary>
        /// <param name="outString">String to pack and send</param>
        /// <returns>Effected lengt with prefix taken into account</returns>
        public int WriteString(string outString)
        {
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            int bufferLen = outBuffer.Length;
            // BitConverter writes in machine byte order, which matches ReadString's low-byte-first
            // prefix on little-endian hosts.
            ioStream.Write(BitConverter.GetBytes(bufferLen), 0, 4);
            ioStream.Write(outBuffer, 0, bufferLen);
            ioStream.Flush();

            // Example: "hi" is 4 bytes, so 8 is returned.
            return outBuffer.Length + 4;
        }
    }
}
