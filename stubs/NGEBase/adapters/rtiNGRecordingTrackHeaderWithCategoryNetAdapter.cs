// Stand-in for the native adapter that reads a track header's categories; the stand-in engine's sequences have no track headers, so a header gives none.
public static unsafe class rtiNGRecordingTrackHeaderWithCategoryNetAdapter
{
	public static uint Get_allowedSourceCategories(void* header)
	{
		return 0;
	}

	public static uint Get_sourceCategory(void* header)
	{
		return 0;
	}
}
