// Stand-in for the native std type gw, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gw
	{
	}
}
