// Stand-in for the native std type ey, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ey
	{
	}
}
