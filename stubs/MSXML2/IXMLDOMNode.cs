// Stands in for MSXML2's IXMLDOMNode COM interface (the XML DOM of Windows); the messaging interfaces only pass it along.
namespace MSXML2
{
	public interface IXMLDOMNode
	{
	}
}
