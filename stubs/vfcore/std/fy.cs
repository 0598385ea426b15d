// Stand-in for the native std type fy, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fy
	{
	}
}
