// Stand-in for the native std type MarkAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct MarkAllocator
	{
	}
}
