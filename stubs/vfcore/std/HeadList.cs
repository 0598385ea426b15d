// Stand-in for the native std type HeadList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct HeadList
	{
	}
}
