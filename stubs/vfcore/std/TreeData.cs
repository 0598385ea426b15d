// Stand-in for the native std type TreeData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TreeData
	{
	}
}
