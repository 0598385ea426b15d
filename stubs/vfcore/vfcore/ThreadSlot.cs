// Stand-in for the native vfcore type ThreadSlot, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ThreadSlot
	{
	}
}
