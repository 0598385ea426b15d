// Stand-in for the native std type IntAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct IntAllocator
	{
	}
}
