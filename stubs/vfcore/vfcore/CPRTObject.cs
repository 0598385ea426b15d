// Stand-in for the native vfcore type CPRTObject, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPRTObject
	{
	}
}
