// Stand-in for the native std type xi, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct xi
	{
	}
}
