// Stand-in for the native std type fm, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fm
	{
	}
}
