// Stand-in for the native deleter of the S_iaf_NGEBase glue's XML EDL property: without the engine the property holds no native memory.
internal static partial class NativeMethods
{
	internal static unsafe void DeleteXmlEdlProperty(XmlEDL_Property* property)
	{
	}
}
