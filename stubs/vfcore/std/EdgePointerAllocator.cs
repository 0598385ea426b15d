// Stand-in for the native std type EdgePointerAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct EdgePointerAllocator
	{
	}
}
