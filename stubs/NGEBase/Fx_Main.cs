// Stand-in for the native effect library's start and end (Fx_Main) that S_iaf_NGEBase's registration calls: without the engine there is nothing to load or free.
internal static class Fx_Main
{
	public static void Init()
	{
	}

	public static void DeInit()
	{
	}
}
