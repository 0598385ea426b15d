// Stand-in for the native std type gk, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gk
	{
	}
}
