// Stand-in for the native std type StdAauList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdAauList
	{
	}
}
