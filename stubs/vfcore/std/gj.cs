// Stand-in for the native std type gj, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gj
	{
	}
}
