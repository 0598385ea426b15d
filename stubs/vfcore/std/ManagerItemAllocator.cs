// Stand-in for the native std type ManagerItemAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ManagerItemAllocator
	{
	}
}
