// Stand-in for the debug library's CRC32 helper (DebugUtilFx), which the commands use to fold their parameters into a checksum.
namespace DebugUtilFx.Core
{
	public static class CRC32
	{
		private static readonly uint[] _table = CreateTable();

		private static uint[] CreateTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[i] = c;
			}
			return table;
		}

		/// <summary>Continues crc over the four bytes of value.</summary>
		public static uint CalcCRC32(int value, uint crc)
		{
			uint c = ~crc;
			for (int i = 0; i < 4; i++)
			{
				c = _table[(c ^ (uint)(value >> (8 * i))) & 0xFF] ^ (c >> 8);
			}
			return ~c;
		}
	}
}
