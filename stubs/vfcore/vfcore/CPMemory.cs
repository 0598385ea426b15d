// Stand-in for the native vfcore type CPMemory, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPMemory
	{
	}
}
