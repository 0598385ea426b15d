// Stand-in for the native std type PointListData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct PointListData
	{
	}
}
