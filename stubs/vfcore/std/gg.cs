// Stand-in for the native std type gg, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gg
	{
	}
}
