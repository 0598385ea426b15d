// Stand-in for the native std type exception_ptr, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct exception_ptr
	{
	}
}
