// Stands in for MSXML2's IXMLDOMDocument COM interface (the XML DOM of Windows); the messaging interfaces only pass it along.
namespace MSXML2
{
	public interface IXMLDOMDocument
	{
	}
}
