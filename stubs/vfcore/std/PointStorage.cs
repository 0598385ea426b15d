// Stand-in for the native std type PointStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct PointStorage
	{
	}
}
