// Stand-in for the native std type KeyFrameIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct KeyFrameIterator
	{
	}
}
