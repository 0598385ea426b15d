// Stand-in for the keyframe library's KVL_CRCUtils, which folds a value into a command's checksum.
public static class KVL_CRCUtils
{
	public static uint GetCRCValue(uint value, uint crc)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}
}
