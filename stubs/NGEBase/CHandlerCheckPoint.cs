// Stand-in for the native CHandlerCheckPoint functions of the S_iaf_NGEBase glue: releasing and assigning an XML object's handler, which without the engine hold nothing.
internal static unsafe class CHandlerCheckPoint
{
	internal static void mfd(vfcore.CHandler* handler)
	{
	}

	internal static void mhd(vfcore.CXMLObject* target, vfcore.CXMLObject* source)
	{
	}
}
