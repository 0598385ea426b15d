// Stand-in for the native std type PointPointerAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct PointPointerAllocator
	{
	}
}
