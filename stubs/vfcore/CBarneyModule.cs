// Stand-in for the native engine's module helpers (CBarneyModule): trace flags and checksums.
public static class CBarneyModule
{
	/// <summary>No trace flag is set in this build.</summary>
	public static bool IsTraceFlagSet(uint module, uint flag)
	{
		return false;
	}

	public static uint CalcCRCMDL(uint crc, uint value)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}
}
