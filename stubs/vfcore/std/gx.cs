// Stand-in for the native std type gx, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gx
	{
	}
}
