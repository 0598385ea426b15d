// Stand-in for the native std type EdgeTableData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct EdgeTableData
	{
	}
}
