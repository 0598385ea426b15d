// Stand-in for the native vfcore type CXMLMemOut, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CXMLMemOut
	{
	}
}
