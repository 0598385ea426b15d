// Stand-in for the native std type _Equal_allocators, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Equal_allocators
	{
	}
}
