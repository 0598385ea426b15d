// Stand-in for the native std type gi, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct gi
	{
	}
}
