// Stand-in for the native std type HeadAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct HeadAllocator
	{
	}
}
