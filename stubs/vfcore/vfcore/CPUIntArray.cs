// Stand-in for the native vfcore type CPUIntArray, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPUIntArray
	{
	}
}
