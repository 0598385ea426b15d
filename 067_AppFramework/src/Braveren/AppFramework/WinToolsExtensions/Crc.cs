namespace Braveren.AppFramework.WinToolsExtensions
{
    /// <summary>
    /// CRC-32 (IEEE, reflected), fed value by value.
    /// </summary>
    public static class Crc
    {
        private static readonly uint[] _table = CreateTable();

        /// <summary>
        /// Folds the four bytes of the value, lowest first, into the CRC.
        /// </summary>
        public static uint ApplyDWORD(uint value, uint crc)
        {
            for (int i = 0; i < 4; i++)
            {
                crc = _table[(crc ^ (value >> (8 * i))) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
