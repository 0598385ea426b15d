// Stand-in for the native std type DoubleAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct DoubleAllocator
	{
	}
}
