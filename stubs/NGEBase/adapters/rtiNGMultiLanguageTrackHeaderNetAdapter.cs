// Stand-in for the native adapter that reads a voice-over track header's language; without a header there is none.
public static unsafe class rtiNGMultiLanguageTrackHeaderNetAdapter
{
	public static NativeStringHandle Get_userSpecifiedLanguage(void* header)
	{
		return new NativeStringHandle(string.Empty);
	}
}
