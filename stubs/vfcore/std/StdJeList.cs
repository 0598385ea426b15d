// Stand-in for the native std type StdJeList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdJeList
	{
	}
}
