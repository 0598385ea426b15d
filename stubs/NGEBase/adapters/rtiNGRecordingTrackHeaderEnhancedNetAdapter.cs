// Stand-in for the native adapter that reads whether a track header is a narration track; without a header it is not.
public static unsafe class rtiNGRecordingTrackHeaderEnhancedNetAdapter
{
	public static bool Get_isNarrationTrack(void* header)
	{
		return false;
	}
}
