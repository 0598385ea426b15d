/*
 * Turns a byte array into a hex string, writing two uppercase digits per byte. Null or empty input
 * gives an empty string.
 */
using System.Linq;
using System.Text;

namespace Braveren.RenroTia.ElromexTools
{
    public class ConvertHelper
    {
        public static string ByteArrayToHexString(byte[] array)
        {
            if (array == null || array.Length == 0)
                return string.Empty;

            StringBuilder hex = new StringBuilder(array.Length * 2);
            foreach (byte b in array)
            {
                string byteString = string.Format("{0:X2}", b);
                // The low digit comes before the high one, so 0x1F is written "F1" and {0x1F,
                // 0xA0} gives "F10A".
                hex.Append(byteString[1]);  // least significant hex digit
                hex.Append(byteString[0]);  // most significant hex digit
            }
            return hex.ToString();
        }
    }
}
