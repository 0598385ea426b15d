// Stand-in for the native vfcore type CXMLDoc, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CXMLDoc
	{
	}
}
