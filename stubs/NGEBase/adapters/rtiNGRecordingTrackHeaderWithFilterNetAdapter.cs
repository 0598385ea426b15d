// Stand-in for the native adapter that reads a track header's view state; without a header a track is neither collapsed, expanded nor a sub-virtual track.
public static unsafe class rtiNGRecordingTrackHeaderWithFilterNetAdapter
{
	public static bool Get_isCollapsed(void* header)
	{
		return false;
	}

	public static bool Get_isExpanded(void* header)
	{
		return false;
	}

	public static bool Get_isSubVirtualTrack(void* header)
	{
		return false;
	}
}
