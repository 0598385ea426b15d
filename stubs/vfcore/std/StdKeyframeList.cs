// Stand-in for the native std type StdKeyframeList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdKeyframeList
	{
	}
}
