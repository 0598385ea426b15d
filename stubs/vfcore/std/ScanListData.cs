// Stand-in for the native std type ScanListData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ScanListData
	{
	}
}
