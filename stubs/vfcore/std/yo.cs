// Stand-in for the native std type yo, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct yo
	{
	}
}
