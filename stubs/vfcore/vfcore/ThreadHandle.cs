// Stand-in for the native vfcore type ThreadHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ThreadHandle
	{
	}
}
