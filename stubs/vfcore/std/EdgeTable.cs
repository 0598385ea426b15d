// Stand-in for the native std type EdgeTable, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct EdgeTable
	{
	}
}
