// Stand-in for the native helper functions that the S_iaf_NGEBase mixed assembly calls through NativeMethods, compiled into 009's project.
internal static partial class NativeMethods
{
	// Continues a command's checksum over one of its values.
	internal static uint UpdateCrc(uint value, uint crc)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}

	// Without the engine the XML EDL property holds no native memory.
	internal static unsafe void DeleteXmlEdlProperty(XmlEDL_Property* property)
	{
	}
}
