// Stand-in for the native adapter that reads a track header's name, sub level and protection; without a header the name is empty and the sub level the default one.
public static unsafe class rtiNGRecordingTrackHeaderWithNameNetAdapter
{
	// Sub levels run 1..199 around the default position.
	private const uint DefaultSubLevel = 100;

	public static NativeStringHandle Get_name(void* header)
	{
		return new NativeStringHandle(string.Empty);
	}

	public static uint Get_subLevel(void* header)
	{
		return DefaultSubLevel;
	}

	public static bool Get_isProtected(void* header)
	{
		return false;
	}
}
