// Stand-in for the native vfcore type CXMLFileOut, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CXMLFileOut
	{
	}
}
