// Stand-in for the native std type PointList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct PointList
	{
	}
}
