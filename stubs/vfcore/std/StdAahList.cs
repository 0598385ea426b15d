// Stand-in for the native std type StdAahList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdAahList
	{
	}
}
