// Stand-in for the native std type gc, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gc
	{
	}
}
