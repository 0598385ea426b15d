// Stand-in for the native std type HeadListData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct HeadListData
	{
	}
}
