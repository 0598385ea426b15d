// Stand-in for the native std type NodeAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NodeAllocator
	{
	}
}
