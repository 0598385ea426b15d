// Stand-in for the native side of CXMLOperatorRecordParser: the engine's XML objects, which without the engine hold no document.
using System.Xml;

internal partial class CXMLOperatorRecordParser
{
	internal static unsafe XmlDocument GetXmlDocument(vfcore.CXMLObject* xmlObject)
	{
		return null;
	}
}
