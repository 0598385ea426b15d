// Stand-in for the native vfcore type CPRCObject, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPRCObject
	{
	}
}
