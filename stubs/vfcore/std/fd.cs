// Stand-in for the native std type fd, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fd
	{
	}
}
