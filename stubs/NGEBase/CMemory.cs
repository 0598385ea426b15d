// Stand-in for the native memory functions of the S_iaf_NGEBase glue: without the engine no native object is allocated, so none is freed.
internal static unsafe class CMemory
{
	internal static void delete(void* obj, int size)
	{
	}
}
