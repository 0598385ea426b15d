// Stand-in for the native vfcore type CPObjectMemory, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CPObjectMemory
	{
	}
}
