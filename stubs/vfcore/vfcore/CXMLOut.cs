// Stand-in for the native vfcore type CXMLOut, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CXMLOut
	{
	}
}
