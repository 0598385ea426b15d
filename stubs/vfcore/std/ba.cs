// Stand-in for the native std type ba, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ba
	{
	}
}
