// Stand-in for the native vfcore type CRCObject, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CRCObject
	{
	}
}
