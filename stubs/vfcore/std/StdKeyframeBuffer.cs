// Stand-in for the native std type StdKeyframeBuffer, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StdKeyframeBuffer
	{
	}
}
