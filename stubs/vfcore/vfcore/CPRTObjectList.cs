// Stand-in for the native vfcore type CPRTObjectList, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPRTObjectList
	{
	}
}
