// Stand-in for the native vfcore type CXMLObject, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CXMLObject
	{
	}
}
