// Stand-in for the native std type TreeNodeAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TreeNodeAllocator
	{
	}
}
