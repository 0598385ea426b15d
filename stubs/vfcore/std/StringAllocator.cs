// Stand-in for the native std type StringAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StringAllocator
	{
	}
}
