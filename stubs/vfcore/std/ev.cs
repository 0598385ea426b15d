// Stand-in for the native std type ev, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ev
	{
	}
}
