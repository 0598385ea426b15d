// Stand-in for the native std type StdAdaList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdAdaList
	{
	}
}
