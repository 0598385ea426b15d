// Stand-in for the native std type _Fake_allocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct _Fake_allocator
	{
	}
}
