// Stand-in for the native std type ScanList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ScanList
	{
	}
}
