// Stand-in for the native std type ff, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ff
	{
	}
}
