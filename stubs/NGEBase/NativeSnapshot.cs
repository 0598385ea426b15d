// Stand-in for the engine's frame renderer behind S_iaf_NGEBase's sequence snapshot: without the engine no frame is rendered, so no file is written.
internal static class NativeSnapshot
{
	public static bool WriteSequenceFrame(NGID sequenceId, double position, string filePath)
	{
		return false;
	}
}
