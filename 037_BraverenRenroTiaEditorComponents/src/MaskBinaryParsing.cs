/*
 * Wraps a byte payload in a 12-byte header and unwraps it again. Pack writes a four-byte marker,
 * the version and the payload length, each as an Int32 in BitConverter's machine byte order, then
 * the payload. Unpack accepts a buffer only after FormatCheck has matched the marker and the
 * stored length, and then returns the payload and the version.
 */
using System;
using System.Linq;
using System.Text;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class MaskBinaryParsing
    {
        /// <summary>
        /// Four character codes packed into one Int32 with the first character in the lowest byte.
        /// It is written at offset 0 and compared on unpack.
        /// </summary>
        static readonly int MagicNumber = 'k' + ('s' << 8) + ('a' << 16) + ('M' << 24);
        static readonly int versionPos = 4;
        static readonly int dataLenPos = 8;
        static readonly int dataPos = 12;
        static readonly int headSize = 12;

        /// <summary>
        /// On failure dataVersion becomes -1 and null is returned, so callers must check both.
        /// </summary>
        public static byte[] Unpack(byte[] pack, ref int dataVersion)
        {
            if (FormatCheck(pack))
            {
                dataVersion = BitConverter.ToInt32(pack, versionPos);
                return pack.Skip(dataPos).ToArray();
            }
            dataVersion = -1;
            return null;
        }

        public static byte[] Pack(byte[] data, int dataVersion)
        {
            int dataLen = data.Length;
            byte[] head = BitConverter.GetBytes(MagicNumber);
            byte[] len = BitConverter.GetBytes(dataLen);
            byte[] version = BitConverter.GetBytes(dataVersion);

            byte[] r = new byte[dataLen + headSize];
            Array.Copy(head, 0, r, 0, 4);
            Array.Copy(version, 0, r, versionPos, 4);
            Array.Copy(len, 0, r, dataLenPos, 4);
            Array.Copy(data, 0, r, dataPos, data.Length);
            return r;
        }

        static bool FormatCheck(byte[] pack)
        {
            if (pack == null || pack.Length < headSize)
            {
                return false;
            }
            int head = BitConverter.ToInt32(pack, 0);
            if (head != MagicNumber)
            {
                return false;
            }

            int dataLen = BitConverter.ToInt32(pack, dataLenPos);
            int totalLen = dataLen + headSize;
            // A 5-byte payload gives a 17-byte pack. A stored length that makes the total zero or
            // negative is rejected.
            if (totalLen <= 0 || pack.Length != totalLen)
            {
                return false;
            }
            return true;
        }
    }
}
